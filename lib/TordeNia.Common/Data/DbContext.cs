/*
 * Wraps one SqlConnection and an optional SqlTransaction so callers can run text or
 * stored-procedure commands and get back row counts, identities, tables, dynamic rows or scalars.
 * Every public query goes through Run, which builds the command with CreateCommand on the opened
 * connection and the current transaction, then calls Release. Release closes the connection only
 * while no transaction is active. So after BeginTransaction one open connection serves all later
 * commands, until Commit or Rollback clears the transaction and releases it. BuildUpdateSql only
 * produces text and touches no connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Text;

namespace TordeNia.Common.Data
{
    /// <summary>
    /// 数据库访问上下文: one connection, an optional transaction that every command joins; outside a
    /// transaction the connection goes back to the pool after each command, since callers seldom dispose
    /// the factories that hold a context
    /// </summary>
    public class DbContext : IDisposable
    {
        /// <summary>
        /// Opened lazily by Open and reopened after each Release; only Dispose disposes it.
        /// </summary>
        private readonly SqlConnection _conn;
        /// <summary>
        /// Set only between BeginTransaction and Commit or Rollback; while set, every command is
        /// enlisted in it and Release leaves the connection open.
        /// </summary>
        private SqlTransaction _tran;

        public DbContext(string connectionString)
        {
            _conn = new SqlConnection(connectionString);
        }

        public IDbConnection Connection
        {
            // Reading this opens the connection but does not release it; it stays open until a
            // later command's Release or Dispose.
            get { return Open(); }
        }

        private SqlConnection Open()
        {
            if (_conn.State != ConnectionState.Open)
                _conn.Open();
            return _conn;
        }

        private void Release()
        {
            if (_tran == null)
                _conn.Close();
        }

        /// <summary>
        /// Runs one command; outside a transaction the connection is released afterwards.
        /// </summary>
        private T Run<T>(string sql, SqlParameter[] parameters, Func<SqlCommand, T> run)
        {
            // The finally runs Release even when the command throws, so a failed command outside a
            // transaction still closes the connection.
            try
            {
                using (var cmd = CreateCommand(sql, parameters))
                {
                    return run(cmd);
                }
            }
            finally
            {
                Release();
            }
        }

        private SqlCommand CreateCommand(string sql, SqlParameter[] parameters = null)
        {
            var cmd = new SqlCommand(sql, Open(), _tran);
            // A name without spaces is a stored procedure; anything else is SQL text.
            if (parameters != null && sql.Trim().IndexOfAny(new[] { ' ', '\r', '\n', '\t' }) < 0)
                cmd.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        /// <summary>
        /// 执行语句，返回受影响的行数
        /// </summary>
        public int Excute(string sql, params SqlParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// 执行插入语句，返回新行的标识
        /// </summary>
        public long ExecuteIdentity(string sql)
        {
            // Null parameters mean the batch always runs as text. SCOPE_IDENTITY is numeric, hence
            // Convert.ToInt64; it is DBNull when nothing with an identity was inserted, and then
            // the conversion throws.
            return Run(sql + ";select SCOPE_IDENTITY()", null, cmd => Convert.ToInt64(cmd.ExecuteScalar()));
        }

        public DataTable QueryTable(string sql, params SqlParameter[] parameters)
        {
            var ds = QueryDataSet(sql, parameters);
            // A batch that returns no result set yields an empty table instead of an error.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public DataSet QueryDataSet(string sql, params SqlParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    var ds = new DataSet();
                    adapter.Fill(ds);
                    return ds;
                }
            });
        }

        /// <summary>
        /// 查询，每行为一个动态对象 (IDictionary&lt;string, object&gt;，DBNull 为 null)
        /// </summary>
        public IEnumerable<dynamic> Query(string sql)
        {
            // Null parameters make this overload always run as text, even for a bare procedure
            // name.
            return Query(sql, null);
        }

        /// <summary>
        /// 带参数查询；名称为存储过程时执行存储过程
        /// </summary>
        public IEnumerable<dynamic> Query(string sql, SqlParameter[] parameters)
        {
            // Rows are copied into a list inside Run so the reader is fully read before Release
            // closes the connection.
            return Run(sql, parameters, cmd =>
            {
                var rows = new List<dynamic>();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        IDictionary<string, object> row = new ExpandoObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var value = reader.GetValue(i);
                            row[reader.GetName(i)] = value == DBNull.Value ? null : value;
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        /// <summary>
        /// 返回第一行第一列，没有值时为 default(T)
        /// </summary>
        public T GetSingle<T>(string sql, params SqlParameter[] parameters)
        {
            object value = Run(sql, parameters, cmd => cmd.ExecuteScalar());
            if (value == null || value == DBNull.Value)
                return default(T);
            // A value already of type T is returned as it is. Otherwise it is converted to T, or
            // to the underlying type for a Nullable; for example a long 5 read as int? becomes 5
            // through Convert.ChangeType to int.
            if (value is T)
                return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type);
        }

        public DateTime GetNow()
        {
            return GetSingle<DateTime>("select getdate()");
        }

        /// <summary>
        /// 生成 update 语句: values 的每个成员为一列，keys 中的列作为条件
        /// </summary>
        public string BuildUpdateSql(object values, IEnumerable<string> keys, string table)
        {
            // values must be a dictionary, such as a row from Query. Key columns are left out of
            // the set list and used in the where clause, and a key missing from values throws
            // KeyNotFoundException. With values {Id=3, Name="O'K"}, keys ["Id"] and table T, the
            // result is update [T] set [Name]='O''K' where [Id]='3'.
            var dict = (IDictionary<string, object>)values;
            var keyList = keys.Where(k => !string.IsNullOrEmpty(k)).ToList();
            var sets = dict.Where(kv => !keyList.Contains(kv.Key))
                           .Select(kv => string.Format("[{0}]={1}", kv.Key, Literal(kv.Value)));
            var where = keyList.Select(k => string.Format("[{0}]={1}", k, Literal(dict[k])));
            return new StringBuilder("update [").Append(table).Append("] set ")
                .Append(string.Join(",", sets)).Append(" where ")
                .Append(string.Join(" and ", where)).ToString();
        }

        private static string Literal(object value)
        {
            // Every non-null value becomes quoted text with its single quotes doubled; null
            // becomes the bare null keyword.
            if (value == null)
                return "null";
            return "'" + value.ToString().Replace("'", "''") + "'";
        }

        public void BeginTransaction()
        {
            // Opens the connection first so the transaction and all following commands share it.
            _tran = Open().BeginTransaction();
        }

        public void Commit()
        {
            _tran.Commit();
            // The field is cleared before Release so that Release really closes the connection;
            // calling this without BeginTransaction throws on the null field.
            _tran = null;
            Release();
        }

        public void Rollback()
        {
            _tran.Rollback();
            _tran = null;
            Release();
        }

        public void Dispose()
        {
            // Disposing an uncommitted SqlTransaction rolls it back before the connection is
            // disposed.
            if (_tran != null)
                _tran.Dispose();
            _conn.Dispose();
        }
    }
}
