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
            var entry = new JsonObject
            {
                ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                ["service"] = path,
                ["op"] = call.Operation,
                ["headers"] = headers,
                ["args"] = args
            };
            string line = entry.ToJsonString(Program.JsonOptions);
            lock (Sync)
            {
                Calls.Add(entry);
                File.AppendAllText(Program.ReceivedFile, line + Environment.NewLine);
            }
            Program.Log("received " + call.Operation + " " + args.ToJsonString(Program.JsonOptions));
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
