/*
 * Carries no data. Only its presence on a class, method or interface matters to code that looks
 * for it.
 */
using System;

namespace WeOnlineApp.Configuration
{
    /// <summary>
    /// 指定方法是否对外提供Api
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method | System.AttributeTargets.Interface)]
    public class ShowApiAttribute : Attribute
    {
        public ShowApiAttribute()
        {
        }
    }
}
