#!/usr/bin/env bash
# Builds the service and runs it in the foreground from its output folder
# (POST http://127.0.0.1:18080/{name} with a JSON request packet; the prefix is HttpPrefix in App.config).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
export LANG=zh_CN.UTF-8 DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1

# MariaDB with the SQL Server stand-in in front of it, and the stand-ins of the center, the partners and the devices
source scripts/services.sh
source scripts/stubs.sh
trap 'stop_stubs; stop_services' EXIT
start_services
start_stubs
# the start's own data: a controller registered at 127.0.0.1 and a tariff (db/start/)
for f in db/start/*.sql; do
    mariadb --no-defaults --protocol=tcp -h127.0.0.1 -P"$MARIADB_PORT" -ualroren -palroren \
        --default-character-set=utf8mb4 alroren <"$f"
done

dotnet build ALROREN.Service/ALROREN.Service.csproj -c Debug -nologo -v q
cd ALROREN.Service/bin/Debug/net10.0
dotnet ALROREN.Service.dll
