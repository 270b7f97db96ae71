// Stand-in for ABP's Entity Framework integration, on EF Core: repositories over a DbContext, a
// unit of work that holds one DbContext per context type and saves it on completion, and
// GetDbContext() for code that runs SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFramework.Repositories;
using Abp.Modules;
using Abp.Reflection;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFramework
{
    public class AbpEntityFrameworkModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.IocContainer.Register(Component.For<IUnitOfWork, EfCoreUnitOfWork>()
                .ImplementedBy<EfCoreUnitOfWork>().LifestyleTransient().IsDefault());
        }

        /// <summary>Registers TDbContext and IRepository&lt;TEntity(, TKey)&gt; for every DbSet it has.</summary>
        public static void RegisterDbContext<TDbContext>(IIocManager iocManager, DbContextOptions<TDbContext> options)
            where TDbContext : DbContext
        {
            iocManager.IocContainer.Register(
                Component.For<DbContextOptions<TDbContext>>().Instance(options),
                Component.For<TDbContext>().LifestyleTransient());
            var entityTypes = typeof(TDbContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0]);
            foreach (var entityType in entityTypes)
            {
                var keyType = entityType.GetProperty("Id").PropertyType;
                var implementation = keyType == typeof(int)
                    ? typeof(EfCoreRepository<,>).MakeGenericType(typeof(TDbContext), entityType)
                    : typeof(EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, keyType);
                var services = new List<Type> { typeof(IRepository<,>).MakeGenericType(entityType, keyType) };
                if (keyType == typeof(int))
                {
                    services.Add(typeof(IRepository<>).MakeGenericType(entityType));
                }
                iocManager.IocContainer.Register(Component.For(services).ImplementedBy(implementation).LifestyleTransient());
            }
        }
    }

    public class EfCoreUnitOfWork : UnitOfWorkBase
    {
        private readonly IIocResolver _iocResolver;
        private readonly Dictionary<Type, DbContext> _dbContexts = new Dictionary<Type, DbContext>();

        public EfCoreUnitOfWork(IIocResolver iocResolver, IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions, IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _iocResolver = iocResolver;
        }

        public TDbContext GetOrCreateDbContext<TDbContext>() where TDbContext : DbContext
        {
            if (!_dbContexts.TryGetValue(typeof(TDbContext), out var dbContext))
            {
                dbContext = _iocResolver.Resolve<TDbContext>();
                _dbContexts[typeof(TDbContext)] = dbContext;
            }
            return (TDbContext)dbContext;
        }

        public override void SaveChanges()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Completing only saves each cached context in turn, and this stub begins and commits no
        /// database transaction. ABP's EF Core unit of work wraps a transactional unit in one, so
        /// here a failure in a later context leaves earlier contexts' saves in place.
        /// </summary>
        protected override void CompleteUow()
        {
            SaveChanges();
        }

        protected override Task CompleteUowAsync()
        {
            return SaveChangesAsync();
        }

        protected override void DisposeUow()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                _iocResolver.Release(dbContext);
            }
            _dbContexts.Clear();
        }
    }
}

namespace Abp.EntityFramework.Repositories
{
    public interface IRepositoryWithDbContext
    {
        DbContext GetDbContext();
    }

    public static class RepositoryExtensions
    {
        public static DbContext GetDbContext<TEntity, TPrimaryKey>(this IRepository<TEntity, TPrimaryKey> repository)
            where TEntity : class, IEntity<TPrimaryKey>
        {
            return ((IRepositoryWithDbContext)ProxyHelper.UnProxy(repository)).GetDbContext();
        }
    }

    public class EfCoreRepository<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>, IRepositoryWithDbContext
        where TDbContext : DbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        protected virtual TDbContext Context
        {
            get
            {
                var unitOfWork = UnitOfWorkManager?.Current as Abp.EntityFramework.EfCoreUnitOfWork
                    ?? throw new InvalidOperationException($"No unit of work is active for {typeof(TEntity).Name}'s repository.");
                return unitOfWork.GetOrCreateDbContext<TDbContext>();
            }
        }

        protected virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public DbContext GetDbContext()
        {
            return Context;
        }

        public override IQueryable<TEntity> GetAll()
        {
            return Table;
        }

        public override Task<IQueryable<TEntity>> GetAllAsync()
        {
            return Task.FromResult(GetAll());
        }

        public override IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            IQueryable<TEntity> query = Table;
            foreach (var selector in propertySelectors ?? new Expression<Func<TEntity, object>>[0])
            {
                query = query.Include(selector);
            }
            return query;
        }

        public override TEntity Insert(TEntity entity)
        {
            return Table.Add(entity).Entity;
        }

        /// <summary>
        /// Only a detached entity is attached and marked Modified here. ABP's EF Core repository
        /// marks the entity Modified in every case; here, an already tracked entity keeps its
        /// current state, so only the properties EF Core sees as changed are written.
        /// </summary>
        public override TEntity Update(TEntity entity)
        {
            var entry = Context.Entry(entity);
            if (entry.State == EntityState.Detached)
            {
                Table.Attach(entity);
                entry.State = EntityState.Modified;
            }
            return entity;
        }

        public override void Delete(TEntity entity)
        {
            Table.Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }
    }

    public class EfCoreRepository<TDbContext, TEntity> : EfCoreRepository<TDbContext, TEntity, int>, IRepository<TEntity>
        where TDbContext : DbContext
        where TEntity : class, IEntity<int>
    {
    }
}
