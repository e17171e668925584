using System.Configuration;
using TordeNia.Common.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ALROREN.Tests
{
    /// <summary>
    /// The test's own rows, written through the service's database connection.
    /// </summary>
    public static class Db
    {
        public static void Execute(params string[] statements)
        {
            using (var db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]))
            {
                // All statements run in order on one context, which is disposed once the loop
                // ends.
                foreach (var sql in statements)
                    db.Excute(sql);
            }
        }

        public static T Single<T>(string sql)
        {
            using (var db = new DbContext(ConfigurationManager.AppSettings["DBConnection"]))
                return db.GetSingle<T>(sql);
        }
    }
}
