/*
 * Defines an attribute, usable only on methods, that carries no data.
 */
using System;

namespace WeOnlineApp.Configuration
{
    [AttributeUsage(AttributeTargets.Method)]
    public class HiddenApiAttribute : Attribute
    {
        public HiddenApiAttribute()
        {
        }
    }
}
