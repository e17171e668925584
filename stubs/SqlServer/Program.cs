// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// Reads its settings (appsettings.json, environment overrides) and accepts TDS connections on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// The default port is 11433 rather than SQL Server's usual 1433, so clients must name it;
        /// appsettings.json or SQLSERVER_PORT can change it.
        /// </summary>
        public static int Port = 11433;
        public static string MariaDb = "";
        private static int sessionCounter = 50;

        public static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            if (args.Length > 0 && args[0] == "--rewrite")
            {
                // Prints the MariaDB statements for the T-SQL batch read from stdin (no database needed).
                var rewriter = new TSqlRewriter(null);
                foreach (Statement s in rewriter.ParseBatch(Console.In.ReadToEnd()))
                {
                    Dump(rewriter, s, "");
                }
                return 0;
            }
            LoadSettings();
            // Only the loopback address is bound, so unlike SQL Server, which can listen on every
            // interface, this takes no connections from other machines.
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start(200);
            Log("listening on 127.0.0.1:" + Port + ", MariaDB " + new MySqlConnectionStringBuilder(MariaDb).Server
                + ":" + new MySqlConnectionStringBuilder(MariaDb).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                int spid = Interlocked.Increment(ref sessionCounter);
                Task.Factory.StartNew(() => new TdsSession(client, spid).Run(), TaskCreationOptions.LongRunning);
            }
        }

        private static void Dump(TSqlRewriter rewriter, Statement statement, string indent)
        {
            switch (statement)
            {
                case SqlStatement sql:
                    RewrittenSql r = rewriter.RewriteStatement(sql.Nodes);
                    r.PreCalls.ForEach(c => Console.WriteLine(indent + c + ";"));
                    Console.WriteLine(indent + r.Sql + ";");
                    break;
                case IfStatement f:
                    Console.WriteLine(indent + "IF " + rewriter.RewriteExpression(f.Condition));
                    Dump(rewriter, f.Then, indent + "    ");
                    if (f.Else != null)
                    {
                        Console.WriteLine(indent + "ELSE");
                        Dump(rewriter, f.Else, indent + "    ");
                    }
                    break;
                case BlockStatement b:
                    b.Body.ForEach(s => Dump(rewriter, s, indent));
                    break;
                case ExecStatement e:
                    Console.WriteLine(indent + "CALL " + e.Procedure + "(" + string.Join(", ", e.Arguments.Select(a =>
                        (a.Name == null ? "" : a.Name + " => ") + rewriter.RewriteExpression(a.Value) + (a.Output ? " OUT" : ""))) + ");");
                    break;
                case NoCountStatement n:
                    Console.WriteLine(indent + "-- NOCOUNT " + (n.On ? "ON" : "OFF"));
                    break;
            }
        }

        private static void LoadSettings()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            if (File.Exists(file))
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                if (doc.RootElement.TryGetProperty("Port", out JsonElement port))
                {
                    Port = port.GetInt32();
                }
                if (doc.RootElement.TryGetProperty("MariaDb", out JsonElement db))
                {
                    MariaDb = db.GetString();
                }
            }
            string envPort = Environment.GetEnvironmentVariable("SQLSERVER_PORT");
            if (!string.IsNullOrEmpty(envPort))
            {
                Port = int.Parse(envPort);
            }
            string envDb = Environment.GetEnvironmentVariable("MARIADB_CONNECTION");
            if (!string.IsNullOrEmpty(envDb))
            {
                MariaDb = envDb;
            }
            var builder = new MySqlConnectionStringBuilder(MariaDb);
            string envMariaPort = Environment.GetEnvironmentVariable("MARIADB_PORT");
            if (!string.IsNullOrEmpty(envMariaPort))
            {
                builder.Port = uint.Parse(envMariaPort);
            }
            builder.AllowUserVariables = true;
            builder.GuidFormat = MySqlGuidFormat.None;
            builder.ConvertZeroDateTime = true;
            MariaDb = builder.ConnectionString;
        }

        private static readonly object logLock = new object();

        public static void Log(string message)
        {
            lock (logLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
            }
        }
    }
}
