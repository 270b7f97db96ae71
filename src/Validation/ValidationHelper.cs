/*
 * Tests whether a string looks like an email address; null or empty input returns false without
 * running the pattern.
 */
using Abp.Extensions;
using System.Text.RegularExpressions;

namespace WeOnlineApp.Validation
{
    public static class ValidationHelper
    {
        public const string EmailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
        public static bool IsEmail(string value)
        {
            if (value.IsNullOrEmpty())
            {                 
                return false;
            }
           //邮箱正则验证
            Regex reg = new Regex(EmailRegex);
            return reg.IsMatch(value);
        }
    }
}
