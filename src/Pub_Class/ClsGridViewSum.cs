/*
 * Keeps a main DataGridView and a one-row totals grid in step. The indexes of the total and
 * editable columns are stored as comma-joined strings. Those lists drive column colouring and the
 * summing of main-grid values into the totals row. SetGridsum copies column count, widths,
 * visibility and scroll offset from the main grid, so it should run once the main grid's columns
 * exist, and Total then fills the sums. Row helpers insert, delete and pad rows, treat a row as
 * blank when its first cell reads "*" and the rest are empty, and write 1-based numbers into the
 * NoCol column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Pub_Class
{
    public class ClsGridViewSum
    {//定义公共属性值

        #region 属性定义
        /// <summary>
        /// Comma-joined column index lists such as "3,5". Only the Build methods set them, and
        /// FindAllowEditCol trims sAllowEdit, so BuildAllowEditCols should run before either colour
        /// setter.
        /// </summary>
        private string sTotalCols, sAllowEdit;
        /// <summary>
        /// While Changelock is true LeaveCell records nothing. DisplayNoCol picks where GetNullRows
        /// starts its blank check. Sub_DelRow clears EditStatus after a deletion.
        /// </summary>
        public bool Changelock, Gdtlock, EditStatus, DisplayNoCol;
        public System.Windows.Forms.DataGridView ogrdMain = new System.Windows.Forms.DataGridView();
        public System.Windows.Forms.DataGridView oGridsum = new System.Windows.Forms.DataGridView();

        //记录进入/新增时主Grid的数据
        public Cell OldCell = new Cell();
        /// <summary>
        /// Index of the column that RefreshNoCol fills with row numbers and that the colour setters
        /// tint and centre.
        /// </summary>
        public int NoCol;
        /// <summary>
        /// Separator used to split both lists. The Build methods always join with a literal comma,
        /// so the lists split back into indexes only while this stays ','.
        /// </summary>
        public char chr = ',';
        public string KeyItem;
        //删除和增加
        public bool NotAllowADDRow = false;
        public bool NotAllowDELRow = false;
        #endregion
        /// <summary>
        /// Joins the index strings in order: {"3","5"} gives "3,5" and an empty array gives "".
        /// Entries are stored as given and turned into numbers only when read.
        /// </summary>
        public void BuildTotalCols(string[] Cols)
        {//合计列
            int I;
            string s = "";
            for (I = 0; I < Cols.Length; I++)
            {
                if (I == 0)
                {
                    s = Cols[I];
                }
                else
                {
                    s = s + "," + Cols[I];
                }
            }
            sTotalCols = s;
        }
        /// <summary>
        /// Same joining as BuildTotalCols, for the columns FindAllowEditCol reports as editable.
        /// </summary>
        public void BuildAllowEditCols(string[] Cols)
        {//允许编辑的列
            int I;
            string s = "";
            for (I = 0; I < Cols.Length; I++)
            {
                if (I == 0)
                {
                    s = Cols[I];
                }
                else
                {
                    s = s + "," + Cols[I];
                }
            }
            sAllowEdit = s;
        }
        /// <summary>
        /// Editable columns get a white background and all others WhiteSmoke. The numbering column
        /// is then tinted like the header.
        /// </summary>
        public void SetGridMain()
        {//背景色的设置
            //编辑的行
            for (int I = 0; I < ogrdMain.ColumnCount; I++)
            {
                if (FindAllowEditCol(I))
                {
                    ogrdMain.Columns[I].DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    ogrdMain.Columns[I].DefaultCellStyle.BackColor = Color.WhiteSmoke;
                }
            }
            // Header visual styles must be off for the header BackColor set below to show.
            ogrdMain.EnableHeadersVisualStyles = false;
            //行头
            ogrdMain.ColumnHeadersHeight = 40;
            ogrdMain.ColumnHeadersDefaultCellStyle.BackColor = Color.LightSteelBlue;
            //序号栏
            ogrdMain.Columns[NoCol].DefaultCellStyle.BackColor = Color.LightSteelBlue;
            ogrdMain.Columns[NoCol].DefaultCellStyle.SelectionBackColor = Color.LightSteelBlue;
            ogrdMain.Columns[NoCol].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }
        /// <summary>
        /// Same steps as SetGridMain, but the header and numbering column are pink.
        /// </summary>
        public void SetGridRedMain()
        {//背景色的设置
            //按钮头色设为红色
            //编辑的行
            for (int I = 0; I < ogrdMain.ColumnCount; I++)
            {
                if (FindAllowEditCol(I))
                {
                    ogrdMain.Columns[I].DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    ogrdMain.Columns[I].DefaultCellStyle.BackColor = Color.WhiteSmoke;
                }
            }
            ogrdMain.EnableHeadersVisualStyles = false;
            //行头
            ogrdMain.ColumnHeadersHeight = 40;
            ogrdMain.ColumnHeadersDefaultCellStyle.BackColor = Color.LightPink;
            //序号栏
            ogrdMain.Columns[NoCol].DefaultCellStyle.BackColor = Color.LightPink;
            ogrdMain.Columns[NoCol].DefaultCellStyle.SelectionBackColor = Color.LightPink;
            ogrdMain.Columns[NoCol].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }
        /// <summary>
        /// Builds the totals grid as a disabled, headerless single row 20 pixels high, as wide as
        /// the main grid and scrolled to the same offset.
        /// </summary>
        public void SetGridsum()
        {//设置合计grid
            oGridsum.Enabled = false;
            oGridsum.Width = ogrdMain.Width;
            oGridsum.RowHeadersVisible = false;
            oGridsum.ColumnHeadersVisible = false;
            oGridsum.RowCount = 1;
            oGridsum.ColumnCount = ogrdMain.ColumnCount;
            oGridsum.HorizontalScrollingOffset = ogrdMain.HorizontalScrollingOffset;
            oGridsum.Rows[0].Height = 20;
            oGridsum.Height = 20;
            //底色
            int i = 1;
            // Cells from index 1 are blanked, and cell 0 carries the total label.
            for (; i < oGridsum.ColumnCount; i++)
            {
                oGridsum.Rows[0].Cells[i].Value = "";
            }
            oGridsum.Rows[0].Cells[0].Value = "合计";
            oGridsum.Rows[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            oGridsum.Rows[0].DefaultCellStyle.BackColor = Color.Khaki;
            //宽度与grid保持一致
            i = 0;
            // Mirrors each column's visibility and width so every sum sits under its main-grid
            // column. This relies on the column count copied above.
            for (; i < ogrdMain.ColumnCount; i++)
            {
                oGridsum.Columns[i].Visible = ogrdMain.Columns[i].Visible;
                oGridsum.Columns[i].Width = ogrdMain.Columns[i].Width;
            }
            oGridsum.Width = ogrdMain.Width;
            RefreshNoCol();
        }
        /// <summary>
        /// For each listed column, adds up that column over every main-grid row and writes the sum
        /// as text into the same column of the totals row. For example, list "3" with values 2 and
        /// 3.5 gives "5.5". Does nothing when no total columns are set.
        /// </summary>
        public void Total()
        {//合计当前数值
            if (ClsPub.isStrNull(sTotalCols).Trim() == "") return;
            string[] _Cols = sTotalCols.Split(chr);
            int i, t;
            int c = _Cols.Length;
            //清空
            for (t = 0; t < c; t++)
            {
                // Cells are cleared first, so if summing throws, the catch below leaves columns
                // not yet reached blank rather than showing old sums.
                oGridsum.Rows[0].Cells[ClsPub.isInt(_Cols[t])].Value = "";
            }
            try
            {//循环计算合计列
                Double n = 0;
                for (t = 0; t < c; t++)
                {
                    n = 0;
                    for (i = 0; i < ogrdMain.RowCount; i++)
                    {
                        n = n + ClsPub.isDoule(ogrdMain.Rows[i].Cells[ClsPub.isInt(_Cols[t])].Value);
                    }
                    oGridsum.Rows[0].Cells[ClsPub.isInt(_Cols[t])].Value = n.ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Stores the current cell's column and row index in OldCell for later comparison with new
        /// data.
        /// </summary>
        public void LeaveCell()
        {//取得旧的Grid数据，新增、编辑对比用
            if (Changelock) return;
            OldCell.Col = ogrdMain.CurrentCell.ColumnIndex;
            OldCell.Row = ogrdMain.CurrentRow.Index;
        }
        /// <summary>
        /// Returns true when Col equals any entry of the editable list. A blank list gives false.
        /// </summary>
        public bool FindAllowEditCol(long Col) //AllowEdit
        {//查找是否是允许编辑的列
            if (sAllowEdit.Trim() == "") return false;
            long I;
            string[] _AllowEdit = sAllowEdit.Split(chr);
            for (I = 0; I <= (_AllowEdit.Length - 1); I++)
            {
                if (Col == ClsPub.isInt(_AllowEdit[I])) return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts only when no blank row exists, putting one new row at the current row's index.
        /// Padding and renumbering follow only when the current row is not the last.
        /// </summary>
        public void Sub_AddRow()
        {//增加行
            if (ogrdMain.CurrentRow == null)
            {
                return;
            }
            if (GetNullRows() < 1)
            {//取得空白行
                //增加行
                ogrdMain.Rows.Insert(ogrdMain.CurrentRow.Index, 1);
                if (ogrdMain.CurrentRow.Index != (ogrdMain.RowCount - 1))
                {//不是最后一行
                    DisplayCurRow();
                    RefreshNoCol();
                }
            }
        }
        /// <summary>
        /// Tints the row red and asks for confirmation. Cancel restores white. OK removes the row
        /// and appends an empty one so the row count is kept, then renumbers and clears EditStatus.
        /// </summary>
        public void Sub_DelRow()
        {//删除行
            if (ogrdMain.CurrentRow == null)
            {
                return;
            }
            DisplayCurRow();
            Changelock = true;
            Changelock = false;
            ogrdMain.CurrentRow.DefaultCellStyle.BackColor = Color.Red;
            if (MessageBox.Show("确定要删除当前记录？", "提示"
                , MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                ogrdMain.CurrentRow.DefaultCellStyle.BackColor = Color.White;
                Changelock = true;
                Changelock = false;
            }
            else
            {
                ogrdMain.Rows.RemoveAt(ogrdMain.CurrentRow.Index);
                ogrdMain.Rows.Add();
                Changelock = true;
                Changelock = false;
                RefreshNoCol();
                EditStatus = false;
            }
        }
        /// <summary>
        /// Counts rows whose first cell is "*" and whose later cells are all empty. With
        /// ColumnCount 5 and DisplayNoCol false, cells 1 to 4 are checked, and the row counts only
        /// if no break occurs, leaving t at 5.
        /// </summary>
        public long GetNullRows()
        {//取得空白行数
            int i, t;
            int n = 0;
            for (i = 0; i < ogrdMain.RowCount; i++)
            {
                if (ClsPub.isStrNull(ogrdMain.Rows[i].Cells[0].Value) == "*")
                {//最后行
                    if (DisplayNoCol)
                    {
                        // The scan starts after NoCol, skipping the numbering column and any
                        // columns to its left.
                        for (t = NoCol + 1; t < ogrdMain.ColumnCount; t++)
                        {//左边序号列上一列开始
                            if (ClsPub.isStrNull(ogrdMain.Rows[i].Cells[t].Value) != "")
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (t = 1; t < ogrdMain.ColumnCount; t++)
                        {//是左边序号列的下一列开始
                            if (ClsPub.isStrNull(ogrdMain.Rows[i].Cells[t].Value) != "")
                            {
                                break;
                            }
                        }
                    }
                    if (t == ogrdMain.ColumnCount) n++;
                }
            }
            return n;
        }
        /// <summary>
        /// Appends one row while CountNullRows reports fewer than 20.
        /// </summary>
        public void DisplayCurRow()
        {//增加空白行
            if (CountNullRows() < 20) ogrdMain.Rows.Add();
        }
        /// <summary>
        /// Counts rows whose first cell is anything other than "*". A row added by Rows.Add has an
        /// empty first cell, so each call of DisplayCurRow raises this count by at most one.
        /// </summary>
        public long CountNullRows()
        {//取得空白行数
            int i;
            int n = 0;
            for (i = 0; i < ogrdMain.RowCount; i++)
            {
                if (ClsPub.isStrNull(ogrdMain.Rows[i].Cells[0].Value) != "*") n++;
            }
            return n;
        }
        public void DisplayCurCol()
        {
        }
        /// <summary>
        /// Writes 1, 2, 3… into the NoCol column of every main-grid row, blank rows included, and
        /// centres that column.
        /// </summary>
        public void RefreshNoCol()
        {
            int I = 0, t = 0;
            for (I = 0; I < ogrdMain.RowCount; I++)
            {//刷新序号
                t = t + 1;
                ogrdMain.Rows[I].Cells[NoCol].Value = t.ToString().Trim();
            }
            ogrdMain.Columns[NoCol].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }
    }
}
