/*
 * Stand-in for the devices the service drives (stubs/Devices).
 *
 * The service sends binary packets (lib/TordeNia.CardSystem framing, see Package.cs there) to
 *   - lane controllers / booth PCs (岗亭电脑): X5001..X5015, X5100 over UDP, at each controller's
 *     IpAddress (Park_Controller) on the System/AppPort port (Sys_InfoSet): LaneController.cs;
 *   - door controllers: X2200 / X55AA / simple door-open packets through the card server
 *     (appSettings CardServer.*), and WG network controllers (64-byte WG short packets, WG.Port):
 *     DoorController.cs.
 * Those devices cannot be had here. This program answers in their place on 127.0.0.1: it decodes
 * each request, answers with the matching response (execute status 0 and the fields the handlers
 * read), and writes what it was asked to do (open the gate, show text on the LED, play a voice,
 * capture, ...) as one line to stdout and to the command log file (CommandLog.cs), where a test
 * can look. A small text control port (ControlChannel.cs) answers "ping" and lets a test set
 * what the lane controller answers.
 *
 * Settings: Devices.json beside the program (Host, LanePort, DoorPort, ControlPort, CommandLog),
 * each overridable by environment (DEVICES_HOST, DEVICES_LANE_PORT, DEVICES_DOOR_PORT,
 * DEVICES_CONTROL_PORT, DEVICES_COMMAND_LOG).
 */
using System;
using System.Threading;

namespace Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings settings = Settings.Load();
            CommandLog log = new CommandLog(settings.CommandLog);
            LaneController lane = new LaneController(settings, log);
            DoorController door = new DoorController(settings, log);
            ControlChannel control = new ControlChannel(settings, log, lane);
            try
            {
                lane.Start();
                door.Start();
                control.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("devices: cannot start: " + ex.Message);
                return 1;
            }

            log.Info(string.Format("lane controller on udp {0}:{1}, door controller on udp {0}:{2}, control on tcp {0}:{3}, command log {4}",
                settings.Host, settings.LanePort, settings.DoorPort, settings.ControlPort, log.FilePath));

            ManualResetEventSlim stop = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();

            lane.Stop();
            door.Stop();
            control.Stop();
            log.Info("stopped");
            return 0;
        }
    }
}
