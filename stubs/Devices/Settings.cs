/*
 * Settings of the device stand-in (see Program.cs): Devices.json beside the program, each value
 * overridable by an environment variable.
 */
using System;
using System.IO;
using System.Text.Json;

namespace Devices
{
    public class Settings
    {
        public string Host { get; set; } = "127.0.0.1";

        /// <summary>
        /// UDP port of the lane controller (the service's System/AppPort)
        /// </summary>
        public int LanePort { get; set; } = 13700;

        /// <summary>
        /// UDP port of the door controllers (the service's CardServer.Port and WG.Port)
        /// </summary>
        public int DoorPort { get; set; } = 13600;

        /// <summary>
        /// TCP port of the text control channel
        /// </summary>
        public int ControlPort { get; set; } = 13701;

        /// <summary>
        /// File that gets one line per command the devices were asked to carry out
        /// </summary>
        public string CommandLog { get; set; } = "devices-commands.log";

        public static Settings Load()
        {
            Settings settings = new Settings();
            string file = Path.Combine(AppContext.BaseDirectory, "Devices.json");
            if (File.Exists(file))
            {
                settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(file),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip }) ?? settings;
            }
            settings.Host = Env("DEVICES_HOST", settings.Host);
            settings.LanePort = int.Parse(Env("DEVICES_LANE_PORT", settings.LanePort.ToString()));
            settings.DoorPort = int.Parse(Env("DEVICES_DOOR_PORT", settings.DoorPort.ToString()));
            settings.ControlPort = int.Parse(Env("DEVICES_CONTROL_PORT", settings.ControlPort.ToString()));
            settings.CommandLog = Env("DEVICES_COMMAND_LOG", settings.CommandLog);
            return settings;
        }

        private static string Env(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
