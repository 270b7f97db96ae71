using System.Linq;
using System.Threading.Tasks;

namespace WeOnlineApp.CommonManager.Sqls
{
    /// <summary>
    /// These are raw SQL entry points. Caller values belong in the params array rather than spliced
    /// into the sql text; with an empty array the statement runs as written. Every method has a
    /// sync and an async twin.
    /// </summary>
    public interface ISqlManager
    {
        /// <summary>
        /// 处理sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        int Execute(string sql, params object[] parameters);

        /// <summary>
        /// 处理sql语句异步
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        Task<int> ExecuteAsync(string sql, params object[] parameters);

        /// <summary>
        /// 处理sql语句,并返回结果队列,结果队列要求dto类继承AbpEntity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        IQueryable<T> SqlQuery<T>(string sql, params object[] parameters);

        /// <summary>
        /// 处理sql语句异步,并返回结果队列,结果队列要求dto类继承AbpEntity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters);

    }
}
