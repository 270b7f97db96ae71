/*
 * Synchronous extension methods on IStatesManager, each blocking on one asynchronous member
 * through Abp's AsyncHelper.RunSync and returning its result. They mirror the async overload set
 * by code array, by expression and by QueryStateDisplayValue, so code that cannot await can still
 * fetch select lists, option strings, state lists and display values. Because they bind to the
 * interface, they work for StatesManager and NullStatesManager alike; with the null manager each
 * returns an empty list or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.Mvc;
using Abp.Threading;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.States
{
  public static  class StatesManagerEx
    {
        public static List<SelectListItem> GetSelectList(this IStatesManager statesManager, QueryStateDisplayValue input, params string[] codeFilter)
        {
            // RunSync blocks the calling thread until the task finishes and then hands back its
            // result.
            return AsyncHelper.RunSync(() => statesManager.GetSelectListAsync(input, codeFilter));
        }

        public static List<SelectListItem> GetSelectList(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            // The codeFilter array is passed on as one argument, so a call with no codes keeps
            // every state for the table and column.
            return AsyncHelper.RunSync(() => statesManager.GetSelectListAsync(tableName, columnName, codeFilter));
        }

        public static string GetSelectListStr(this IStatesManager statesManager, QueryStateDisplayValue input, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrAsync(input, codeFilter));
        }

        public static string GetSelectListStr(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrAsync(tableName, columnName, codeFilter));
        }

      
        
        /// <summary>
        /// Named GetSelectListsReversal while forwarding to GetSelectListReversalAsync; codes in
        /// codeFilter are excluded, not kept.
        /// </summary>
        public static List<SelectListItem> GetSelectListsReversal(this IStatesManager statesManager, QueryStateDisplayValue input, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListReversalAsync(input, codeFilter));
        }

        public static List<SelectListItem> GetSelectListsReversal(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListReversalAsync(tableName, columnName, codeFilter));
        }

        /// <summary>
        /// Produces option markup for every state whose code is not in codeFilter.
        /// </summary>
        public static string GetSelectListStrsReversal(this IStatesManager statesManager, QueryStateDisplayValue input, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrsReversalAsync(input, codeFilter));
        }

        public static string GetSelectListStrsReversal(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrsReversalAsync(tableName, columnName, codeFilter));
        }
       

        public static List<SelectListItem> GetSelectList(this IStatesManager statesManager, QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            // exp is passed through unchanged, so the null default means no extra filter.
            return AsyncHelper.RunSync(() => statesManager.GetSelectListAsync(input, exp));
        }

        public static List<SelectListItem> GetSelectList(this IStatesManager statesManager, string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListAsync(tableName, columnName, exp));
        }

        public static string GetSelectListStr(this IStatesManager statesManager, QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrAsync(input, exp));
        }

        public static string GetSelectListStr(this IStatesManager statesManager, string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return AsyncHelper.RunSync(() => statesManager.GetSelectListStrAsync(tableName, columnName, exp));
        }

        /// <summary>
        /// GetStateList takes a QueryStateDisplayValue only with an expression filter; the
        /// code-array forms need table and column names.
        /// </summary>
        public static List<StateDisplayDto> GetStateList(this IStatesManager statesManager, QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return AsyncHelper.RunSync(() => statesManager.GetStateListAsync(input, exp));
        }

        public static List<StateDisplayDto> GetStateList(this IStatesManager statesManager, string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return AsyncHelper.RunSync(() => statesManager.GetStateListAsync(tableName, columnName, exp));
        }
       
        /// <summary>
        /// With codeFilter {"A"} only states coded A are returned.
        /// </summary>
        public static List<StateDisplayDto> GetStateList(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetStateListAsync(tableName, columnName, codeFilter));
        }

        /// <summary>
        /// Inverse of the method above: with codeFilter {"A"} every state except A is returned.
        /// </summary>
        public static List<StateDisplayDto> GetStateListReversal(this IStatesManager statesManager, string tableName, string columnName, params string[] codeFilter)
        {
            return AsyncHelper.RunSync(() => statesManager.GetStateListReversalAsync(tableName, columnName, codeFilter));
        }

        /// <summary>
        /// Because StatesManager declares its own synchronous GetDisplayValue, this extension is
        /// reached only through an IStatesManager reference or a type lacking such a member.
        /// </summary>
        public static string GetDisplayValue(this IStatesManager statesManager, QueryStateDisplayValue input)
        {
            return AsyncHelper.RunSync(() => statesManager.GetDisplayValueAsync(input));
        }

        public static string GetDisplayValue(this IStatesManager statesManager, string tableName, string columnName, string codeValue)
        {
            // With StatesManager the value comes from its cache and is null when no row matches;
            // NullStatesManager gives an empty string instead.
            return AsyncHelper.RunSync(() => statesManager.GetDisplayValueAsync(tableName, columnName, codeValue));
        }
    }
}
