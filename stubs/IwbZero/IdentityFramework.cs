// Stand-in for the IwbZero framework's identity helpers: the e-mail service and token-provider
// accessor that the user manager takes, and IdentityResult.CheckErrors.
using System.Linq;
using Abp.Dependency;
using Abp.Localization;
using Abp.UI;
using Microsoft.AspNet.Identity;

namespace IwbZero.IdentityFramework
{
    /// <summary>Sends no mail: this back end has no mail server; the user manager only takes it.</summary>
    public class IdentityEmailMessageService : ITransientDependency
    {
    }

    public interface IUserTokenProviderAccessor
    {
    }

    /// <summary>No token provider: no job of this back end issues tokens.</summary>
    public class NullUserTokenProviderAccessor : IUserTokenProviderAccessor, ISingletonDependency
    {
    }

    public static class IdentityResultExtensions
    {
        public static void CheckErrors(this IdentityResult identityResult, ILocalizationManager localizationManager)
        {
            if (identityResult.Succeeded)
            {
                return;
            }
            throw new UserFriendlyException(
                localizationManager.GetString(IwbZeroConsts.LocalizationSourceName, "IdentityResultErrors"),
                string.Join(" ", identityResult.Errors.ToArray()));
        }
    }
}
