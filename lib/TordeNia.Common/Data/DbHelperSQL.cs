/*
 * Runs a named stored procedure on a connection the caller owns, opening it when needed and
 * leaving it open, and returns the affected-row count both as the result and through rowsAffected.
 */
using System.Data;
using System.Data.SqlClient;

namespace TordeNia.Common.Data
{
    /// <summary>
    /// 在给定连接上执行存储过程
    /// </summary>
    public static class DbHelperSQL
    {
        /// <summary>
        /// 执行存储过程，rowsAffected 为受影响的行数
        /// </summary>
        public static int RunProcedure(SqlConnection connection, string storedProcName, IDataParameter[] parameters, out int rowsAffected)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            using (var cmd = new SqlCommand(storedProcName, connection))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (IDataParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                rowsAffected = cmd.ExecuteNonQuery();
                // Clearing detaches the parameters so the same SqlParameter objects can be added
                // to another command, which SqlClient refuses while they still belong to this one.
                cmd.Parameters.Clear();
                return rowsAffected;
            }
        }
    }
}
