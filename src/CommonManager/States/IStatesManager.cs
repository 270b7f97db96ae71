/*
 * Declares lookups of state codes held in SysState records, addressed by a table name and a column
 * name that are either passed directly or bundled in a QueryStateDisplayValue. Most operations
 * come in both forms. Each can be narrowed either by a params list of codes or by an expression
 * over SysState whose default is null. Results are SelectListItem lists for MVC drop-downs, a
 * single string form, StateDisplayDto lists, or one display value for a given code.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.States
{
    public interface IStatesManager
    {
        Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, params string[] codeFilter);

        Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, params string[] codeFilter);

        Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, params string[] codeFilter);

        Task<string> GetSelectListStrAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// The Reversal variants take only the params code filter, never an expression.
        /// </summary>
        Task<List<SelectListItem>> GetSelectListReversalAsync(QueryStateDisplayValue input, params string[] codeFilter);

        Task<List<SelectListItem>> GetSelectListReversalAsync(string tableName, string columnName, params string[] codeFilter);

        Task<string> GetSelectListStrsReversalAsync(QueryStateDisplayValue input, params string[] codeFilter);

        Task<string> GetSelectListStrsReversalAsync(string tableName, string columnName, params string[] codeFilter);

        Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);

        Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);

        Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);

        Task<string> GetSelectListStrAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);

        Task<List<StateDisplayDto>> GetStateListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);

        Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);

        Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, params string[] codeFilter);

        Task<List<StateDisplayDto>> GetStateListReversalAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// Maps one code to its display value; this is the only lookup here that takes a single
        /// code.
        /// </summary>
        Task<string> GetDisplayValueAsync(QueryStateDisplayValue input);

        Task<string> GetDisplayValueAsync(string tableName, string columnName, string codeValue);
    }
}
