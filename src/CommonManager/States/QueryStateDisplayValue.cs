/*
 * Carries the table, column and code value that identify one state lookup.
 */
namespace WeOnlineApp.CommonManager.States
{
    public class QueryStateDisplayValue
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public string CodeValue { get; set; }

        /// <summary>
        /// The only constructor, so every instance needs all three values.
        /// </summary>
        public QueryStateDisplayValue(string tableName, string columnName, string codeValue)
        {
            TableName = tableName;
            ColumnName = columnName;
            CodeValue = codeValue;
        }
       
    }
}
