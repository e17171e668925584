# Sourced by scripts/test.sh and scripts/start.sh.
# Builds and starts stubs/Partners, the plain stand-in for the third-party platforms the partner adapters call
# (TelneVia, ZalreLin, Eltaro ...), on 127.0.0.1 unless its port already answers; logs to $PARTNERS_ROOT/.run/partners.log
# and keeps what it received in memory (GET /received). stop_partners stops only what start_partners started.
PARTNERS_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
PARTNERS_RUN="$PARTNERS_ROOT/.run"
PARTNERS_PORT="${PARTNERS_PORT:-18092}"
export PARTNERS_PORT

partners_port_open()
{
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

start_partners()
{
    mkdir -p "$PARTNERS_RUN"
    if partners_port_open "$PARTNERS_PORT"; then
        return 0
    fi
    dotnet build "$PARTNERS_ROOT/stubs/Partners/Partners.csproj" -c Release -o "$PARTNERS_RUN/partners-bin" -nologo -v q \
        >"$PARTNERS_RUN/partners-build.log" 2>&1 || { cat "$PARTNERS_RUN/partners-build.log" >&2; return 1; }
    setsid dotnet "$PARTNERS_RUN/partners-bin/Partners.dll" \
        </dev/null >>"$PARTNERS_RUN/partners.log" 2>&1 &
    echo $! >"$PARTNERS_RUN/partners.started"
    local i
    for i in $(seq 1 120); do
        partners_port_open "$PARTNERS_PORT" && return 0
        if ! kill -0 "$(cat "$PARTNERS_RUN/partners.started")" 2>/dev/null; then
            break
        fi
        sleep 0.5
    done
    echo "partners: nothing answers on port $PARTNERS_PORT (see $PARTNERS_RUN/partners.log)" >&2
    tail -20 "$PARTNERS_RUN/partners.log" >&2
    return 1
}

stop_partners()
{
    local pid
    if [ -f "$PARTNERS_RUN/partners.started" ]; then
        pid="$(cat "$PARTNERS_RUN/partners.started")"
        kill "$pid" 2>/dev/null
        rm -f "$PARTNERS_RUN/partners.started"
    fi
}
