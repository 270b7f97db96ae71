/*
 * Reads SysState rows, each keyed by table name, column name and code value, and turns them into
 * dropdown data. The code-array and expression overloads of GetStateListAsync fetch every row for
 * a table and column pair and filter in memory, and the reversal variant keeps the codes not
 * listed; the select-list and option-string methods only reshape that result. Overloads taking a
 * QueryStateDisplayValue unpack it and forward. Display-value lookups go through one named cache
 * shared by the sync and async paths, falling back to a single-row repository query on a miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Extensions;
using Abp.Runtime.Caching;
using Abp.Threading;
using WeOnlineApp.BaseInfo;

namespace WeOnlineApp.CommonManager.States
{
    /// <summary>
    /// Registered as a singleton, so one instance with its repository and cache manager serves all
    /// callers.
    /// </summary>
    public class StatesManager : IStatesManager, ISingletonDependency
    {

        private ICacheManager CacheManager { get; set; }

        private IRepository<SysState> Repository { get; set; }


        public StatesManager(ICacheManager cacheManage, IRepository<SysState> repository)
        {
            CacheManager = cacheManage;
            // Both dependencies arrive through the constructor and are not reassigned anywhere
            // else in the class.
            Repository = repository;
        }

        public async Task<List<SelectListItem>> 
        GetSelectListAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            // If input is null the returned task faults with a NullReferenceException, as with
            // every overload here that unpacks a QueryStateDisplayValue.
            return await GetSelectListAsync(input.TableName, input.ColumnName, codeFilter);
        }

        public async Task<List<SelectListItem>> 
        GetSelectListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var list = new List<SelectListItem>();
            var dataList = await GetStateListAsync(tableName, columnName, codeFilter);
            dataList.ToList().ForEach(item =>
            {
                // Display text becomes the option label and the code becomes its submitted value,
                // in the order the rows came back.
                list.Add(new SelectListItem() { Text = item.DisplayValue, Value = item.CodeValue });
            });
            return list;
        }



        public async Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return await GetSelectListStrAsync(input.TableName, input.ColumnName, codeFilter);
        }

        public async Task<string> GetSelectListStrAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var options = "";
            var dataList = await GetStateListAsync(tableName, columnName, codeFilter);
            dataList.ToList().ForEach(item =>
            {
                // Each state becomes one option line; for code 1 shown as Active the line is
                // <option value="1" >Active</option> followed by CRLF.
                options += "<option value=\"" + item.CodeValue + "\" >" + item.DisplayValue + "</option>" + "\r\n";
            });
            return options;
        }



        public async Task<List<SelectListItem>> GetSelectListReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return await GetSelectListReversalAsync(input.TableName, input.ColumnName, codeFilter);
        }

        public async Task<List<SelectListItem>> GetSelectListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var list = new List<SelectListItem>();
            // Uses the reversal list, so the codes in codeFilter are the ones left out.
            var dataList = await GetStateListReversalAsync(tableName, columnName, codeFilter);
            dataList.ToList().ForEach(item =>
            {
                list.Add(new SelectListItem() { Text = item.DisplayValue, Value = item.CodeValue });
            });
            return list;
        }



        public async Task<string> GetSelectListStrsReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return await GetSelectListStrsReversalAsync(input.TableName, input.ColumnName, codeFilter);
        }

        public async Task<string> GetSelectListStrsReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var options = "";
            var dataList = await GetStateListReversalAsync(tableName, columnName, codeFilter);
            dataList.ToList().ForEach(item =>
            {
                options += "<option value=\"" + item.CodeValue + "\" >" + item.DisplayValue + "</option>" + "\r\n";
            });
            return options;
        }


        public async Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return await GetSelectListAsync(input.TableName, input.ColumnName, exp);
        }

        public async Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            var list = new List<SelectListItem>();
            // Delegates to the expression overload of GetStateListAsync, so exp filters SysState
            // rows before they are mapped.
            var dataList = await GetStateListAsync(tableName, columnName, exp);
            dataList.ToList().ForEach(item =>
            {
                list.Add(new SelectListItem() { Text = item.DisplayValue, Value = item.CodeValue });
            });
            return list;
        }
        


        public async Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return await GetSelectListStrAsync(input.TableName, input.ColumnName, exp);
        }

        public async Task<string> GetSelectListStrAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            var options = "";
            var dataList = await GetStateListAsync(tableName, columnName, exp);
            dataList.ToList().ForEach(item =>
            {
                options += "<option value=\"" + item.CodeValue + "\" >" + item.DisplayValue + "</option>" + "\r\n";
            });
            return options;
        }
        
        public async Task<List<StateDisplayDto>> GetStateListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return await GetStateListAsync(input.TableName, input.ColumnName, exp);
        }

        public async Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            // All rows for the table and column are loaded first; AsQueryable wraps the in-memory
            // list, so exp runs against objects rather than being translated to SQL.
            var query = (await Repository.GetAllListAsync(a => a.TableName == tableName && a.ColumnName == columnName)).AsQueryable();
            if (exp != null)
            {
                // A null exp keeps every loaded row.
                query = query.Where(exp);
            }
         
            return query.Select(a => new StateDisplayDto() { CodeValue = a.CodeValue, DisplayValue = a.DisplayValue }).ToList();
        }


        public async Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var query = await Repository.GetAllListAsync(a => a.TableName == tableName && a.ColumnName == columnName);
            // An empty codeFilter keeps all rows, while a null array makes Any throw
            // ArgumentNullException. With rows coded 1, 2 and 3 and filter {"1","3"}, codes 1 and
            // 3 remain.
            if (codeFilter.Any())
            {
                // ToList materialises the filter at once so query stays a list of SysState.
                query = query.Where(a => codeFilter.Contains(a.CodeValue)).ToList();
            }
            return query
            .Select(a => new StateDisplayDto()
            {
                CodeValue = a.CodeValue,
                DisplayValue = a.DisplayValue
            })
            .ToList();
        }

        public async Task<List<StateDisplayDto>> GetStateListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            var query = await Repository.GetAllListAsync(a => a.TableName == tableName && a.ColumnName == columnName);
            if (codeFilter.Any())
            {
                // Each pass removes one code, so with rows 1, 2, 3 and filter {"1","3"} only code
                // 2 survives; a filter code that matches no row changes nothing.
                foreach (var code in codeFilter)
                {
                    query = query.Where(a => a.CodeValue != code).ToList();
                }
            }
            return query
            .Select(a => new StateDisplayDto()
            {
                CodeValue = a.CodeValue,
                DisplayValue = a.DisplayValue
            })
            .ToList();
        }
        
        

        public async Task<string> GetDisplayValueAsync(QueryStateDisplayValue input)
        {
            return await GetDisplayValueAsync(input.TableName, input.ColumnName, input.CodeValue);
        }

        public async Task<string> GetDisplayValueAsync(string tableName, string columnName, string codeValue)
        {
            // The cache key joins the three parts with dots, for example Order.Status.1; on a miss
            // the factory queries the repository and the cache keeps its result for later calls.
            return await CacheManager.GetCache("IwbAdminSysState").GetAsync(tableName + "." + columnName + "." + codeValue, async () =>
            {
                return await DisplayValueAsync(tableName, columnName, codeValue);
            });
        }

        private async Task<string> DisplayValueAsync(string tableName, string columnName, string codeValue)
        {
            // Takes the first matching row; if none matches, null is returned instead of throwing.
            var result = await Repository.FirstOrDefaultAsync(a => a.TableName == tableName && a.ColumnName == columnName && a.CodeValue == codeValue);
            return result?.DisplayValue;
        }
        

        /// <summary>
        /// Synchronous twin of GetDisplayValueAsync; it uses the same cache name and key, so an
        /// entry filled by either path serves the other.
        /// </summary>
        public string GetDisplayValue(QueryStateDisplayValue input)
        {
            return GetDisplayValue(input.TableName, input.ColumnName, input.CodeValue);
        }

        /// <summary>
        /// Calls made through the StatesManager type bind to this instance method rather than the
        /// IStatesManager extension of the same name, so they skip the sync-over-async wrapper.
        /// </summary>
        public string GetDisplayValue(string tableName, string columnName, string codeValue)
        {
            return CacheManager.GetCache("IwbAdminSysState").Get(tableName + "." + columnName + "." + codeValue, () =>
            {
                return DisplayValue(tableName, columnName, codeValue);
            });
        }

        private string DisplayValue(string tableName, string columnName, string codeValue)
        {
            // Blocking repository call, reached only from the synchronous cache factory above.
            var result = Repository.FirstOrDefault(a => a.TableName == tableName && a.ColumnName == columnName && a.CodeValue == codeValue);
            return result?.DisplayValue;
        }



    }
}
