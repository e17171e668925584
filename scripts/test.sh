#!/usr/bin/env bash
# Builds the solution and runs the tests (tests/ALROREN.Tests) through the service's own dispatch,
# with what the tests need started first and stopped at the end.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
export LANG=zh_CN.UTF-8 DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_CLI_UI_LANGUAGE=en

# MariaDB with the SQL Server stand-in in front of it, and the stand-ins of the center, the partners and the devices
source scripts/services.sh
source scripts/stubs.sh
trap 'stop_stubs; stop_services' EXIT
start_services
start_stubs

dotnet build ALROREN.sln -c Debug -nologo -v q
rm -rf tests/ALROREN.Tests/TestResults
status=0
dotnet test tests/ALROREN.Tests --no-build -nologo --logger "trx;LogFileName=results.trx" || status=$?
counters=$(grep -o '<Counters [^>]*>' tests/ALROREN.Tests/TestResults/results.trx || true)
passed=$(echo "$counters" | sed -n 's/.* passed="\([0-9]*\)".*/\1/p')
failed=$(echo "$counters" | sed -n 's/.* failed="\([0-9]*\)".*/\1/p')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
