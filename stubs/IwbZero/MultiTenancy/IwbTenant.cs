// Stand-in for the IwbZero framework's tenant entity and tenant manager.
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using Abp.Dependency;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using IwbZero.Authorization.Users;
using IwbZero.Zero.Configuration;

namespace IwbZero.MultiTenancy
{
    public interface IIwbTenant : IEntity<int>
    {
        string TenancyName { get; }
    }

    public abstract class IwbTenant<TUser> : FullAuditedEntity<int, TUser>, IPassivable, IIwbTenant
        where TUser : IwbSysUser<TUser>
    {
        protected IwbTenant()
        {
            IsActive = true;
        }

        protected IwbTenant(string tenancyName, string name) : this()
        {
            TenancyName = tenancyName;
            Name = name;
        }

        [Required, MaxLength(64)]
        public string TenancyName { get; set; }

        [Required, MaxLength(128)]
        public string Name { get; set; }

        public bool IsActive { get; set; }
    }

    public abstract class IwbTenantManager<TTenant, TUser> : DomainService
        where TTenant : IwbTenant<TUser>
        where TUser : IwbSysUser<TUser>
    {
        protected IwbTenantManager(IRepository<TTenant> tenantRepository)
        {
            TenantRepository = tenantRepository;
        }

        public IRepository<TTenant> TenantRepository { get; }

        public virtual Task<TTenant> FindByIdAsync(int id)
        {
            return TenantRepository.FirstOrDefaultAsync(id);
        }
    }

    /// <summary>Finds tenants of the configured tenant entity type, for ABP's setting manager and tenant resolution.</summary>
    public class IwbTenantStore : ITenantStore, ITransientDependency
    {
        private readonly IIocResolver _iocResolver;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IwbZeroConfig _zeroConfig;

        public IwbTenantStore(IIocResolver iocResolver, IUnitOfWorkManager unitOfWorkManager, IwbZeroConfig zeroConfig)
        {
            _iocResolver = iocResolver;
            _unitOfWorkManager = unitOfWorkManager;
            _zeroConfig = zeroConfig;
        }

        public TenantInfo Find(int tenantId)
        {
            return Find(t => t.Id == tenantId);
        }

        public TenantInfo Find(string tenancyName)
        {
            return Find(t => t.TenancyName == tenancyName);
        }

        private TenantInfo Find(Func<IIwbTenant, bool> predicate)
        {
            var method = GetType().GetMethod(nameof(FindTenant), BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(_zeroConfig.EntityTypes.Tenant);
            return (TenantInfo)method.Invoke(this, new object[] { predicate });
        }

        private TenantInfo FindTenant<TTenant>(Func<IIwbTenant, bool> predicate) where TTenant : class, IIwbTenant
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (var repository = _iocResolver.ResolveAsDisposable<IRepository<TTenant>>())
            {
                var tenant = repository.Object.GetAllList().FirstOrDefault(predicate);
                unitOfWork.Complete();
                return tenant == null ? null : new TenantInfo(tenant.Id, tenant.TenancyName);
            }
        }
    }
}
