/*
 * Runs raw SQL through the Entity Framework Core DbContext reached from the Role repository; the
 * repository serves only to obtain that context. Parameters fill {0}-style placeholders in the SQL
 * as database parameters.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.EntityFramework.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using WeOnlineApp.Authorization.Roles;

namespace WeOnlineApp.CommonManager.Sqls
{
    public class SqlManager : ISqlManager, ISingletonDependency
    {
        public SqlManager(IRepository<Role> repository)
        {
            Repository = repository;
        }

        private IRepository<Role> Repository { get; }

        public int Execute(string sql, params object[] parameters)
        {
            // Returns the affected row count reported by the database.
            return Repository.GetDbContext().Database.ExecuteSqlRaw(sql, parameters);
        }

        public async Task<int> ExecuteAsync(string sql, params object[] parameters)
        {
            return await Repository.GetDbContext().Database.ExecuteSqlRawAsync(sql, parameters);
        }

        public IQueryable<T> SqlQuery<T>(string sql, params object[] parameters)
        {
            // The query is deferred and only runs when the result is enumerated.
            return Repository.GetDbContext().Database.SqlQueryRaw<T>(sql, parameters).AsQueryable();
        }

        public async Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters)
        {
            // The async form builds the same deferred query and wraps it in a completed task; no
            // database call happens until enumeration.
            return await Task.FromResult(Repository.GetDbContext().Database.SqlQueryRaw<T>(sql, parameters).AsQueryable());
        }
    }
}
