/*
 * Tests the rules and error paths behind each feature. They cover when the auto-print button is
 * enabled and what stops the timer, the messages that refuse a print, reprinting without touching
 * the database, and the logged reasons a tick skips. They also cover the template field mapping in
 * FillRecordToReport, DBHelper errors, and editable and totalled columns in ClsGridViewSum. They
 * use the same Harness pattern as JobTests: seed an alias, start the form, call handlers and
 * answer dialogs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BarcodePrintEngine;
using Pub_Class;
using Xunit;
using static Gy_BarcodePrint.Tests.Harness;

namespace Gy_BarcodePrint.Tests
{
    /// <summary>
    /// 各项功能所依赖的规则、分支与错误路径
    /// </summary>
    public class RuleTests
    {
        public RuleTests()
        {
            CopyDatabaseConfig();
        }

        [Fact]
        public void StartButton_NeedsInstalledPrinterAndAlias_AndAutoPrintStopsWhenEitherChanges()
        {
            using (var form = Start(NewAlias()))
            {
                Button toggle = Get<Button>(form, "btnToggleAutoPrint");
                TextBox printer = Get<TextBox>(form, "txtPrinter");
                TextBox alias = Get<TextBox>(form, "txtDeviceAlias");
                var timer = Get<System.Windows.Forms.Timer>(form, "timer1");

                Call(form, "btnToggleAutoPrint_Click", toggle, EventArgs.Empty);
                Assert.True(timer.Enabled);
                // The text change alone is expected to stop the running timer and disable the
                // button at once, with no further call needed.
                printer.Text = "NoSuchPrinter";
                Assert.False(timer.Enabled);
                Assert.False(toggle.Enabled);

                printer.Text = Printer;
                Assert.True(toggle.Enabled);
                Call(form, "btnToggleAutoPrint_Click", toggle, EventArgs.Empty);
                // Any change to the alias, even one added character, stops the timer. An empty
                // alias disables the button.
                alias.Text = alias.Text + "x";
                Assert.False(timer.Enabled);
                alias.Text = "";
                Assert.False(toggle.Enabled);

                // 停止前需确认
                alias.Text = "A";
                // The first click starts auto-print. The second asks for confirmation, and Answer
                // clicks Yes, after which the caption returns to "启动".
                Call(form, "btnToggleAutoPrint_Click", toggle, EventArgs.Empty);
                var texts = Answer("Yes", () => Call(form, "btnToggleAutoPrint_Click", toggle, EventArgs.Empty));
                Assert.Contains(texts, t => t.Contains("确认停止自动打印程序吗？"));
                Assert.False(timer.Enabled);
                Assert.Equal("启动", toggle.Text);
            }
        }

        [Fact]
        public void Print_RefusesWithoutSelectionPrinterOrTemplate_AndLeavesRowsUnprinted()
        {
            string alias = NewAlias(false);
            using (var form = Start(alias))
            {
                DataGridView grid = Get<DataGridView>(form, "grdUnprinted");
                TextBox printer = Get<TextBox>(form, "txtPrinter");
                // All dialog texts are joined with "|", so each Contains check passes if any
                // dialog showed that message.
                Func<string> print = () => string.Join("|", Answer("OK", () => Call(form, "btnPrintBarcode_Click", null, EventArgs.Empty)));

                // The checks are expected in this order: a selected row, a chosen printer, an
                // installed printer and then a template. Each step fixes the previous cause so the
                // next message can appear.
                grid.ClearSelection();
                Assert.Contains("请先在当前页签中选择要打印的行。", print());

                grid.Rows[0].Selected = true;
                printer.Text = "（未选择）";
                Assert.Contains("请先选择打印机。", print());
                printer.Text = "NoSuchPrinter";
                Assert.Contains("所选打印机不可用，请重新选择。", print());

                printer.Text = Printer;
                // Writing PWD.config with no pairs removes PrintTemplate. After all four refusals
                // the row must still be unprinted.
                WriteConfig("PWD.config");
                Assert.Contains("未配置打印模板（PrintTemplate）", print());
                Assert.Single(Barcodes(form, "grdUnprinted"));
            }
            Assert.Equal(0, Convert.ToInt32(Rows(alias).Rows[0]["HIsPrintSuccess"]));
        }

        [Fact]
        public void Reprint_OnPrintedTab_PrintsOnlyAndLeavesDatabaseAsItWas()
        {
            string alias = NewAlias(true);
            using (var form = Start(alias))
            {
                // Index 1 is the printed tab. A reprint there must keep HLastPrintDate exactly as
                // NewAlias seeded it.
                Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
                Get<DataGridView>(form, "grdPrinted").Rows[0].Selected = true;
                var texts = Answer("OK", () => Call(form, "btnPrintBarcode_Click", null, EventArgs.Empty));
                Assert.Contains(texts, t => t.Contains("已打印记录重新打印完成"));
            }
            Assert.Equal(new DateTime(2026, 12, 9, 8, 30, 0), Rows(alias).Rows[0]["HLastPrintDate"]);
        }

        [Fact]
        public void Tick_SkipsWithoutAliasPrinterOrTemplate()
        {
            string alias = NewAlias(false);
            // Counting the existing log lines first means only lines written by this test are
            // checked, and it allows for the log file not existing yet.
            int logged = File.Exists(LogFile) ? File.ReadAllLines(LogFile).Length : 0;
            using (var form = Start(alias))
            {
                TextBox box = Get<TextBox>(form, "txtDeviceAlias");
                TextBox printer = Get<TextBox>(form, "txtPrinter");
                box.Text = "";
                Call(form, "timer1_Tick", null, EventArgs.Empty);
                box.Text = alias;
                printer.Text = "（未选择）";
                Call(form, "timer1_Tick", null, EventArgs.Empty);
                printer.Text = Printer;
                // The value "undefined" is expected to produce the same skip as a missing
                // template.
                WriteConfig("PWD.config", "PrintTemplate", "undefined");
                Call(form, "timer1_Tick", null, EventArgs.Empty);
            }
            Assert.Equal(0, Convert.ToInt32(Rows(alias).Rows[0]["HIsPrintSuccess"]));
            string skipped = string.Join("\n", File.ReadAllLines(LogFile).Skip(logged));
            Assert.Contains("未设置设备别名，跳过", skipped);
            Assert.Contains("未选择打印机，跳过", skipped);
            Assert.Contains("未配置打印模板，跳过", skipped);
        }

        [Fact]
        public void FillRecordToReport_GivesEachFieldItsColumn_AndLeavesUnknownFieldsAlone()
        {
            string template = Path.GetTempFileName();
            // "条码编号" matches its own column. "编码=物料代码" makes field 编码 read column 物料代码 through
            // RunningDBField. "未知字段" matches no column and is expected to stay null.
            File.WriteAllLines(template, new[] { "条码编号", "编码=物料代码", "未知字段" });
            // 报表接口为嵌入的互操作类型，跨程序集只能经反射访问
            Func<object, string, object> prop = (o, name) => o.GetType().GetProperty(name).GetValue(o);
            object report = new gregn6Lib.GridppReport();
            Assert.True((bool)Call(report, "LoadFromFile", template));
            DataTable dt = new DataTable();
            dt.Columns.Add("条码编号");
            dt.Columns.Add("物料代码");
            dt.Rows.Add("BC1", "M1");

            typeof(BLL.Utility).GetMethod("FillRecordToReport").Invoke(null, new[] { report, dt });
            // Walks DetailGrid, then Recordset, then Fields, and keys each field's value by its
            // name.
            Dictionary<string, object> values = ((System.Collections.IEnumerable)prop(prop(prop(report, "DetailGrid"), "Recordset"), "Fields"))
                .Cast<object>().ToDictionary(f => (string)prop(f, "Name"), f => prop(f, "Value"));
            Assert.Equal("BC1", values["条码编号"]);
            Assert.Equal("M1", values["编码"]);
            Assert.Null(values["未知字段"]);
            File.Delete(template);
        }

        [Fact]
        public void DBHelper_RefusesWrongServerName_AndReportsTheDatabaseMessage()
        {
            DBHelper db = new DBHelper { sServer = "" };
            // An empty server name is expected to be refused before any query runs, with the
            // message starting "错误的服务器名!".
            Assert.StartsWith("错误的服务器名!", Assert.Throws<Exception>(() => db.RunProcReturn("SELECT 1", "t")).Message);

            db = new DBHelper();
            // ThrowsAny accepts any exception type the database provider raises, as long as its
            // message names the missing table.
            Assert.Contains("no_such_table", Assert.ThrowsAny<Exception>(() => db.RunProc("SELECT * FROM no_such_table")).Message);
            db.CnClose();

            using (var form = Start(""))
            {
                // The form's connection is replaced with one to a database that does not exist.
                // LoadData is expected to report the failure in a dialog that includes the
                // database name.
                form.oCn = new DBHelper { sDataBase = "no_such_db" };
                Get<TextBox>(form, "txtDeviceAlias").Text = "A";
                var texts = Answer("OK", () => Call(form, "LoadData"));
                Assert.Contains(texts, t => t.Contains("加载数据失败") && t.Contains("no_such_db"));
            }
        }

        [Fact]
        public void GridViewSum_EditableColumnsAndTotalWithoutTotalColumns()
        {
            ClsGridViewSum sum = JobTests.NewGridSum();
            sum.BuildAllowEditCols(new[] { "1", "3" });
            // Only the listed columns 1 and 3 are expected to be editable. Every other index is
            // not.
            Assert.Equal(new[] { false, true, false, true }, Enumerable.Range(0, 4).Select(i => sum.FindAllowEditCol(i)));
            sum.SetGridMain();
            // SetGridMain is expected to colour editable columns White and the others WhiteSmoke,
            // and to number the rows "1" to "3" in column 0.
            Assert.Equal(Color.White, sum.ogrdMain.Columns[3].DefaultCellStyle.BackColor);
            Assert.Equal(Color.WhiteSmoke, sum.ogrdMain.Columns[2].DefaultCellStyle.BackColor);
            Assert.Equal(new object[] { "1", "2", "3" }, sum.ogrdMain.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));

            // With empty lists no column is editable, and Total still writes the "合计" label even
            // with no columns to sum.
            sum.BuildAllowEditCols(new string[0]);
            Assert.False(sum.FindAllowEditCol(1));
            sum.BuildTotalCols(new string[0]);
            sum.Total();
            Assert.Equal("合计", sum.oGridsum.Rows[0].Cells[0].Value);
        }
    }
}
