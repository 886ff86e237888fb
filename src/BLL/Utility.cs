/*
 * Appends one detail record per DataTable row and sets each report field from a column. The column
 * is named by the field's database field, or by the field's own name when that is empty.
 */
using System.Data;
using gregn6Lib;

namespace BLL
{
    public class Utility
    {
        /// <summary>
        /// 将 DataTable 的每一行填充为报表明细记录（按字段的数据库字段名，无则按字段名匹配列）
        /// </summary>
        public static void FillRecordToReport(IGridppReport Report, DataTable dt)
        {
            IGRRecordset Recordset = Report.DetailGrid.Recordset;
            foreach (DataRow dr in dt.Rows)
            {
                Recordset.Append();
                foreach (IGRField field in Recordset.Fields)
                {
                    string sCol = string.IsNullOrEmpty(field.RunningDBField) ? field.Name : field.RunningDBField;
                    // Fields with no matching column are left unset, and columns that no field
                    // names are ignored.
                    if (dt.Columns.Contains(sCol))
                        field.Value = dr[sCol];
                }
                Recordset.Post();
            }
        }
    }
}
