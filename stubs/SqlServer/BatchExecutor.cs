// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// Runs SQL batches and RPC requests of one session against its MariaDB connection and
// writes the results back as TDS tokens, with column types as SQL Server would report them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class BatchExecutor
    {
        private const byte Done = 0xFD;
        private const byte DoneProc = 0xFE;
        private const byte DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01;
        private const ushort DoneError = 0x02;
        private const ushort DoneCount = 0x10;

        private static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_TRACE") == "1";
        private static readonly ConcurrentDictionary<string, (DateTime Loaded, HashSet<string> Names)> StringColumns =
            new ConcurrentDictionary<string, (DateTime, HashSet<string>)>(StringComparer.OrdinalIgnoreCase);

        private readonly MySqlConnection connection;
        private readonly TdsPacketWriter writer;
        private volatile MySqlCommand current;
        private bool noCount;
        private bool inProc;
        private List<MySqlParameter> parameters = new List<MySqlParameter>();

        public BatchExecutor(MySqlConnection connection, TdsPacketWriter writer)
        {
            this.connection = connection;
            this.writer = writer;
        }

        public void Cancel()
        {
            try
            {
                current?.Cancel();
            }
            catch (Exception)
            {
            }
        }

        public void Reset()
        {
            connection.ResetConnectionAsync().GetAwaiter().GetResult();
            Execute("SET SESSION sql_mode = 'NO_BACKSLASH_ESCAPES,NO_ENGINE_SUBSTITUTION'");
            noCount = false;
        }

        /// <summary>
        /// Only the MariaDB error numbers listed get a SQL Server number. Any other is sent as
        /// 50000 plus the MariaDB number (1045 gives 51045), where SQL Server would send its own
        /// error number for the same failure.
        /// </summary>
        public static int MapError(MySqlException e)
        {
            switch (e.Number)
            {
                case 1146: return 208;
                case 1054: return 207;
                case 1064: return 102;
                case 1062: return 2627;
                case 1305: return 2812;
                case 1048: return 515;
                case 1406: return 8152;
                case 1451:
                case 1452: return 547;
                case 1213: return 1205;
                case 1205: return 1222;
                case 1317: return 3617;
                default: return 50000 + e.Number;
            }
        }

        public void Execute(string sql)
        {
            using var cmd = new MySqlCommand(sql, connection);
            cmd.ExecuteNonQuery();
        }

        public void BeginTransaction(byte isolation)
        {
            // TDS isolation codes are mapped onto MariaDB's levels. Snapshot (5) runs here as
            // REPEATABLE READ, although SQL Server keeps snapshot as a level of its own. Any code
            // not listed, including 0, sets READ COMMITTED, whereas for SQL Server 0 means that
            // the level is left unchanged.
            string level = isolation switch
            {
                1 => "READ UNCOMMITTED",
                3 => "REPEATABLE READ",
                4 => "SERIALIZABLE",
                5 => "REPEATABLE READ",
                _ => "READ COMMITTED",
            };
            Execute("SET TRANSACTION ISOLATION LEVEL " + level);
            Execute("START TRANSACTION");
        }

        // ------------------------------------------------------------ SQL batches

        public void RunBatch(string sql)
        {
            inProc = false;
            parameters = new List<MySqlParameter>();
            bool ok = RunText(sql);
            writer.Done(Done, ok ? (ushort)0 : DoneError, 0, 0);
        }

        private bool RunText(string sql)
        {
            var rewriter = new TSqlRewriter(IsStringColumn);
            List<Statement> statements;
            try
            {
                statements = rewriter.ParseBatch(sql);
            }
            catch (Exception e)
            {
                writer.Error(102, "Incorrect syntax: " + e.Message);
                return false;
            }
            try
            {
                foreach (Statement s in statements)
                {
                    RunStatement(rewriter, s);
                }
                return true;
            }
            catch (SqlServerException e)
            {
                LogFailure(sql, e.Message);
                writer.Error(e.Number, e.Message);
            }
            catch (MySqlException e)
            {
                LogFailure(sql, e.Message);
                writer.Error(MapError(e), e.Message);
            }
            catch (InvalidOperationException e)
            {
                LogFailure(sql, e.Message);
                writer.Error(50000, e.Message);
            }
            return false;
        }

        private string lastSql;

        private void LogFailure(string sql, string message)
        {
            Program.Log("ERROR " + message + "\n  T-SQL: " + sql.Trim() + "\n  MariaDB: " + lastSql);
        }

        private void RunStatement(TSqlRewriter rewriter, Statement statement)
        {
            switch (statement)
            {
                case SqlStatement s:
                    RewrittenSql r = rewriter.RewriteStatement(s.Nodes);
                    foreach (string call in r.PreCalls)
                    {
                        RunSql(call, false);
                    }
                    RunSql(r.Sql, true);
                    break;
                case BlockStatement b:
                    foreach (Statement inner in b.Body)
                    {
                        RunStatement(rewriter, inner);
                    }
                    break;
                case IfStatement f:
                    RewrittenSql cond = rewriter.RewriteStatement(f.Condition);
                    foreach (string call in cond.PreCalls)
                    {
                        RunSql(call, false);
                    }
                    object v = Scalar("SELECT CASE WHEN " + cond.Sql + " THEN 1 ELSE 0 END");
                    bool yes = v != null && !(v is DBNull) && System.Convert.ToInt64(v) == 1;
                    Statement branch = yes ? f.Then : f.Else;
                    if (branch != null)
                    {
                        RunStatement(rewriter, branch);
                    }
                    break;
                case NoCountStatement n:
                    noCount = n.On;
                    break;
                case ExecStatement e:
                    var args = e.Arguments.Select(a => (a.Name, rewriter.RewriteExpression(a.Value), a.Output, (TdsType)null, -1)).ToList();
                    if (args.Count == 0)
                    {
                        // A bare procedure name run through sp_executesql: pass its parameters by name.
                        args = parameters.Select(p => (p.ParameterName.TrimStart('@'), p.ParameterName, false, (TdsType)null, -1)).ToList();
                    }
                    CallProcedure(e.Procedure, args, false);
                    break;
            }
        }

        private object Scalar(string sql)
        {
            lastSql = sql;
            using var cmd = NewCommand(sql);
            current = cmd;
            try
            {
                return cmd.ExecuteScalar();
            }
            finally
            {
                current = null;
            }
        }

        private MySqlCommand NewCommand(string sql)
        {
            var cmd = new MySqlCommand(sql, connection) { CommandTimeout = 0 };
            foreach (MySqlParameter p in parameters)
            {
                cmd.Parameters.Add(p.Clone());
            }
            return cmd;
        }

        // Runs one MariaDB statement and streams its result sets; returns nothing.
        private void RunSql(string sql, bool countRows)
        {
            if (Trace)
            {
                Program.Log("SQL " + sql);
            }
            lastSql = sql;
            string first = FirstWord(sql);
            using var cmd = NewCommand(sql);
            current = cmd;
            try
            {
                bool anyResult = false;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            anyResult = true;
                            SendResultSet(reader);
                        }
                    }
                    while (reader.NextResult());
                    int affected = reader.RecordsAffected;
                    bool dml = first == "INSERT" || first == "UPDATE" || first == "DELETE" || first == "REPLACE";
                    if (dml && countRows)
                    {
                        ushort status = (ushort)(DoneMore | (noCount ? 0 : DoneCount));
                        writer.Done(inProc ? DoneInProc : Done, status, (ushort)(first == "INSERT" ? 0xC3 : first == "DELETE" ? 0xC4 : 0xC5),
                            Math.Max(0, affected));
                    }
                    else if (!anyResult && countRows)
                    {
                        writer.Done(inProc ? DoneInProc : Done, DoneMore, 0, 0);
                    }
                }
            }
            finally
            {
                current = null;
            }
            writer.SendFull();
        }

        private static string FirstWord(string sql)
        {
            int i = 0;
            while (i < sql.Length && (char.IsWhiteSpace(sql[i]) || sql[i] == '('))
            {
                i++;
            }
            int start = i;
            while (i < sql.Length && char.IsLetter(sql[i]))
            {
                i++;
            }
            return sql.Substring(start, i - start).ToUpperInvariant();
        }

        private void SendResultSet(MySqlDataReader reader)
        {
            var schema = reader.GetColumnSchema();
            var types = new TdsType[schema.Count];
            writer.Byte(0x81);
            writer.UInt16((ushort)schema.Count);
            for (int i = 0; i < schema.Count; i++)
            {
                types[i] = MapColumn((MySqlDbColumn)schema[i]);
                writer.Int32(0);
                writer.UInt16(0x0009);
                types[i].WriteTypeInfo(writer);
                writer.BVarChar(schema[i].ColumnName);
            }
            long rows = 0;
            var values = new object[schema.Count];
            while (reader.Read())
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = ReadValue(reader, i, types[i]);
                }
                writer.Byte(0xD1);
                for (int i = 0; i < values.Length; i++)
                {
                    types[i].WriteValue(writer, values[i]);
                }
                rows++;
                if ((rows & 63) == 0)
                {
                    writer.SendFull();
                }
            }
            writer.Done(inProc ? DoneInProc : Done, (ushort)(DoneMore | (noCount ? 0 : DoneCount)), 0xC1, rows);
        }

        private static object ReadValue(MySqlDataReader reader, int i, TdsType type)
        {
            if (reader.IsDBNull(i))
            {
                return DBNull.Value;
            }
            object v;
            try
            {
                v = reader.GetValue(i);
            }
            catch (InvalidCastException)
            {
                return DBNull.Value;
            }
            // A date or datetime before 1753 comes back as NULL. SQL Server's datetime starts in
            // 1753, but its date type holds years from 1, so a date column read here can be NULL
            // where SQL Server would give the stored value.
            if (v is DateTime dt && (type.Type == TdsType.DateTimeN || type.Type == TdsType.DateN) && dt.Year < 1753)
            {
                return DBNull.Value;
            }
            if (v is byte[] bytes && type.Type == TdsType.NVarChar)
            {
                return Encoding.UTF8.GetString(bytes);
            }
            return v;
        }

        // Chooses the TDS type that SQL Server would report for a MariaDB result column.
        private static TdsType MapColumn(MySqlDbColumn c)
        {
            bool expression = string.IsNullOrEmpty(c.BaseColumnName);
            int size = c.ColumnSize ?? 0;
            switch (c.ProviderType)
            {
                case MySqlDbType.Bool:
                    return TdsType.Simple(TdsType.BitN, 1);
                case MySqlDbType.Bit:
                    return size <= 1 ? TdsType.Simple(TdsType.BitN, 1) : TdsType.Int(8);
                case MySqlDbType.Byte:
                case MySqlDbType.UByte:
                    return TdsType.Int(1);
                case MySqlDbType.Int16:
                case MySqlDbType.Year:
                    return TdsType.Int(2);
                case MySqlDbType.UInt16:
                case MySqlDbType.Int24:
                case MySqlDbType.UInt24:
                case MySqlDbType.Int32:
                    return TdsType.Int(4);
                case MySqlDbType.UInt32:
                case MySqlDbType.UInt64:
                    return TdsType.Int(8);
                case MySqlDbType.Int64:
                    // COUNT(*) (length 21) and arithmetic on int columns (length < 20) are int in SQL Server.
                    return expression && size != 20 ? TdsType.Int(4) : TdsType.Int(8);
                case MySqlDbType.Decimal:
                case MySqlDbType.NewDecimal:
                    int scale = c.NumericScale ?? 0;
                    if (expression && scale == 0)
                    {
                        // SUM of int columns is int; SUM of bigint columns (length 42) is bigint.
                        return size >= 42 ? TdsType.Int(8) : TdsType.Int(4);
                    }
                    return TdsType.Decimal(c.NumericPrecision ?? 18, scale);
                case MySqlDbType.Float:
                    return TdsType.Simple(TdsType.FltN, 4);
                case MySqlDbType.Double:
                    return TdsType.Simple(TdsType.FltN, 8);
                case MySqlDbType.DateTime:
                case MySqlDbType.Timestamp:
                    return TdsType.Simple(TdsType.DateTimeN, 8);
                case MySqlDbType.Date:
                case MySqlDbType.Newdate:
                    return TdsType.Simple(TdsType.DateN, 0);
                case MySqlDbType.Time:
                    return new TdsType { Type = TdsType.TimeN, Scale = 7 };
                case MySqlDbType.Null:
                    return TdsType.Int(4);
                case MySqlDbType.Binary:
                case MySqlDbType.VarBinary:
                case MySqlDbType.TinyBlob:
                case MySqlDbType.Blob:
                case MySqlDbType.MediumBlob:
                case MySqlDbType.LongBlob:
                case MySqlDbType.Geometry:
                    return new TdsType { Type = TdsType.BigVarBinary, MaxLength = size > 0 && size <= 8000 ? size : 0xFFFF };
                case MySqlDbType.TinyText:
                case MySqlDbType.Text:
                case MySqlDbType.MediumText:
                case MySqlDbType.LongText:
                case MySqlDbType.JSON:
                    return TdsType.NString(size > 0 && size <= 2000 ? size : 5000);
                default:
                    return TdsType.NString(size > 0 && size <= 2000 ? size : 5000);
            }
        }

        // ------------------------------------------------------------ RPC

        private sealed class RpcParam
        {
            public string Name;
            public byte Status;
            public TdsType Type;
            public object Value;
            public int Ordinal;
        }

        public void RunRpc(BinaryReader r)
        {
            ushort nameLength = r.ReadUInt16();
            string procName = null;
            int procId = 0;
            if (nameLength == 0xFFFF)
            {
                procId = r.ReadUInt16();
            }
            else
            {
                procName = Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            }
            r.ReadUInt16();
            var ps = new List<RpcParam>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                byte len = r.ReadByte();
                if (len == 0xFF || len == 0x80 || len == 0xFE)
                {
                    break;
                }
                var p = new RpcParam { Name = Encoding.Unicode.GetString(r.ReadBytes(len * 2)), Status = r.ReadByte(), Ordinal = ps.Count };
                p.Type = TdsType.Read(r);
                p.Value = p.Type.ReadValue(r);
                ps.Add(p);
            }
            inProc = true;
            if (procId == 10 || (procName != null && procName.Trim('[', ']').EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)))
            {
                string text = ps.Count > 0 ? ps[0].Value as string ?? "" : "";
                parameters = ps.Skip(2).Select(p => new MySqlParameter(p.Name.StartsWith("@") ? p.Name : "@" + p.Name, p.Value)).ToList();
                bool ok = RunText(text);
                writer.Byte(0x79);
                writer.Int32(0);
                writer.Done(DoneProc, ok ? (ushort)0 : DoneError, 0, 0);
                return;
            }
            // Of SQL Server's numbered system procedures, only id 10 (sp_executesql) is run. Any
            // other id, such as those of sp_prepare or sp_execute, fails here with error 2812,
            // where SQL Server accepts them.
            if (procName == null)
            {
                throw new SqlServerException(2812, "Procedure id " + procId + " is not supported by the stand-in.");
            }
            parameters = new List<MySqlParameter>();
            var args = new List<(string Name, string Expr, bool Output, TdsType Type, int Ordinal)>();
            foreach (RpcParam p in ps)
            {
                string pname = "@__p" + p.Ordinal;
                parameters.Add(new MySqlParameter(pname, p.Value));
                args.Add((p.Name.Length > 0 ? p.Name.TrimStart('@') : null, pname, (p.Status & 0x01) != 0, p.Type, p.Ordinal));
            }
            try
            {
                CallProcedure(CleanName(procName), args, true);
            }
            catch (MySqlException e)
            {
                Program.Log("ERROR " + e.Message + " in procedure " + procName + "\n  MariaDB: " + lastSql);
                writer.Error(MapError(e), e.Message);
                writer.Done(DoneProc, DoneError, 0, 0);
            }
            catch (SqlServerException e)
            {
                Program.Log("ERROR " + e.Message);
                writer.Error(e.Number, e.Message);
                writer.Done(DoneProc, DoneError, 0, 0);
            }
        }

        private static string CleanName(string name)
        {
            string n = name.Trim();
            int semicolon = n.IndexOf(';');
            if (semicolon >= 0)
            {
                n = n.Substring(0, semicolon);
            }
            string[] parts = n.Split('.');
            return parts[parts.Length - 1].Trim('[', ']', '`', '"');
        }

        // Calls a MariaDB procedure in its own parameter order; output parameters go through user variables.
        private void CallProcedure(string name, List<(string Name, string Expr, bool Output, TdsType Type, int Ordinal)> args, bool rpc)
        {
            var formal = new List<(string Name, string Mode)>();
            using (var cmd = new MySqlCommand(
                "SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r LEFT JOIN information_schema.PARAMETERS p"
                + " ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME AND p.ORDINAL_POSITION > 0"
                + " WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_NAME = @name AND r.ROUTINE_TYPE = 'PROCEDURE'"
                + " ORDER BY p.ORDINAL_POSITION", connection))
            {
                cmd.Parameters.AddWithValue("@name", name);
                bool found = false;
                using MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    found = true;
                    if (!reader.IsDBNull(0))
                    {
                        formal.Add((reader.GetString(0), reader.IsDBNull(1) ? "IN" : reader.GetString(1)));
                    }
                }
                if (!found)
                {
                    throw new SqlServerException(2812, "Could not find stored procedure '" + name + "'.");
                }
            }
            var actual = new string[formal.Count];
            var outputs = new List<(int Ordinal, string Name, TdsType Type, string Variable)>();
            var setup = new List<string> { "@RETURN_VALUE = NULL" };
            for (int k = 0; k < args.Count; k++)
            {
                var a = args[k];
                int index = a.Name == null ? k : formal.FindIndex(f => f.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
                if (index < 0 || index >= formal.Count)
                {
                    if (a.Name != null && a.Name.Equals("RETURN_VALUE", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    throw new SqlServerException(8145, "@" + a.Name + " is not a parameter for procedure " + name + ".");
                }
                bool outMode = formal[index].Mode != "IN";
                if (outMode || a.Output)
                {
                    string variable = a.Expr.StartsWith("@") && !a.Expr.StartsWith("@__p") ? a.Expr : "@__out" + index;
                    if (variable != a.Expr)
                    {
                        setup.Add(variable + " = " + (formal[index].Mode == "OUT" ? "NULL" : a.Expr));
                    }
                    actual[index] = variable;
                    if (a.Output && a.Type != null)
                    {
                        outputs.Add((a.Ordinal, a.Name, a.Type, variable));
                    }
                }
                else
                {
                    actual[index] = a.Expr;
                }
            }
            // A parameter the caller leaves out goes in as NULL, or as a fresh variable for an OUT
            // or INOUT one. SQL Server would use the procedure's declared default instead, or fail
            // when the parameter has none.
            for (int k = 0; k < actual.Length; k++)
            {
                if (actual[k] == null)
                {
                    actual[k] = formal[k].Mode == "IN" ? "NULL" : "@__out" + k;
                }
            }
            RunSql("SET " + string.Join(", ", setup), false);
            RunSql("CALL `" + name + "`(" + string.Join(", ", actual) + ")", true);
            if (!rpc)
            {
                return;
            }
            var select = "SELECT @RETURN_VALUE" + string.Concat(outputs.Select(o => ", " + o.Variable));
            var values = new object[outputs.Count + 1];
            using (MySqlCommand cmd = NewCommand(select))
            using (MySqlDataReader reader = cmd.ExecuteReader())
            {
                reader.Read();
                for (int k = 0; k < values.Length; k++)
                {
                    object v = reader.IsDBNull(k) ? DBNull.Value : reader.GetValue(k);
                    values[k] = v is byte[] b ? Encoding.UTF8.GetString(b) : v;
                }
            }
            writer.Byte(0x79);
            // The return status is read from the user variable @RETURN_VALUE, which is set to NULL
            // before the call. It is therefore 0 unless the procedure body itself sets that
            // variable, where SQL Server sends the value of the procedure's RETURN statement.
            writer.Int32(values[0] is DBNull ? 0 : System.Convert.ToInt32(values[0]));
            for (int k = 0; k < outputs.Count; k++)
            {
                var o = outputs[k];
                writer.Byte(0xAC);
                writer.UInt16((ushort)o.Ordinal);
                writer.BVarChar("@" + o.Name);
                writer.Byte(0x01);
                writer.Int32(0);
                writer.UInt16(0x0009);
                o.Type.WriteTypeInfo(writer);
                o.Type.WriteValue(writer, values[k + 1]);
            }
            writer.Done(DoneProc, 0, 0, 0);
        }

        // ------------------------------------------------------------ schema knowledge for + concatenation

        private bool IsStringColumn(string column)
        {
            string db = connection.Database ?? "";
            if (!StringColumns.TryGetValue(db, out var entry) || (DateTime.UtcNow - entry.Loaded).TotalSeconds > 10)
            {
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using var cmd = new MySqlCommand(
                    "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() GROUP BY COLUMN_NAME"
                    + " HAVING SUM(DATA_TYPE IN ('char','varchar','text','tinytext','mediumtext','longtext','enum','set')) = COUNT(*)",
                    connection);
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
                entry = (DateTime.UtcNow, names);
                StringColumns[db] = entry;
            }
            return entry.Names.Contains(column);
        }
    }
}
