/*
 * Implements ISqlManager without touching any database: every call reports zero affected rows or a
 * null query result, whatever SQL or parameters it receives.
 */
using System.Linq;
using System.Threading.Tasks;

namespace WeOnlineApp.CommonManager.Sqls
{
    public sealed class NullSqlManager : ISqlManager
    {
        public static NullSqlManager Instance { get; } = new NullSqlManager();

        public NullSqlManager()
        {
        }
        
        public int Execute(string sql, params object[] parameters)
        {
            // Zero rows affected, and the SQL text is never read.
            return 0;
        }

        public Task<int> ExecuteAsync(string sql, params object[] parameters)
        {
            return Task.FromResult(0);
        }

       
        
        public IQueryable<T> SqlQuery<T>(string sql, params object[] parameters)
        {
            // Returns null rather than an empty query, so callers must check for null before
            // enumerating.
            return null;
        }

        public Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters)
        {
            return Task.FromResult((IQueryable<T>)null);
        }
    }
}
