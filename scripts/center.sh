# Sourced by scripts/test.sh and scripts/start.sh.
# Builds and starts stubs/Center, the plain stand-in for the center's SOAP web services, on 127.0.0.1
# unless its port already answers; logs to $CENTER_ROOT/.run/center.log and keeps what it received in
# $CENTER_ROOT/.run/center-received.jsonl. stop_center stops only what start_center started.

CENTER_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
CENTER_RUN="$CENTER_ROOT/.run"
CENTER_PORT="${CENTER_PORT:-18091}"
export CENTER_PORT

center_port_open()
{
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

start_center()
{
    mkdir -p "$CENTER_RUN"
    if center_port_open "$CENTER_PORT"; then
        return 0
    fi
    dotnet build "$CENTER_ROOT/stubs/Center/Center.csproj" -c Release -o "$CENTER_RUN/center-bin" -nologo -v q \
        >"$CENTER_RUN/center-build.log" 2>&1 || { cat "$CENTER_RUN/center-build.log" >&2; return 1; }
    CENTER_RECEIVED_FILE="$CENTER_RUN/center-received.jsonl" setsid dotnet "$CENTER_RUN/center-bin/Center.dll" \
        </dev/null >>"$CENTER_RUN/center.log" 2>&1 &
    echo $! >"$CENTER_RUN/center.started"
    local i
    for i in $(seq 1 120); do
        center_port_open "$CENTER_PORT" && return 0
        if ! kill -0 "$(cat "$CENTER_RUN/center.started")" 2>/dev/null; then
            break
        fi
        sleep 0.5
    done
    echo "center: nothing answers on port $CENTER_PORT (see $CENTER_RUN/center.log)" >&2
    tail -20 "$CENTER_RUN/center.log" >&2
    return 1
}

stop_center()
{
    local pid
    if [ -f "$CENTER_RUN/center.started" ]; then
        pid="$(cat "$CENTER_RUN/center.started")"
        kill "$pid" 2>/dev/null
        rm -f "$CENTER_RUN/center.started"
    fi
}
