/*
 * End-to-end tests for each feature of the barcode print form, built on Harness. Each test seeds
 * its own unique alias, so rows left by other tests or earlier runs do not show up. The form is
 * started with saved config and its private handlers are called directly. The tests then check the
 * two grids, the config files, the database rows, the log file and the PDF that the label printer
 * produces.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BarcodePrintEngine;
using Pub_Class;
using Xunit;
using static Gy_BarcodePrint.Tests.Harness;

namespace Gy_BarcodePrint.Tests
{
    /// <summary>
    /// 程序每项功能一个测试：启动、选择打印机、设备别名、条码打印、自动打印、日志、合计行表格
    /// </summary>
    public class JobTests
    {
        public JobTests()
        {
            // xUnit creates a new instance for every test, so the database config is copied before
            // each one.
            CopyDatabaseConfig();
        }

        [Fact]
        public void Start_ShowsSavedAliasAndPrinter_AndSplitsRowsBetweenTabs()
        {
            // Row alias-0 is seeded unprinted and alias-1 printed, so each tab should hold exactly
            // one row.
            string alias = NewAlias(false, true);
            using (var form = Start(alias))
            {
                Assert.Equal(alias, Get<TextBox>(form, "txtDeviceAlias").Text);
                Assert.Equal(Printer, Get<TextBox>(form, "txtPrinter").Text);
                DataGridViewRow unprinted = Get<DataGridView>(form, "grdUnprinted").Rows[0];
                DataGridViewRow printed = Get<DataGridView>(form, "grdPrinted").Rows[0];
                Assert.Equal(new[] { alias + "-0" }, Barcodes(form, "grdUnprinted"));
                Assert.Equal(new[] { alias + "-1" }, Barcodes(form, "grdPrinted"));
                // 数量取整，打印时间精确到分
                Assert.Equal(new object[] { "螺丝", "11", "否", "" }, new[] { 3, 4, 5, 6 }.Select(i => unprinted.Cells[i].Value));
                Assert.Equal(new object[] { "是", "2026-12-09 08:30" }, new[] { 5, 6 }.Select(i => printed.Cells[i].Value));
            }
        }

        [Fact]
        public void ChoosePrinter_SavesChoice_WhichComesBackOnlyWhileInstalled()
        {
            // No alias is set, and the saved printer is not installed, so the form is expected to
            // show the placeholder rather than the saved name.
            using (var form = Start("", "NoSuchPrinter"))
            {
                Assert.Equal("（未选择）", Get<TextBox>(form, "txtPrinter").Text);
                // Accepting the printer dialog as shown is expected to pick LabelPrinter, display
                // it and save it to Device.config.
                Answer("OK", () => Call(form, "btnSelectPrinter_Click", null, EventArgs.Empty));
                Assert.Equal(Printer, Get<TextBox>(form, "txtPrinter").Text);
                Assert.Equal(Printer, ReadConfig("Device.config", "DefaultPrinter"));
            }
        }

        [Fact]
        public void DeviceAlias_Enter_SavesAndReloads_EmptyEmptiesTabs()
        {
            string alias = NewAlias(false, true);
            using (var form = Start(""))
            {
                TextBox box = Get<TextBox>(form, "txtDeviceAlias");
                box.Text = alias;
                // Pressing Return saves the alias and reloads both tabs. Leaving the box with an
                // empty alias then saves "" and empties both tabs.
                Call(form, "TxtDeviceAlias_KeyDown", box, new KeyEventArgs(Keys.Return));
                Assert.Equal(alias, ReadConfig("Device.config", "DeviceAlias"));
                Assert.Single(Barcodes(form, "grdUnprinted"));
                Assert.Single(Barcodes(form, "grdPrinted"));

                box.Text = "";
                Call(form, "TxtDeviceAlias_Leave", box, EventArgs.Empty);
                Assert.Equal("", ReadConfig("Device.config", "DeviceAlias"));
                Assert.Empty(Barcodes(form, "grdUnprinted"));
                Assert.Empty(Barcodes(form, "grdPrinted"));
            }
        }

        [Fact]
        public void PrintSelected_PrintsLabels_MarksRowsAndMovesThemToPrintedTab()
        {
            string alias = NewAlias(false, false);
            // cups-pdf writes its jobs under $HOME/PDF. Subtracting one second keeps a PDF written
            // in the same second as the test start from being missed.
            string pdfDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            DateTime before = DateTime.Now.AddSeconds(-1);
            using (var form = Start(alias))
            {
                DataGridView grid = Get<DataGridView>(form, "grdUnprinted");
                // Only alias-0 is selected, so only it should be printed and moved. alias-1 stays
                // unprinted in the database.
                grid.Rows[0].Selected = true;
                grid.Rows[1].Selected = false;
                var texts = Answer("OK", () => Call(form, "btnPrintBarcode_Click", null, EventArgs.Empty));
                Assert.Contains(texts, t => t.Contains("打印完成。"));
                Assert.Equal(new[] { alias + "-1" }, Barcodes(form, "grdUnprinted"));
                Assert.Equal(new[] { alias + "-0" }, Barcodes(form, "grdPrinted"));
            }
            DataTable rows = Rows(alias);
            Assert.Equal(1, Convert.ToInt32(rows.Rows[0]["HIsPrintSuccess"]));
            Assert.NotEqual(DBNull.Value, rows.Rows[0]["HLastPrintDate"]);
            Assert.Equal(0, Convert.ToInt32(rows.Rows[1]["HIsPrintSuccess"]));
            // 标签打印机（cups-pdf）的作业落为 PDF
            for (int i = 0; i < 60 && !(Directory.Exists(pdfDir) && Directory.GetFiles(pdfDir, "*.pdf").Any(f => File.GetLastWriteTime(f) >= before)); i++)
                Thread.Sleep(500);
            Assert.Contains(Directory.GetFiles(pdfDir, "*.pdf"), f => File.GetLastWriteTime(f) >= before);
        }

        [Fact]
        public void AutoPrint_TimerTick_PrintsAndMarksEveryUnprintedRowOfTheAlias()
        {
            string alias = NewAlias(false, false);
            // A second alias with one unprinted row checks that auto-print touches only the rows
            // of the current alias.
            string other = NewAlias(false);
            using (var form = Start(alias))
            {
                Button toggle = Get<Button>(form, "btnToggleAutoPrint");
                Assert.True(toggle.Enabled);
                Call(form, "btnToggleAutoPrint_Click", toggle, EventArgs.Empty);
                Assert.True(Get<System.Windows.Forms.Timer>(form, "timer1").Enabled);
                // The tick handler is called directly instead of waiting for the timer interval.
                // Both unprinted rows should then be printed.
                Call(form, "timer1_Tick", null, EventArgs.Empty);
                Assert.Empty(Barcodes(form, "grdUnprinted"));
                Assert.Equal(2, Barcodes(form, "grdPrinted").Count);
            }
            Assert.All(Rows(alias).Rows.Cast<DataRow>(), r => Assert.Equal(1, Convert.ToInt32(r["HIsPrintSuccess"])));
            Assert.Equal(0, Convert.ToInt32(Rows(other).Rows[0]["HIsPrintSuccess"]));
        }

        [Fact]
        public void Logging_AliasChangeWritesDatedLine()
        {
            string alias = NewAlias();
            using (var form = Start(""))
            {
                Get<TextBox>(form, "txtDeviceAlias").Text = alias;
                Call(form, "SaveDeviceAlias");
            }
            Assert.Contains(File.ReadAllLines(LogFile), l => l.EndsWith(" 设备别名已更新为：" + alias));
        }

        [Fact]
        public void GridViewSum_TotalsChosenColumnsUnderMainGrid()
        {
            ClsGridViewSum sum = NewGridSum();
            // Expected totals: column 2 is 1.5 + 2 = 3.5, with "x" not counted, and column 3 is 10
            // + 20 = 30, with the empty cell not counted. Column 0 holds the label and column 1,
            // which is not totalled, is empty.
            sum.Total();
            Assert.Equal(new object[] { "合计", "", "3.5", "30" }, sum.oGridsum.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));

            // 主表格没有当前行时，删除行与增加行一样不做任何事
            new ClsGridViewSum().Sub_DelRow();
        }

        // 序号列 0；第 2、3 列合计；第 2 列中有一个非数字值
        public static ClsGridViewSum NewGridSum()
        {
            // The method is public static so RuleTests can reuse the same grid. Turning off
            // AllowUserToAddRows keeps the new-row placeholder out of the totals and makes Rows[0]
            // of oGridsum the totals row. Column indexes are passed as strings.
            ClsGridViewSum sum = new ClsGridViewSum();
            sum.ogrdMain.ColumnCount = 4;
            sum.ogrdMain.AllowUserToAddRows = false;
            sum.oGridsum.AllowUserToAddRows = false;
            sum.ogrdMain.Rows.Add("", "a", "1.5", "10");
            sum.ogrdMain.Rows.Add("", "b", "2", "20");
            sum.ogrdMain.Rows.Add("", "c", "x", "");
            sum.BuildTotalCols(new[] { "2", "3" });
            sum.SetGridsum();
            return sum;
        }
    }
}
