// Stand-in for the center's SOAP web services: keeps every call it received (in memory and appended to a
// JSON-lines file) so that a test or a person can look at what the program sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace CenterStandIn
{
    public static class Received
    {
        private static readonly object Sync = new object();
        private static readonly List<JsonObject> Calls = new List<JsonObject>();

        public static void Add(string path, SoapCall call)
        {
            var args = new JsonObject();
            foreach (var a in call.Arguments)
            {
                args[a.Name.LocalName] = Soap.ToJson(a);
            }
            var headers = new JsonObject();
            foreach (var h in call.Headers)
            {
                headers[h.Key] = h.Value;
            }
            Add(path, call.Operation, headers, args);
        }

        /// <summary>A call that came as plain JSON (not SOAP): its body is the arguments.</summary>
        public static void Add(string path, string operation, JsonObject args)
        {
            Add(path, operation, new JsonObject(), args);
        }

        private static void Add(string path, string operation, JsonObject headers, JsonObject args)
        {
            var entry = new JsonObject
            {
                ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                ["service"] = path,
                ["op"] = operation,
                ["headers"] = headers,
                ["args"] = args
            };
            string line = entry.ToJsonString(Program.JsonOptions);
            lock (Sync)
            {
                Calls.Add(entry);
                File.AppendAllText(Program.ReceivedFile, line + Environment.NewLine);
            }
            Program.Log("received " + operation + " " + args.ToJsonString(Program.JsonOptions));
        }

        public static string ToJson(string op)
        {
            var arr = new JsonArray();
            lock (Sync)
            {
                foreach (JsonObject call in Calls)
                {
                    if (string.IsNullOrEmpty(op) || (string)call["op"] == op)
                    {
                        arr.Add(call.DeepClone());
                    }
                }
            }
            return arr.ToJsonString(Program.JsonOptions);
        }

        public static void Clear()
        {
            lock (Sync)
            {
                Calls.Clear();
            }
        }
    }
}
