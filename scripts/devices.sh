# Sourced by scripts/test.sh and scripts/start.sh.
# Builds and starts stubs/Devices, the stand-in for the lane controllers (booth PCs) and door
# controllers, on 127.0.0.1 unless it already answers. stop_devices stops only what
# start_devices started.
#   lane controller: UDP $DEVICES_LANE_PORT (the service's System/AppPort in Sys_InfoSet)
#   door controllers: UDP $DEVICES_DOOR_PORT (the service's CardServer.Port and WG.Port)
#   control channel: TCP $DEVICES_CONTROL_PORT ("ping", "silent on|off", "busy on|off", ...)
# Output goes to .run/devices.log; one line per device command also to .run/devices-commands.log.

DEVICES_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
DEVICES_RUN="$DEVICES_ROOT/.run"
DEVICES_LANE_PORT="${DEVICES_LANE_PORT:-13700}"
DEVICES_DOOR_PORT="${DEVICES_DOOR_PORT:-13600}"
DEVICES_CONTROL_PORT="${DEVICES_CONTROL_PORT:-13701}"
DEVICES_COMMAND_LOG="${DEVICES_COMMAND_LOG:-$DEVICES_RUN/devices-commands.log}"
export DEVICES_LANE_PORT DEVICES_DOOR_PORT DEVICES_CONTROL_PORT DEVICES_COMMAND_LOG

devices_port_open()
{
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

start_devices()
{
    devices_port_open "$DEVICES_CONTROL_PORT" && return 0
    mkdir -p "$DEVICES_RUN"
    dotnet build "$DEVICES_ROOT/stubs/Devices/Devices.csproj" -c Release -nologo -v q -o "$DEVICES_RUN/devices" </dev/null || return 1
    (cd "$DEVICES_RUN/devices" && exec setsid dotnet Devices.dll) </dev/null >"$DEVICES_RUN/devices.log" 2>&1 &
    echo $! >"$DEVICES_RUN/devices.started"
    local i
    for i in $(seq 1 120); do
        devices_port_open "$DEVICES_CONTROL_PORT" && return 0
        kill -0 "$(cat "$DEVICES_RUN/devices.started")" 2>/dev/null || break
        sleep 0.5
    done
    echo "devices: the device stand-in does not answer on port $DEVICES_CONTROL_PORT" >&2
    cat "$DEVICES_RUN/devices.log" >&2
    return 1
}

stop_devices()
{
    [ -f "$DEVICES_RUN/devices.started" ] || return 0
    local pid i
    pid="$(cat "$DEVICES_RUN/devices.started")"
    kill "$pid" 2>/dev/null
    for i in $(seq 1 60); do
        kill -0 "$pid" 2>/dev/null || break
        sleep 0.5
    done
    rm -f "$DEVICES_RUN/devices.started"
}
