// Stand-in for the IwbZero framework's session: ABP's claims session under the IwbZero names.
using System;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Session;

namespace IwbZero.Runtime.Session
{
    public interface IIwbSession : IAbpSession
    {
    }

    public class IwbSession : ClaimsAbpSession, IIwbSession
    {
        public IwbSession(IPrincipalAccessor principalAccessor, IMultiTenancyConfig multiTenancy, ITenantResolver tenantResolver,
            IAmbientScopeProvider<SessionOverride> sessionOverrideScopeProvider)
            : base(principalAccessor, multiTenancy, tenantResolver, sessionOverrideScopeProvider)
        {
        }
    }

    /// <summary>The session with no user and no tenant, used until the container injects the real one.</summary>
    public class NullIwbSession : IIwbSession
    {
        public static NullIwbSession Instance { get; } = new NullIwbSession();

        public long? UserId => null;
        public int? TenantId => null;
        public MultiTenancySides MultiTenancySide => MultiTenancySides.Host;
        public long? ImpersonatorUserId => null;
        public int? ImpersonatorTenantId => null;

        public IDisposable Use(int? tenantId, long? userId)
        {
            return new Abp.DisposeAction(() => { });
        }
    }
}
