# Sourced by scripts/test.sh and scripts/start.sh, after scripts/services.sh (whose port_open it uses).
# Builds and starts the stand-ins in stubs/ on 127.0.0.1 unless their port already answers; each runs from
# its output folder under .run/ and logs to .run/<name>.log. stop_stubs stops only what start_stubs started.
#   Center:   the center's SOAP web services, port $CENTER_PORT; what it received also in .run/center-received.jsonl
#   Partners: the third-party platforms, port $PARTNERS_PORT; HTTPS on $PARTNERS_TLS_PORT (for the platforms the code
#             calls over https://, e.g. Dralevio) with a certificate for 127.0.0.1 made here, which the service and
#             the tests trust through SSL_CERT_FILE (the system's bundle plus this certificate)
#   Devices:  lane controller UDP $DEVICES_LANE_PORT (the service's System/AppPort in Sys_InfoSet), door
#             controllers UDP $DEVICES_DOOR_PORT (CardServer.Port, WG.Port), control channel TCP
#             $DEVICES_CONTROL_PORT ("ping", "silent on|off", "busy on|off", ...); one line per device command
#             in .run/devices-commands.log

STUBS_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
STUBS_RUN="$STUBS_ROOT/.run"
export CENTER_PORT="${CENTER_PORT:-18091}" PARTNERS_PORT="${PARTNERS_PORT:-18092}"
export DEVICES_LANE_PORT="${DEVICES_LANE_PORT:-13700}" DEVICES_DOOR_PORT="${DEVICES_DOOR_PORT:-13600}"
export DEVICES_CONTROL_PORT="${DEVICES_CONTROL_PORT:-13701}"
export DEVICES_COMMAND_LOG="${DEVICES_COMMAND_LOG:-$STUBS_RUN/devices-commands.log}"
export CENTER_RECEIVED_FILE="$STUBS_RUN/center-received.jsonl"
export PARTNERS_TLS_PORT="${PARTNERS_TLS_PORT:-18492}"
export PARTNERS_TLS_CERT="$STUBS_RUN/partners-tls.crt" PARTNERS_TLS_KEY="$STUBS_RUN/partners-tls.key"

partners_tls()
{
    mkdir -p "$STUBS_RUN"
    if [ ! -s "$PARTNERS_TLS_CERT" ] || [ ! -s "$PARTNERS_TLS_KEY" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" -addext "subjectAltName=IP:127.0.0.1" \
            -keyout "$PARTNERS_TLS_KEY" -out "$PARTNERS_TLS_CERT" >"$STUBS_RUN/partners-tls.log" 2>&1 \
            || { cat "$STUBS_RUN/partners-tls.log" >&2; return 1; }
    fi
    local system_bundle="${SSL_CERT_FILE:-/etc/ssl/certs/ca-certificates.crt}"
    if [ "$system_bundle" != "$STUBS_RUN/partners-ca.pem" ]; then
        { [ -f "$system_bundle" ] && cat "$system_bundle"; cat "$PARTNERS_TLS_CERT"; } >"$STUBS_RUN/partners-ca.pem"
    fi
    export SSL_CERT_FILE="$STUBS_RUN/partners-ca.pem"
}

# start_stub NAME PORT: builds stubs/NAME and starts it unless PORT already answers
start_stub()
{
    local name="$1" port="$2" bin="$STUBS_RUN/$1-bin" i
    port_open "$port" && return 0
    mkdir -p "$STUBS_RUN"
    dotnet build "$STUBS_ROOT/stubs/$name/$name.csproj" -c Release -o "$bin" -nologo -v q \
        >"$STUBS_RUN/$name-build.log" 2>&1 </dev/null || { cat "$STUBS_RUN/$name-build.log" >&2; return 1; }
    (cd "$bin" && exec setsid dotnet "$name.dll") </dev/null >>"$STUBS_RUN/$name.log" 2>&1 &
    echo $! >"$STUBS_RUN/$name.started"
    for i in $(seq 1 120); do
        port_open "$port" && return 0
        kill -0 "$(cat "$STUBS_RUN/$name.started")" 2>/dev/null || break
        sleep 0.5
    done
    echo "$name: nothing answers on port $port (see $STUBS_RUN/$name.log)" >&2
    tail -20 "$STUBS_RUN/$name.log" >&2
    return 1
}

start_stubs()
{
    partners_tls && start_stub Center "$CENTER_PORT" && start_stub Partners "$PARTNERS_PORT" && start_stub Devices "$DEVICES_CONTROL_PORT"
}

stop_stubs()
{
    local name pid i
    for name in Devices Partners Center; do
        [ -f "$STUBS_RUN/$name.started" ] || continue
        pid="$(cat "$STUBS_RUN/$name.started")"
        kill "$pid" 2>/dev/null
        for i in $(seq 1 60); do
            kill -0 "$pid" 2>/dev/null || break
            sleep 0.5
        done
        rm -f "$STUBS_RUN/$name.started"
    done
}
