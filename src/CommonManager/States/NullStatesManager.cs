/*
 * Implements IStatesManager with every lookup answering an empty result instead of reading state
 * records. List methods hand back a new empty list on each call, and string methods return an
 * empty string, so option markup and display values come out blank. It keeps the same overload set
 * as StatesManager, taking filters as a code array or an expression, and ignores every argument,
 * including null ones.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.States
{
    public sealed class NullStatesManager : IStatesManager
    {
        /// <summary>
        /// Shared instance; the class holds no fields, so one object can serve every caller, though
        /// the implicit public constructor still allows more.
        /// </summary>
        public static NullStatesManager Instance { get; } = new NullStatesManager();

        public Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            // A fresh list each call, so a caller that adds items to it does not change later
            // results.
            return Task.FromResult(new List<SelectListItem>());
        }

        public Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return Task.FromResult(new List<SelectListItem>());
        }

       

        public Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            // Empty string, which renders as a select with no options.
            return Task.FromResult("");
        }

        public Task<string> GetSelectListStrAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return Task.FromResult("");
        }

       

        public Task<List<SelectListItem>> GetSelectListReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return Task.FromResult(new List<SelectListItem>());
        }

        public Task<List<SelectListItem>> GetSelectListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return Task.FromResult(new List<SelectListItem>());
        }

       

        public Task<string> GetSelectListStrsReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return Task.FromResult("");
        }

        public Task<string> GetSelectListStrsReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return Task.FromResult("");
        }

        
        /// <summary>
        /// The expression is never compiled or evaluated, so any predicate, including the default
        /// null, gives the same empty list.
        /// </summary>
        public Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult(new List<SelectListItem>());
        }

        public Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult(new List<SelectListItem>());
        }
        

        public Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult("");
        }

        public Task<string> GetSelectListStrAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult("");
        }
       
        
        /// <summary>
        /// Empty state list; no SysState rows are read.
        /// </summary>
        public Task<List<StateDisplayDto>> GetStateListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult(new List<StateDisplayDto>());
        }

        public Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return Task.FromResult(new List<StateDisplayDto>());
        }

       

        public Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return Task.FromResult(new List<StateDisplayDto>());
        }


        public Task<List<StateDisplayDto>> GetStateListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            // Reversal variants also return empty, so excluding codes from nothing yields nothing.
            return Task.FromResult(new List<StateDisplayDto>());
        }

       

        public Task<string> GetDisplayValueAsync(QueryStateDisplayValue input)
        {
            // Returns an empty string where StatesManager yields null for a missing code, so
            // callers testing for null see different results from the two managers.
            return Task.FromResult("");
        }

        public Task<string> GetDisplayValueAsync(string tableName, string columnName, string codeValue)
        {
            return Task.FromResult("");
        }
    }
}
