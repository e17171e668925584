// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// One client connection: reads TDS messages, answers prelogin and login, and dispatches
// SQL batches, RPC requests and transaction-manager requests to the executor.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class TdsSession
    {
        private const byte SqlBatch = 0x01;
        private const byte Rpc = 0x03;
        private const byte Attention = 0x06;
        private const byte TransactionManager = 0x0E;
        private const byte Login7 = 0x10;
        private const byte PreLogin = 0x12;

        private sealed class Message
        {
            public byte Type;
            public byte Status;
            public byte[] Payload;
        }

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly int spid;
        private readonly BlockingCollection<Message> inbox = new BlockingCollection<Message>();
        private readonly object sendLock = new object();
        private readonly TdsPacketWriter writer;
        private BatchExecutor executor;
        private MySqlConnection connection;
        private volatile bool attentionPending;
        private long transactionId;
        private static long transactionCounter;

        public TdsSession(TcpClient client, int spid)
        {
            this.client = client;
            this.spid = spid;
            stream = client.GetStream();
            writer = new TdsPacketWriter(stream, sendLock);
        }

        public void Run()
        {
            var readerThread = new Thread(ReadLoop) { IsBackground = true };
            readerThread.Start();
            try
            {
                foreach (Message message in inbox.GetConsumingEnumerable())
                {
                    if (!Handle(message))
                    {
                        break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            catch (Exception e)
            {
                Program.Log("session " + spid + " failed: " + e);
            }
            finally
            {
                connection?.Dispose();
                client.Close();
            }
        }

        // Reads whole messages; an attention request also cancels the running command at once.
        private void ReadLoop()
        {
            try
            {
                var header = new byte[8];
                var payload = new MemoryStream();
                byte firstStatus = 0;
                bool first = true;
                while (true)
                {
                    ReadExactly(header, 8);
                    int length = (header[2] << 8) | header[3];
                    var body = new byte[length - 8];
                    ReadExactly(body, body.Length);
                    if (first)
                    {
                        firstStatus = header[1];
                        first = false;
                    }
                    payload.Write(body, 0, body.Length);
                    if ((header[1] & 0x01) == 0)
                    {
                        continue;
                    }
                    var message = new Message { Type = header[0], Status = firstStatus, Payload = payload.ToArray() };
                    payload = new MemoryStream();
                    first = true;
                    if (message.Type == Attention)
                    {
                        attentionPending = true;
                        executor?.Cancel();
                    }
                    inbox.Add(message);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                inbox.CompleteAdding();
                executor?.Cancel();
            }
        }

        private void ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
        }

        private bool Handle(Message message)
        {
            if (message.Type == Attention)
            {
                attentionPending = false;
                writer.Done(0xFD, 0x20, 0, 0);
                writer.Flush();
                return true;
            }
            if ((message.Status & 0x08) != 0 && connection != null)
            {
                ResetConnection();
            }
            switch (message.Type)
            {
                case PreLogin:
                    SendPreLogin();
                    return true;
                case Login7:
                    return HandleLogin(message.Payload);
                case SqlBatch:
                    RunRequest(() => executor.RunBatch(DecodeBatch(message.Payload)));
                    return true;
                case Rpc:
                    RunRequest(() => executor.RunRpc(new BinaryReader(new MemoryStream(message.Payload, SkipAllHeaders(message.Payload),
                        message.Payload.Length - SkipAllHeaders(message.Payload)))));
                    return true;
                case TransactionManager:
                    RunRequest(() => HandleTransaction(message.Payload));
                    return true;
                default:
                    writer.Error(0, "Unsupported TDS message type " + message.Type);
                    writer.Done(0xFD, 0x02, 0, 0);
                    writer.Flush();
                    return true;
            }
        }

        private void RunRequest(Action action)
        {
            try
            {
                action();
            }
            catch (SqlServerException e)
            {
                writer.Error(e.Number, e.Message);
                writer.Done(0xFD, 0x02, 0, 0);
            }
            catch (MySqlException e)
            {
                writer.Error(BatchExecutor.MapError(e), e.Message);
                writer.Done(0xFD, 0x02, 0, 0);
            }
            // After an attention the client skips this reply; the attention is answered next.
            writer.Flush();
        }

        private void ResetConnection()
        {
            executor.Reset();
            transactionId = 0;
        }

        private static int SkipAllHeaders(byte[] payload)
        {
            if (payload.Length >= 4)
            {
                int total = BitConverter.ToInt32(payload, 0);
                if (total >= 4 && total <= payload.Length)
                {
                    return total;
                }
            }
            return 0;
        }

        private static string DecodeBatch(byte[] payload)
        {
            int start = SkipAllHeaders(payload);
            return Encoding.Unicode.GetString(payload, start, payload.Length - start);
        }

        private void SendPreLogin()
        {
            // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS.
            var options = new List<(byte Token, byte[] Data)>
            {
                (0x00, new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x03, new byte[4]),
                (0x04, new byte[] { 0x00 }),
            };
            int offset = options.Count * 5 + 1;
            var head = new TdsBuilder();
            var data = new TdsBuilder();
            foreach (var option in options)
            {
                head.Byte(option.Token);
                head.Byte((byte)(offset >> 8));
                head.Byte((byte)offset);
                head.Byte(0);
                head.Byte((byte)option.Data.Length);
                data.Bytes(option.Data);
                offset += option.Data.Length;
            }
            head.Byte(0xFF);
            writer.Bytes(head.ToArray());
            writer.Bytes(data.ToArray());
            writer.Flush();
        }

        private bool HandleLogin(byte[] p)
        {
            int packetSize = BitConverter.ToInt32(p, 8);
            string database = ReadLoginString(p, 68);
            // Only the packet size, database and user are read. The password is never checked, so
            // any login to a database that can be opened succeeds, while SQL Server authenticates
            // the login and rejects bad credentials with error 18456.
            string user = ReadLoginString(p, 40);
            var builder = new MySqlConnectionStringBuilder(Program.MariaDb);
            if (string.IsNullOrEmpty(database))
            {
                database = builder.Database;
            }
            builder.Database = database;
            try
            {
                connection = new MySqlConnection(builder.ConnectionString);
                connection.Open();
                executor = new BatchExecutor(connection, writer);
                executor.Reset();
            }
            catch (Exception e)
            {
                Program.Log("login to database '" + database + "' failed: " + e.Message);
                writer.Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed. (" + e.Message + ")", 11);
                writer.Done(0xFD, 0x02, 0, 0);
                writer.Flush();
                return false;
            }
            // After login SQL Server also sends a language ENVCHANGE and INFO messages about the
            // database and language context, and this stub sends none of them.
            writer.EnvChangeText(1, database, "master");
            writer.EnvChange(7, TdsType.DefaultCollation, new byte[0]);
            writer.LengthToken(0xAD, b =>
            {
                b.Byte(1);
                b.Byte(0x74);
                b.Byte(0x00);
                b.Byte(0x00);
                b.Byte(0x04);
                b.BVarChar("Microsoft SQL Server");
                b.Byte(16);
                b.Byte(0);
                b.Byte(0x03);
                b.Byte(0xE8);
            });
            if (packetSize >= 512 && packetSize <= 32767)
            {
                writer.EnvChangeText(4, packetSize.ToString(), "4096");
            }
            writer.Done(0xFD, 0, 0, 0);
            writer.Flush();
            if (packetSize >= 512 && packetSize <= 32767)
            {
                writer.PacketSize = packetSize;
            }
            return true;
        }

        private static string ReadLoginString(byte[] p, int at)
        {
            int offset = BitConverter.ToUInt16(p, at);
            int length = BitConverter.ToUInt16(p, at + 2);
            if (length == 0 || offset + length * 2 > p.Length)
            {
                return "";
            }
            return Encoding.Unicode.GetString(p, offset, length * 2);
        }

        private void HandleTransaction(byte[] payload)
        {
            var r = new BinaryReader(new MemoryStream(payload, SkipAllHeaders(payload), payload.Length - SkipAllHeaders(payload)));
            ushort request = r.ReadUInt16();
            byte[] old = BitConverter.GetBytes(transactionId);
            switch (request)
            {
                case 5:
                    byte isolation = r.ReadByte();
                    executor.BeginTransaction(isolation);
                    transactionId = Interlocked.Increment(ref transactionCounter);
                    writer.EnvChange(8, BitConverter.GetBytes(transactionId), new byte[0]);
                    break;
                case 7:
                case 8:
                    // A commit or rollback request can also carry a flag asking for a new
                    // transaction to begin at once. This stub reads only the name and ignores that
                    // flag, so no new transaction starts, unlike SQL Server.
                    string name = ReadBVarChar(r);
                    if (request == 8 && name.Length > 0)
                    {
                        executor.Execute("ROLLBACK TO SAVEPOINT `" + name + "`");
                        break;
                    }
                    executor.Execute(request == 7 ? "COMMIT" : "ROLLBACK");
                    writer.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], old);
                    transactionId = 0;
                    break;
                case 9:
                    executor.Execute("SAVEPOINT `" + ReadBVarChar(r) + "`");
                    break;
                default:
                    // SQL Server also serves the distributed-transaction requests (get DTC
                    // address, propagate, promote). Here any request other than begin, commit,
                    // rollback and save ends in this error.
                    throw new SqlServerException(0, "Unsupported transaction manager request " + request);
            }
            writer.Done(0xFD, 0, 0, 0);
        }

        private static string ReadBVarChar(BinaryReader r)
        {
            if (r.BaseStream.Position >= r.BaseStream.Length)
            {
                return "";
            }
            int len = r.ReadByte();
            return Encoding.Unicode.GetString(r.ReadBytes(len * 2));
        }
    }
}
