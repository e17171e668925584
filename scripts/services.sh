# Sourced by scripts/test.sh and scripts/start.sh.
# Starts MariaDB (Debian's mariadb-server) and stubs/SqlServer, the SQL Server stand-in in front
# of it, unless they already answer. stop_services stops only what start_services started.

SERVICES_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SERVICES_RUN="$SERVICES_ROOT/.run"
MARIADB_PORT="${MARIADB_PORT:-13306}"
SQLSERVER_PORT="${SQLSERVER_PORT:-11433}"
export MARIADB_PORT SQLSERVER_PORT
export DB_CONNECTION="Data Source=127.0.0.1,$SQLSERVER_PORT;Initial Catalog=alroren;User ID=sa;Password=sa;Encrypt=False;"
SERVICES_STARTED=""

port_open()
{
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

wait_port()
{
    local i
    for i in $(seq 1 120); do
        port_open "$1" && return 0
        sleep 0.5
    done
    echo "services: nothing answers on port $1 ($2)" >&2
    return 1
}

start_mariadb()
{
    local data="$SERVICES_RUN/mariadb" sock="$SERVICES_RUN/mariadb.sock"
    if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
        apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server </dev/null || return 1
    fi
    export PATH="$PATH:/usr/sbin"
    mkdir -p "$SERVICES_RUN"
    if ! port_open "$MARIADB_PORT"; then
        if [ ! -d "$data/mysql" ]; then
            mariadb-install-db --user=root --datadir="$data" --auth-root-authentication-method=normal \
                --skip-test-db >"$SERVICES_RUN/mariadb-install.log" 2>&1 || { cat "$SERVICES_RUN/mariadb-install.log" >&2; return 1; }
        fi
        setsid mariadbd --no-defaults --user=root --datadir="$data" --socket="$sock" \
            --pid-file="$SERVICES_RUN/mariadb.pid" --port="$MARIADB_PORT" --bind-address=127.0.0.1 \
            --lower_case_table_names=1 --sql_mode=NO_BACKSLASH_ESCAPES,NO_ENGINE_SUBSTITUTION \
            --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci --skip-name-resolve \
            --log-bin-trust-function-creators=1 --max-connections=500 \
            --log-error="$SERVICES_RUN/mariadb.err" </dev/null >/dev/null 2>&1 &
        echo $! >"$SERVICES_RUN/mariadb.started"
        SERVICES_STARTED="$SERVICES_STARTED mariadb"
        wait_port "$MARIADB_PORT" mariadb || { cat "$SERVICES_RUN/mariadb.err" >&2; return 1; }
    fi
    local sql=(mariadb --no-defaults --protocol=socket --socket="$sock" -uroot)
    [ -S "$sock" ] || sql=(mariadb --no-defaults --protocol=tcp -h127.0.0.1 -P"$MARIADB_PORT" -ualroren -palroren)
    "${sql[@]}" <<'EOF' || return 1
CREATE USER IF NOT EXISTS 'alroren'@'%' IDENTIFIED BY 'alroren';
CREATE USER IF NOT EXISTS 'alroren'@'127.0.0.1' IDENTIFIED BY 'alroren';
CREATE USER IF NOT EXISTS 'alroren'@'localhost' IDENTIFIED BY 'alroren';
GRANT ALL PRIVILEGES ON *.* TO 'alroren'@'%' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'alroren'@'127.0.0.1' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'alroren'@'localhost' WITH GRANT OPTION;
DROP DATABASE IF EXISTS alroren;
CREATE DATABASE alroren CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
EOF
    local f
    for f in $(ls "$SERVICES_ROOT"/db/*.sql 2>/dev/null | LC_ALL=C sort); do
        "${sql[@]}" --default-character-set=utf8mb4 alroren <"$f" || { echo "services: loading $f failed" >&2; return 1; }
    done
}

start_sqlserver()
{
    port_open "$SQLSERVER_PORT" && return 0
    local dir="$SERVICES_ROOT/stubs/SqlServer"
    dotnet build "$dir/SqlServer.csproj" -c Release -nologo -v q -o "$SERVICES_RUN/sqlserver" </dev/null || return 1
    (cd "$SERVICES_RUN/sqlserver" && exec setsid dotnet SqlServer.dll) </dev/null >"$SERVICES_RUN/sqlserver.log" 2>&1 &
    echo $! >"$SERVICES_RUN/sqlserver.started"
    SERVICES_STARTED="$SERVICES_STARTED sqlserver"
    wait_port "$SQLSERVER_PORT" sqlserver || { cat "$SERVICES_RUN/sqlserver.log" >&2; return 1; }
}

start_services()
{
    start_mariadb && start_sqlserver
}

stop_services()
{
    local name pid
    for name in sqlserver mariadb; do
        [ -f "$SERVICES_RUN/$name.started" ] || continue
        pid="$(cat "$SERVICES_RUN/$name.started")"
        kill "$pid" 2>/dev/null
        for _ in $(seq 1 60); do
            kill -0 "$pid" 2>/dev/null || break
            sleep 0.5
        done
        rm -f "$SERVICES_RUN/$name.started"
    done
    SERVICES_STARTED=""
}
