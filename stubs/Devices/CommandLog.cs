/*
 * Log of the device stand-in (see Program.cs): every command the devices were asked to carry out
 * goes as one line to stdout and to the command log file, in the form
 *   yyyy-MM-dd HH:mm:ss.fff <device> <action> key=value key=value ...
 * e.g. "... lane open-gate deviceID=1 deviceType=1 plate=粤B12345 operID=0", so a test can look.
 */
using System;
using System.IO;
using System.Text;

namespace Devices
{
    public class CommandLog
    {
        private readonly object _lock = new object();
        private readonly StreamWriter _file;

        public CommandLog(string path)
        {
            FilePath = Path.GetFullPath(path);
            string dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            _file = new StreamWriter(new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false));
            _file.AutoFlush = true;
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// A command the device was asked to carry out: stdout and the command log file
        /// </summary>
        public void Command(string device, string action, params object[] keyValues)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ').Append(device).Append(' ').Append(action);
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                sb.Append(' ').Append(keyValues[i]).Append('=').Append(Quote(Convert.ToString(keyValues[i + 1])));
            }
            string line = sb.ToString();
            lock (_lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
                _file.WriteLine(line);
            }
        }

        /// <summary>
        /// Anything else (start, packets, errors): stdout only
        /// </summary>
        public void Info(string message)
        {
            lock (_lock)
            {
                Console.Out.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
                Console.Out.Flush();
            }
        }

        private static string Quote(string value)
        {
            if (value == null)
            {
                return "";
            }
            if (value.IndexOfAny(new[] { ' ', '"', '\t', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }
    }
}
