/*
 * Keeps a barcode label printer in step with the split-barcode records of one device alias, both
 * by hand and on a timer. The printer name and alias are kept in Config/Device.config; the print
 * template path is read from Config/PWD.config. LoadData queries the split table for the alias and
 * sorts rows into the unprinted and printed tabs. Manual printing and each timer tick follow the
 * same path: collect barcodes and ids, query the detail view, copy its rows into a string-only
 * DataTable, bind that to a temporary grid, build the report with Sub_SetReport, print, and mark
 * the ids as printed. The report's FetchRecord handler reads that table back through _printGrid,
 * so Sub_SetReport must run before Print.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Configuration;
using System.IO;

namespace BarcodePrintEngine
{
    public partial class Gy_BarcodePrint : Form
    {
        // 预览表格列索引（按实际布局调整）
        private const int COL_ID = 0;            // ID（隐藏列）
        /// <summary>
        /// These indexes address the eight columns that InitGrids creates in both grids and the
        /// object[8] rows that LoadData adds, so changing the layout means changing all three
        /// places together.
        /// </summary>
        private const int COL_BARCODE = 1;        // 条码编号
        private const int COL_MATERIALCODE = 2;   // 物料代码
        private const int COL_MATERIALNAME = 3;   // 物料名称
        private const int COL_QTY = 4;            // 数量
        private const int COL_ISPRINTED = 5;      // 是否打印成功（布尔）
        private const int COL_PRINTDATE = 6;      // 打印时间
        private const int COL_PRINTERNAME = 7;    // 打印机名称

        // ----- 设备配置文件路径 -----
        private readonly string deviceConfigPath; // 存储别名、默认打印机

        /// <summary>
        /// Every SQL statement here goes through this helper: RunProcReturn for queries that return
        /// a DataSet, and RunProc for the status updates.
        /// </summary>
        public DBHelper oCn = new DBHelper();
        /// <summary>
        /// Sub_SetReport replaces this object on every print, and the FetchRecord handler fills
        /// whichever instance is current, so only one print job's report is live at a time.
        /// </summary>
        private gregn6Lib.GridppReport Report;

        // 打印数据网格
        private DataGridView _printGrid;

        // 当前选中的选中框列索引
        private int _selectColIndex = -1;

        // ----- 控件声明 -----
        private TabControl tabControl1;
        private TabPage tabPageUnprinted;
        private TabPage tabPagePrinted;
        private DataGridView grdUnprinted;
        private DataGridView grdPrinted;
        private Panel panelTop;
        private Label labelDeviceAlias;
        private TextBox txtDeviceAlias;
        private Button btnSelectPrinter;
        private TextBox txtPrinter;
        private Label labelPrinter;
        private Button btnPrintBarcode;
        private Button btnToggleAutoPrint;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread; its Enabled flag doubles as the
        /// running or stopped state of automatic printing.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components = null;

        // ----- 自动打印控制 -----
        private bool isAutoPrinting = false;

        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        //                 构造函数
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public Gy_BarcodePrint()
        {
            // Must run first, because every later line in the constructor touches controls that it
            // creates.
            InitializeComponent();

            // 设置自定义配置文件路径（在应用程序目录下，文件名例如 Device.config）
            deviceConfigPath = AppDomain.CurrentDomain.BaseDirectory + "./Config/Device.config";

            StartPosition = FormStartPosition.CenterScreen;
            Load += Gy_BarcodePrint_Load;
            // Runs before the TextChanged handler for txtPrinter is attached below, so filling in
            // the saved printer here neither logs a stop nor refreshes the start button.
            LoadDefaultPrinterFromConfig();

            // The columns must exist before the Load handler calls LoadData, which adds rows as
            // eight-element object arrays.
            InitGrids();
            // 设备别名变更事件
            txtDeviceAlias.Leave += TxtDeviceAlias_Leave;
            txtDeviceAlias.KeyDown += TxtDeviceAlias_KeyDown;
            txtDeviceAlias.TextChanged += TxtDeviceAlias_TextChanged;
            // 打印机选择变更事件
            txtPrinter.TextChanged += TxtPrinter_TextChanged;

            // 按钮初始状态
            btnToggleAutoPrint.Enabled = false;

            // 初始化定时器（但不启动）
            timer1.Interval = 60000; // 60 秒
            // Only btnToggleAutoPrint_Click starts the timer, so automatic printing stays off
            // until the user asks for it, even with a valid saved printer and alias.
            timer1.Stop();
        }
        /// <summary>
        /// 若配置文件不存在，则创建包含空 appSettings 节的默认文件
        /// </summary>
        private void EnsureConfigFileExists(string configPath)
        {
            // An existing file is never rewritten, so saved settings survive; only a missing file
            // gets the empty template.
            if (File.Exists(configPath))
                return;

            // 确保目录存在
            string dir = Path.GetDirectoryName(configPath);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // 创建最简 XML 配置文件内容（含空 appSettings 节）
            string defaultXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings>
  </appSettings>
</configuration>";
            // Writes an empty appSettings section, so reads find no keys and SetConfigKey can add
            // keys to it.
            File.WriteAllText(configPath, defaultXml, System.Text.Encoding.UTF8);
        }

        // ---------- 自定义配置文件读写方法 ----------
        private string GetConfigKey(string configPath, string key)
        {
            EnsureConfigFileExists(configPath); // 确保文件存在
            // The mapped file is opened again on every call, so a value saved by SetConfigKey is
            // seen by the next read without any caching.
            var exeConfigurationFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);
            // A missing key and a key whose value is null both come back as an empty string, so
            // callers only need to test for empty.
            return config.AppSettings.Settings[key]?.Value ?? string.Empty;
        }

        private void SetConfigKey(string configPath, string key, string value)
        {
            EnsureConfigFileExists(configPath); // 确保文件存在
            var exeConfigurationFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);
            // Adds the key the first time it is saved and overwrites it afterwards, so each key
            // appears at most once in the file.
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            // Modified mode writes only the changed settings to the mapped file.
            config.Save(ConfigurationSaveMode.Modified);
            // Drops the cached appSettings section of the running application's configuration;
            // reads here already reopen the file each time.
            ConfigurationManager.RefreshSection("appSettings");
        }
        private void LoadDefaultPrinterFromConfig()
        {
            // The saved name is kept only if it is still among the installed printers; a printer
            // removed since it was saved falls back to the placeholder.
            string savedPrinter = GetConfigKey(deviceConfigPath, "DefaultPrinter");
            if (!string.IsNullOrEmpty(savedPrinter) &&
                PrinterSettings.InstalledPrinters.Cast<string>().Contains(savedPrinter))
            {
                txtPrinter.Text = savedPrinter;
            }
            else
            {
                // IsPrinterAndAliasValid, the timer tick and the print button all compare against
                // this exact placeholder text, so it must match in all of them.
                txtPrinter.Text = "（未选择）"; // 明确提示
            }
        }
        private void SaveDefaultPrinterToConfig(string printerName)
        {
            SetConfigKey(deviceConfigPath, "DefaultPrinter", printerName);
        }

        // ============================================================
        //                       窗体加载
        // ============================================================
        private void Gy_BarcodePrint_Load(object sender, EventArgs e)
        {
            // 1. 加载已保存的设备别名
            string savedAlias = GetConfigKey(deviceConfigPath, "DeviceAlias");
            // Setting the text raises TxtDeviceAlias_TextChanged, which recomputes the start
            // button before LoadData runs.
            txtDeviceAlias.Text = savedAlias ?? "";

            // 2. 先加载数据（任意设备别名都显示）
            LoadData();

            // 3. 启动按钮应是禁用状态（除非条件已满足）
            UpdateStartButtonState();
            // Automatic printing is not started on load; the log line records that the program is
            // waiting for the user to start it.
            LogService.Write("条码打印程序启动，等待用户启动自动打印服务。", "Vlog", true);
        }

        // 启动/停止按钮点击
        private void btnToggleAutoPrint_Click(object sender, EventArgs e)
        {
            // A running timer means automatic printing is on, so this click asks to stop it;
            // otherwise the click starts it.
            if (timer1.Enabled)
            {
                // 当前处于启动状态，需要停止
                DialogResult result = MessageBox.Show("确认停止自动打印程序吗？", "确认停止",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // Only a confirmed Yes stops the timer; answering No leaves printing running
                    // and the button unchanged.
                    timer1.Stop();
                    btnToggleAutoPrint.Text = "启动";
                    btnToggleAutoPrint.BackColor = Color.LightGreen;
                    LogService.Write("自动打印服务已停止。", "Vlog", true);
                }
            }
            else
            {
                // 当前处于停止状态，需要启动
                if (!IsPrinterAndAliasValid())
                {
                    MessageBox.Show("请先选择有效的打印机并填写设备别名。", "提示",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The first tick fires one interval, 60 seconds, after starting, not immediately.
                timer1.Start();
                btnToggleAutoPrint.Text = "停止";
                btnToggleAutoPrint.BackColor = Color.Orange;
                LogService.Write("自动打印服务已启动。", "Vlog", true);
            }
        }

        // 检查打印机与别名是否有效（用于启动按钮的使能）
        private bool IsPrinterAndAliasValid()
        {
            // Both values are trimmed, so an alias of only spaces counts as empty and keeps the
            // start button disabled.
            string printer = txtPrinter.Text.Trim();
            string alias = txtDeviceAlias.Text.Trim();
            // The printer must be non-empty, not the placeholder, and present in the installed
            // printer list at the moment of the check.
            bool printerOk = !string.IsNullOrEmpty(printer) && printer != "（未选择）" &&
                             PrinterSettings.InstalledPrinters.Cast<string>().Contains(printer);
            bool aliasOk = !string.IsNullOrEmpty(alias);
            return printerOk && aliasOk;
        }

        // 更新启动按钮（只响应启动/停止，不显示计数）
        private void UpdateStartButtonState()
        {
            // While stopped, the button is enabled only when printer and alias are valid; it
            // always reads "启动", and green marks the ready state.
            if (!timer1.Enabled)
            {
                bool ready = IsPrinterAndAliasValid();
                btnToggleAutoPrint.Enabled = ready;
                if (ready)
                {
                    btnToggleAutoPrint.Text = "启动";
                    btnToggleAutoPrint.BackColor = Color.LightGreen;
                }
                else
                {
                    btnToggleAutoPrint.Text = "启动";
                    btnToggleAutoPrint.BackColor = SystemColors.Control;
                }
            }
            else
            {
                // While running, the button is always enabled so printing can be stopped, even if
                // printer or alias have become invalid.
                btnToggleAutoPrint.Enabled = true;
                btnToggleAutoPrint.Text = "停止";
                btnToggleAutoPrint.BackColor = Color.Orange;
            }
        }

        // 打印机文本框变化时的响应
        private void TxtPrinter_TextChanged(object sender, EventArgs e)
        {
            // 如果定时器正在运行，说明打印环境发生了变化，应自动停止
            if (timer1.Enabled)
            {
                // Any change of printer stops automatic printing; UpdateStartButtonState below
                // then sets the button colour and enabled state to match the new printer.
                timer1.Stop();
                btnToggleAutoPrint.Text = "启动";
                LogService.Write("打印机变更，自动打印服务已自动停止。", "Vlog", true);
            }
            // Also runs when the timer was already stopped, so the button follows every change of
            // printer text.
            UpdateStartButtonState();
        }

        private void TxtDeviceAlias_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke in the alias box stops automatic printing, because the tick reads the
            // alias text directly and would otherwise print for a half-typed alias.
            if (timer1.Enabled)
            {
                timer1.Stop();
                btnToggleAutoPrint.Text = "启动";
                LogService.Write("设备别名变更，自动打印服务已自动停止。", "Vlog", true);
            }
            // The alias is only saved on Leave or Enter; typing alone only updates the button.
            UpdateStartButtonState();
        }

        // ---------- 设备别名事件 ----------
        private void TxtDeviceAlias_Leave(object sender, EventArgs e)
        {
            // Leaving the box saves the alias and reloads the grids, even if the text did not
            // change.
            SaveDeviceAlias();
        }

        private void TxtDeviceAlias_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter saves the same way as leaving the box.
            if (e.KeyCode == Keys.Return)
            {
                SaveDeviceAlias();
                // Stops the Enter key from being passed on to the text box after the save.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Trims before saving, so " A1 " is stored as "A1", and the grids are reloaded right after
        /// for that alias.
        /// </summary>
        private void SaveDeviceAlias()
        {
            string alias = txtDeviceAlias.Text.Trim();
            SetConfigKey(deviceConfigPath, "DeviceAlias", alias);
            LoadData();
            LogService.Write("设备别名已更新为：" + alias, "Vlog", true);
        }

        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        //   定时器 Tick（自动打印）
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The flag is checked before anything else, so an overlapping tick does nothing at
            // all, not even logging.
            if (isAutoPrinting) return; // 防止重入

            // Set before the try so the finally below always clears it, whether the tick prints,
            // skips or throws.
            isAutoPrinting = true;
            try
            {
                // 使用 Invoke 确保所有 UI 操作和配置读取在 UI 线程执行
                this.Invoke(new Action(() =>
                {
                    // Each return inside this lambda ends only the lambda; control then reaches
                    // the finally that clears isAutoPrinting.
                    string deviceAlias = txtDeviceAlias.Text.Trim();
                    if (string.IsNullOrEmpty(deviceAlias))
                    {
                        LogService.Write("自动打印: 未设置设备别名，跳过", "Vlog", true);
                        return;
                    }
                    // Unlike IsPrinterAndAliasValid, this only rejects an empty name or the
                    // placeholder and does not check the installed printer list.
                    if (string.IsNullOrEmpty(txtPrinter.Text) || txtPrinter.Text == "（未选择）")
                    {
                        LogService.Write("自动打印: 未选择打印机，跳过", "Vlog", true);
                        return;
                    }

                    // 读取打印模板
                    string printFile = GetConfigKey(System.AppDomain.CurrentDomain.BaseDirectory +
                        "./Config/PWD.config", "PrintTemplate");
                    // Reading through GetConfigKey creates PWD.config with an empty appSettings
                    // section if it is missing, which then lands here as an unconfigured template.
                    if (string.IsNullOrEmpty(printFile) || printFile == "undefined")
                    {
                        LogService.Write("自动打印: 未配置打印模板，跳过", "Vlog", true);
                        return;
                    }

                    // 查询主数据（从表）
                    string safeAliasQuery = deviceAlias.Replace("'", "''");
                    // Selects only rows not yet printed whose HPrintName equals the alias, with
                    // NULL compared as empty; the inner join keeps only rows with a matching
                    // material. Doubling quotes turns alias A'1 into the literal 'A''1'.
                    string queryDataSql = $@"
                        SELECT 
                            a.HItemId AS id,
                            a.HBarCode AS 条码编号,
                            a.HQty AS 数量,
                            a.HIsPrintSuccess AS 是否打印成功,
                            a.HLastPrintDate AS 打印时间,
                            a.HPrintName AS 打印机名称
                        FROM Gy_BarCodeBill_Split a
                        INNER JOIN Gy_Material b ON a.HMaterID = b.HItemID
                        WHERE a.HIsPrintSuccess = 0 AND ISNULL(a.HPrintName,'') = '{safeAliasQuery}'
                        ORDER BY a.HItemId";
                    DataSet dsQuery = this.oCn.RunProcReturn(queryDataSql, "AutoPrintQuery");
                    // No query result or no unprinted rows ends the tick quietly, with no log
                    // entry.
                    if (dsQuery == null || dsQuery.Tables.Count == 0 || dsQuery.Tables[0].Rows.Count == 0)
                        return;

                    // 收集条码编号与主键
                    List<string> barCodeList = new List<string>();
                    List<int> idList = new List<int>();
                    // Rows with a blank barcode are skipped together with their id, so barCodeList
                    // and idList keep the same length and order.
                    foreach (DataRow row in dsQuery.Tables[0].Rows)
                    {
                        string barCode = row["条码编号"].ToString().Trim();
                        if (string.IsNullOrEmpty(barCode)) continue;
                        barCodeList.Add(barCode.Replace("'", "''"));
                        idList.Add(Convert.ToInt32(row["id"]));
                    }
                    if (barCodeList.Count == 0) return;

                    // 查询详情视图
                    string barCodesInSql = string.Join(",", barCodeList.Select(b => $"'{b}'"));
                    // The collected barcodes become a quoted list, e.g. B1 and B2 give 'B1','B2',
                    // used to fetch the printable details from the view.
                    string viewDataSql = $@"
                        SELECT 
                            条码编号,
                            物料代码,
                            物料名称,
                            规格型号,
                            批号,
                            数量,
                            供应商,
                            组托单号,
                            生产日期,
                            源单单号
                        FROM h_v_IF_BarCodeBillList_Split
                        WHERE 条码编号 IN ({barCodesInSql})";
                    // If the view returns nothing for these barcodes, the tick ends before
                    // printing or updating, so the rows stay unprinted and are picked up again on
                    // the next tick.
                    DataSet dsView = this.oCn.RunProcReturn(viewDataSql, "AutoPrintView");
                    if (dsView == null || dsView.Tables.Count == 0 || dsView.Tables[0].Rows.Count == 0)
                        return;

                    // 构建临时 DataTable
                    DataTable dt = new DataTable();
                    // Every column is typed as string, so quantity and date are formatted here and
                    // the report receives already-formatted text.
                    dt.Columns.Add("条码编号", typeof(string));
                    dt.Columns.Add("物料代码", typeof(string));
                    dt.Columns.Add("物料名称", typeof(string));
                    dt.Columns.Add("规格型号", typeof(string));
                    dt.Columns.Add("批号", typeof(string));
                    dt.Columns.Add("数量", typeof(string));
                    dt.Columns.Add("供应商", typeof(string));
                    dt.Columns.Add("组托单号", typeof(string));
                    dt.Columns.Add("生产日期", typeof(string));
                    dt.Columns.Add("源单单号", typeof(string));

                    foreach (DataRow viewRow in dsView.Tables[0].Rows)
                    {
                        DataRow newRow = dt.NewRow();
                        newRow["条码编号"] = viewRow["条码编号"].ToString();
                        newRow["物料代码"] = viewRow["物料代码"].ToString();
                        newRow["物料名称"] = viewRow["物料名称"].ToString();
                        newRow["规格型号"] = viewRow["规格型号"].ToString();
                        newRow["批号"] = viewRow["批号"].ToString();
                        object qty = viewRow["数量"];
                        // A null quantity prints as "0"; otherwise the format "0" drops decimals
                        // with rounding, e.g. 12.6 gives "13" and 12.4 gives "12".
                        newRow["数量"] = qty == DBNull.Value ? "0" : Convert.ToDecimal(qty).ToString("0");
                        newRow["供应商"] = viewRow["供应商"].ToString();
                        newRow["组托单号"] = viewRow["组托单号"].ToString();
                        object prodDate = viewRow["生产日期"];
                        // A null production date prints as empty; otherwise only the date part is
                        // kept, e.g. yyyy-MM-dd.
                        newRow["生产日期"] = prodDate == DBNull.Value ? "" : Convert.ToDateTime(prodDate).ToString("yyyy-MM-dd");
                        newRow["源单单号"] = viewRow["源单单号"].ToString();
                        dt.Rows.Add(newRow);
                    }

                    // 构建临时预览表格
                    DataGridView tempGrid = new DataGridView();
                    // The grid only carries the table to ReportFetchRecordByDataTable through
                    // _printGrid; it is never placed on the form.
                    tempGrid.DataSource = dt;

                    // 添加选择列
                    DataGridViewCheckBoxColumn chkCol = new DataGridViewCheckBoxColumn();
                    chkCol.HeaderText = "选择";
                    chkCol.Name = "选择";
                    // The check column is added to the grid, not to the DataTable, so it never
                    // reaches the report, whose data comes from the table.
                    tempGrid.Columns.Insert(0, chkCol);

                    // 全部行默认勾选
                    foreach (DataGridViewRow gridRow in tempGrid.Rows)
                    {
                        // Every row is ticked to match the check column that Sub_SetReport looks
                        // up by its header text.
                        gridRow.Cells["选择"].Value = true;
                    }

                    // 绑定报表并打印
                    this.Sub_SetReport(printFile, tempGrid);
                    // Sub_SetReport has just created a new Report, so the printer name must be set
                    // after it and before Print.
                    this.Report.Printer.PrinterName = txtPrinter.Text.Trim();
                    // If Print throws, control goes to the catch below and the update is skipped,
                    // leaving the rows unprinted for the next tick.
                    this.Report.Print(false);

                    // 更新从表状态
                    if (idList.Count > 0)
                    {
                        // The ids from the first query become a plain list, e.g. 5 and 9 give
                        // "5,9", and are all marked printed with the server's current time.
                        string idsInSql = string.Join(",", idList);
                        string updateSql = $"UPDATE Gy_BarCodeBill_Split SET HIsPrintSuccess = 1, HLastPrintDate = GETDATE() WHERE HItemId IN ({idsInSql})";
                        this.oCn.RunProc(updateSql);
                    }

                    // 刷新显示
                    this.LoadData();

                    // The count logged is the number of barcodes collected from the first query.
                    LogService.Write($"自动打印完成，共打印 {barCodeList.Count} 个条码。", "Vlog", true);
                }));
            }
            catch (Exception ex)
            {
                // 异常统一记录，但不影响 UI 线程运行
                LogService.Write("自动打印异常：" + ex.Message, "Vlog", true);
            }
            finally
            {
                // Cleared in finally so one failed tick does not block every later tick.
                isAutoPrinting = false;
            }
        }



        // ============================================================
        //                     选择打印机
        // ============================================================
        private void btnSelectPrinter_Click(object sender, EventArgs e)
        {
            using (PrintDialog dlg = new PrintDialog())
            {
                // A fresh PrinterSettings makes the dialog open on the system default printer, not
                // on the one shown in txtPrinter.
                dlg.PrinterSettings = new PrinterSettings();
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string selectedPrinter = dlg.PrinterSettings.PrinterName;
                    // Setting the text raises TxtPrinter_TextChanged, which stops a running timer
                    // before the new printer is saved; Cancel changes nothing.
                    txtPrinter.Text = selectedPrinter;
                    // 保存为默认打印机
                    SaveDefaultPrinterToConfig(selectedPrinter);
                }
            }
        }

        // ============================================================
        //                   初始化预览表格
        // ============================================================
        private void InitGrids()
        {
            // 未打印表格列
            grdUnprinted.ColumnCount = 8;
            // The ID column stays hidden but holds the key that the print button reads back
            // through COL_ID.
            grdUnprinted.Columns[COL_ID].HeaderText = "ID";
            grdUnprinted.Columns[COL_ID].Visible = false;
            grdUnprinted.Columns[COL_BARCODE].HeaderText = "条码编号";
            grdUnprinted.Columns[COL_BARCODE].Width = 200;
            grdUnprinted.Columns[COL_MATERIALCODE].HeaderText = "物料代码";
            grdUnprinted.Columns[COL_MATERIALCODE].Width = 120;
            grdUnprinted.Columns[COL_MATERIALNAME].HeaderText = "物料名称";
            grdUnprinted.Columns[COL_MATERIALNAME].Width = 200;
            grdUnprinted.Columns[COL_QTY].HeaderText = "数量";
            grdUnprinted.Columns[COL_QTY].Width = 70;
            grdUnprinted.Columns[COL_ISPRINTED].HeaderText = "是否打印";
            grdUnprinted.Columns[COL_ISPRINTED].Width = 100;
            grdUnprinted.Columns[COL_PRINTDATE].HeaderText = "打印时间";
            grdUnprinted.Columns[COL_PRINTDATE].Width = 150;
            grdUnprinted.Columns[COL_PRINTERNAME].HeaderText = "打印机名称";
            grdUnprinted.Columns[COL_PRINTERNAME].Width = 200;
            // Both grids are read-only views; rows are only chosen by full-row multi-selection for
            // the print button.
            grdUnprinted.ReadOnly = true;
            grdUnprinted.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grdUnprinted.MultiSelect = true;

            // 已打印表格列（列定义与未打印相同）
            grdPrinted.ColumnCount = 8;
            // Same eight columns as the unprinted grid, so LoadData can add the same object[] row
            // to either one.
            grdPrinted.Columns[COL_ID].HeaderText = "ID";
            grdPrinted.Columns[COL_ID].Visible = false;
            grdPrinted.Columns[COL_BARCODE].HeaderText = "条码编号";
            grdPrinted.Columns[COL_BARCODE].Width = 200;
            grdPrinted.Columns[COL_MATERIALCODE].HeaderText = "物料代码";
            grdPrinted.Columns[COL_MATERIALCODE].Width = 120;
            grdPrinted.Columns[COL_MATERIALNAME].HeaderText = "物料名称";
            grdPrinted.Columns[COL_MATERIALNAME].Width = 200;
            grdPrinted.Columns[COL_QTY].HeaderText = "数量";
            grdPrinted.Columns[COL_QTY].Width = 70;
            grdPrinted.Columns[COL_ISPRINTED].HeaderText = "是否打印";
            grdPrinted.Columns[COL_ISPRINTED].Width = 100;
            grdPrinted.Columns[COL_PRINTDATE].HeaderText = "打印时间";
            grdPrinted.Columns[COL_PRINTDATE].Width = 180;
            grdPrinted.Columns[COL_PRINTERNAME].HeaderText = "打印机名称";
            grdPrinted.Columns[COL_PRINTERNAME].Width = 200;
            grdPrinted.ReadOnly = true;
            grdPrinted.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grdPrinted.MultiSelect = true;
        }

        /// <summary>
        /// 加载数据到表格（根据设备别名过滤）
        /// </summary>
        private void LoadData()
        {
            try
            {
                // An empty or all-space alias clears both grids and skips the database entirely.
                string deviceAlias = txtDeviceAlias.Text.Trim();
                if (string.IsNullOrEmpty(deviceAlias))
                {
                    // 未设置设备别名 → 清空表格
                    grdUnprinted.Rows.Clear();
                    grdPrinted.Rows.Clear();
                    return;
                }

                // 先查拆码表获取所有带该打印机名称的记录
                string safeAlias = deviceAlias.Replace("'", "''");
                // No print-status filter here: both printed and unprinted rows for the alias come
                // back, and the loop below splits them between the tabs.
                string querySql = $@"
                    SELECT 
                        a.HItemId AS id,                    
                        a.HBarCode AS 条码编号,
                        b.HNumber AS 物料代码,
                        b.HName AS 物料名称,
                        a.HQty AS 数量,
                        a.HIsPrintSuccess AS 是否打印成功,
                        a.HLastPrintDate AS 打印时间,
                        a.HPrintName AS 打印机名称
                    FROM Gy_BarCodeBill_Split a
                    INNER JOIN Gy_Material b ON a.HMaterID = b.HItemID
                    WHERE ISNULL(a.HPrintName,'') = '{safeAlias}'
                    ORDER BY a.HItemId";


                DataSet ds = oCn.RunProcReturn(querySql, "LoadBarCodeSplit");
                // An empty result also clears both grids, so rows from an earlier alias do not
                // linger.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    grdUnprinted.Rows.Clear();
                    grdPrinted.Rows.Clear();
                    return;
                }

                // Grids are cleared only after the query succeeds; an exception during the query
                // leaves the old rows in place and shows the error.
                grdUnprinted.Rows.Clear();
                grdPrinted.Rows.Clear();

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Values are placed by the COL_ constants, so the array order matches the grid
                    // columns InitGrids created.
                    object[] rowData = new object[8];
                    rowData[COL_ID] = row["id"];
                    rowData[COL_BARCODE] = row["条码编号"].ToString();
                    rowData[COL_MATERIALCODE] = row["物料代码"]?.ToString() ?? "";
                    rowData[COL_MATERIALNAME] = row["物料名称"]?.ToString() ?? "";
                    object qtyVal = row["数量"];
                    // A null quantity shows as "0", the same rule the print paths use.
                    if (qtyVal == DBNull.Value || qtyVal == null)
                    {
                        rowData[COL_QTY] = "0";
                    }
                    else
                    {
                        // 去掉小数部分（基础数据只显示整数）
                        try
                        {
                            // A decimal quantity is shown without decimals, e.g. 3.0 shows "3".
                            decimal qty = Convert.ToDecimal(qtyVal);
                            rowData[COL_QTY] = qty.ToString("0");
                        }
                        catch
                        {
                            // A value that will not convert to decimal is shown as its raw text
                            // instead of failing the whole load.
                            rowData[COL_QTY] = qtyVal.ToString();
                        }
                    }
                    // DBNull counts as not printed; any other value goes through
                    // Convert.ToBoolean, so 1 or true means printed.
                    bool printed = (row["是否打印成功"] != DBNull.Value) && Convert.ToBoolean(row["是否打印成功"]);
                    rowData[COL_ISPRINTED] = printed ? "是" : "否";
                    // The grid shows the last print time to the minute, e.g. yyyy-MM-dd HH:mm, and
                    // empty when none is recorded.
                    rowData[COL_PRINTDATE] = row["打印时间"] == DBNull.Value ? "" : Convert.ToDateTime(row["打印时间"]).ToString("yyyy-MM-dd HH:mm");
                    rowData[COL_PRINTERNAME] = row["打印机名称"].ToString();

                    // The printed flag alone decides the tab, so a row moves between tabs after
                    // the status update and the reload that follows it.
                    if (printed)
                        grdPrinted.Rows.Add(rowData);
                    else
                        grdUnprinted.Rows.Add(rowData);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the load is shown to the user and also written to the log.
                MessageBox.Show("加载数据失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LogService.Write("LoadData异常：" + ex.Message, "Vlog", true);
            }
        }

        // 读取配置文件（根据打印模板路径名匹配相应报表）
        public static string GetConfigKey_Print(string configPath, string key)
        {
            // Unlike GetConfigKey, this does not call EnsureConfigFileExists, so a missing file is
            // not created by the print button.
            var exeConfigurationFileMap = new ExeConfigurationFileMap();
            exeConfigurationFileMap.ExeConfigFilename = configPath;
            var config = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] != null)
                return config.AppSettings.Settings[key].Value;
            else
                return string.Empty;
        }

        // 设置报表：记录打印网格及其选择列，载入模板并挂接报表事件
        private void Sub_SetReport(string sFileName, DataGridView grid)
        {
            // The grid is kept in a field because the report's FetchRecord handler takes no
            // arguments and reads its data from here.
            _printGrid = grid;
            // Looked up by header text; -1 when the grid has no column titled "选择".
            _selectColIndex = Fun_GetCol("选择", grid);
            // A new report is made for each print, so handlers and template from an earlier print
            // are not carried into this one.
            Report = new gregn6Lib.GridppReport();
            Report.LoadFromFile(sFileName);
            // FetchRecord fills the report from _printGrid's data source, which must therefore be
            // set before the report asks for records.
            Report.FetchRecord += new gregn6Lib._IGridppReportEvents_FetchRecordEventHandler(ReportFetchRecordByDataTable);
            Report.BeforePostRecord += new gregn6Lib._IGridppReportEvents_BeforePostRecordEventHandler(ReportBeforePostRecord);
        }

        // 当在报表(模板)中添加数据行之前(BeforePostRecord),将触发该事件(此处实际没有用到不需要写代码)。
        private void ReportBeforePostRecord()
        {
        }

        /// <summary>
        /// 将打印网格的数据源填充到报表
        /// </summary>
        private void ReportFetchRecordByDataTable()
        {
            // Errors here are only logged, because this handler runs inside the report's own
            // processing rather than in a button or timer handler.
            try
            {
                // 从 _printGrid 获取 DataTable
                DataTable dt = null;
                // Accepts a DataTable, a DataView or a BindingSource over either; for a DataView
                // its whole underlying Table is used.
                if (_printGrid.DataSource is DataTable) dt = (DataTable)_printGrid.DataSource;
                else if (_printGrid.DataSource is DataView dv) dt = dv.Table;
                else if (_printGrid.DataSource is BindingSource bs)
                {
                    if (bs.DataSource is DataTable) dt = (DataTable)bs.DataSource;
                    else if (bs.DataSource is DataView dv2) dt = dv2.Table;
                }

                // Any other data source leaves the report without records and writes a log entry
                // instead.
                if (dt == null)
                {
                    LogService.Write("打印数据源不是 DataTable/DataView，无法填充报表", "Vlog", true);
                    return;
                }

                // The whole table is handed over, so every row in it is sent to the report.
                BLL.Utility.FillRecordToReport(Report, dt);
            }
            catch (Exception ex)
            {
                LogService.Write("ReportFetchRecordByDataTable异常：" + ex.Message, "Vlog", true);
            }
        }

        // ---------------------------------------------------------------------
        // 自定义方法：取得条码数据源的列索引
        // ---------------------------------------------------------------------
        private int Fun_GetCol(string colName, DataGridView grid)
        {
            // Returns the first column whose header text matches, or -1 if none does.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns[i].HeaderText == colName)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 获取当前活动TabPage对应的DataGridView
        /// </summary>
        private DataGridView GetCurrentGrid()
        {
            // The selected tab decides which grid the print button reads and whether the database
            // is updated.
            if (tabControl1.SelectedTab == tabPageUnprinted)
                return grdUnprinted;
            else if (tabControl1.SelectedTab == tabPagePrinted)
                return grdPrinted;
            return null;
        }

        /// <summary>
        /// 条码打印按钮点击事件
        /// </summary>
        private void btnPrintBarcode_Click(object sender, EventArgs e)
        {
            // Uses the selected rows, not a checkbox column, so at least one row must be
            // highlighted.
            DataGridView currentGrid = GetCurrentGrid();
            if (currentGrid == null || currentGrid.SelectedRows.Count == 0)
            {
                MessageBox.Show("请先在当前页签中选择要打印的行。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (string.IsNullOrEmpty(txtPrinter.Text) || txtPrinter.Text == "（未选择）")
            {
                MessageBox.Show("请先选择打印机。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Checks the untrimmed text against the installed printers, while the report later
            // gets the trimmed name.
            if (!PrinterSettings.InstalledPrinters.Cast<string>().Contains(txtPrinter.Text))
            {
                MessageBox.Show("所选打印机不可用，请重新选择。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 读取打印模板
            var printfile = GetConfigKey_Print(System.AppDomain.CurrentDomain.BaseDirectory +
                "./Config/PWD.config", "PrintTemplate");
            // The literal "undefined" is treated the same as an empty setting.
            if (string.IsNullOrEmpty(printfile) || printfile == "undefined")
            {
                MessageBox.Show("未配置打印模板（PrintTemplate），请在配置文件中设置。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // 收集选中的条码和主键
                List<string> barCodeList = new List<string>();
                List<int> idList = new List<int>();

                // Rows with a missing or blank barcode, or an id that will not convert to an int,
                // are skipped, so the two lists stay paired.
                foreach (DataGridViewRow row in currentGrid.SelectedRows)
                {
                    object barCodeValue = row.Cells[COL_BARCODE].Value;
                    if (barCodeValue == null || barCodeValue == DBNull.Value) continue;
                    string barCode = barCodeValue.ToString().Trim();
                    if (string.IsNullOrEmpty(barCode)) continue;

                    object idValue = row.Cells[COL_ID].Value;
                    if (idValue == null || idValue == DBNull.Value) continue;
                    int id;
                    try
                    {
                        // A failed conversion only drops that row; the other selected rows still
                        // print.
                        id = Convert.ToInt32(idValue);
                    }
                    catch
                    {
                        continue;
                    }
                    barCodeList.Add(barCode.Replace("'", "''"));
                    idList.Add(id);
                }

                // Only reached when every selected row was skipped.
                if (barCodeList.Count == 0)
                {
                    MessageBox.Show("选中行中无有效的条码编号。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // 批量查询条码详情
                string barCodesInSql = string.Join(",", barCodeList.Select(b => $"'{b}'"));
                string viewDataSql = $@"
                    SELECT 
                        条码编号,
                        物料代码,
                        物料名称,
                        规格型号,
                        批号,
                        数量,
                        供应商,
                        组托单号,
                        生产日期,
                        源单单号
                    FROM h_v_IF_BarCodeBillList_Split
                    WHERE 条码编号 IN ({barCodesInSql})";

                // Selected rows missing from the view are left out of the printout without notice;
                // printing stops only if none are found at all.
                DataSet viewDs = oCn.RunProcReturn(viewDataSql, "ViewData");
                if (viewDs == null || viewDs.Tables.Count == 0 || viewDs.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("未查询到有效的条码详情，请检查数据。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                DataTable dt = new DataTable();
                dt.Columns.Add("条码编号", typeof(string));
                dt.Columns.Add("物料代码", typeof(string));
                dt.Columns.Add("物料名称", typeof(string));
                dt.Columns.Add("规格型号", typeof(string));
                dt.Columns.Add("批号", typeof(string));
                dt.Columns.Add("数量", typeof(string));
                dt.Columns.Add("供应商", typeof(string));
                dt.Columns.Add("组托单号", typeof(string));
                dt.Columns.Add("生产日期", typeof(string));
                dt.Columns.Add("源单单号", typeof(string));

                foreach (DataRow viewRow in viewDs.Tables[0].Rows)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["条码编号"] = viewRow["条码编号"].ToString();
                    newRow["物料代码"] = viewRow["物料代码"].ToString();
                    newRow["物料名称"] = viewRow["物料名称"].ToString();
                    newRow["规格型号"] = viewRow["规格型号"].ToString();
                    newRow["批号"] = viewRow["批号"].ToString();
                    object qty = viewRow["数量"];
                    newRow["数量"] = qty == DBNull.Value ? "0" : Convert.ToDecimal(qty).ToString("0");
                    newRow["供应商"] = viewRow["供应商"].ToString();
                    newRow["组托单号"] = viewRow["组托单号"].ToString();
                    object prodDate = viewRow["生产日期"];
                    newRow["生产日期"] = prodDate == DBNull.Value ? "" : Convert.ToDateTime(prodDate).ToString("yyyy-MM-dd");
                    newRow["源单单号"] = viewRow["源单单号"].ToString();
                    dt.Rows.Add(newRow);
                }

                // 构建临时 DataGridView
                DataGridView tempGrid = new DataGridView();
                // Same temporary-grid path as the timer tick, so both routes give the report the
                // same column layout.
                tempGrid.DataSource = dt;

                DataGridViewCheckBoxColumn chkCol = new DataGridViewCheckBoxColumn();
                chkCol.HeaderText = "选择";
                chkCol.Name = "选择";
                tempGrid.Columns.Insert(0, chkCol);

                foreach (DataGridViewRow gridRow in tempGrid.Rows)
                {
                    gridRow.Cells["选择"].Value = true;
                }

                // 绑定报表并打印
                this.Sub_SetReport(printfile, tempGrid);
                // The printer must be set on the report that Sub_SetReport just created.
                this.Report.Printer.PrinterName = txtPrinter.Text.Trim();
                this.Report.Print(false);

                // 根据当前页签决定是否更新数据库状态
                bool isUnprintedTab = (tabControl1.SelectedTab == tabPageUnprinted);
                if (isUnprintedTab && idList.Count > 0)
                {
                    string idsInSql = string.Join(",", idList);
                    // Marks each collected id as printed with the server's time, then LoadData
                    // moves those rows into the printed tab.
                    string updateSql = $"UPDATE Gy_BarCodeBill_Split  SET HIsPrintSuccess = 1, HLastPrintDate = GETDATE() WHERE HItemId IN ({idsInSql})";

                    // 写库
                    this.oCn.RunProc(updateSql);
                    // 刷新显示
                    this.LoadData();

                }
                else if (!isUnprintedTab)
                {
                    // The reprint case shows this extra message before the common completion
                    // message.
                    MessageBox.Show("已打印记录重新打印完成（仅打印，不改变状态）。", "信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Shown for both tabs once printing and any update have finished without an
                // exception.
                MessageBox.Show("打印完成。", "信息", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                // An error during print or update shows a message and a log entry; a failure in
                // Print skips the update, so the rows stay unprinted.
                MessageBox.Show("打印出错：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LogService.Write("打印异常：" + ex.Message, "Vlog", true);
            }
        }

        // 退出程序时释放定时器
        private void Gy_BarcodePrint_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stopping first prevents a tick from firing while the form is closing.
            timer1?.Stop();
            timer1?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which includes timer1 because it was created with
            // components.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// tabControl1 is added to the form before panelTop, so panelTop docks at the top first and
        /// the tab control fills the space left below it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tabControl1 = new TabControl();
            tabPageUnprinted = new TabPage();
            grdUnprinted = new DataGridView();
            tabPagePrinted = new TabPage();
            grdPrinted = new DataGridView();
            panelTop = new Panel();
            labelDeviceAlias = new Label();
            txtDeviceAlias = new TextBox();
            btnSelectPrinter = new Button();
            txtPrinter = new TextBox();
            labelPrinter = new Label();
            btnPrintBarcode = new Button();
            btnToggleAutoPrint = new Button();
            timer1 = new System.Windows.Forms.Timer(components);
            tabControl1.SuspendLayout();
            tabPageUnprinted.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grdUnprinted).BeginInit();
            tabPagePrinted.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grdPrinted).BeginInit();
            panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPageUnprinted);
            tabControl1.Controls.Add(tabPagePrinted);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Font = new Font("黑体", 12f);
            tabControl1.Location = new Point(0, 60);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(1000, 500);
            tabControl1.TabIndex = 0;
            // 
            // tabPageUnprinted
            // 
            tabPageUnprinted.Controls.Add(grdUnprinted);
            tabPageUnprinted.Location = new Point(4, 30);
            tabPageUnprinted.Name = "tabPageUnprinted";
            tabPageUnprinted.Padding = new Padding(3);
            tabPageUnprinted.Size = new Size(992, 466);
            tabPageUnprinted.TabIndex = 0;
            tabPageUnprinted.Text = "拆码未打印";
            tabPageUnprinted.UseVisualStyleBackColor = true;
            // 
            // grdUnprinted
            // 
            grdUnprinted.BackgroundColor = Color.WhiteSmoke;
            grdUnprinted.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grdUnprinted.Dock = DockStyle.Fill;
            grdUnprinted.Location = new Point(3, 3);
            grdUnprinted.Name = "grdUnprinted";
            grdUnprinted.RowHeadersWidth = 50;
            grdUnprinted.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grdUnprinted.Size = new Size(986, 460);
            grdUnprinted.TabIndex = 0;
            // 
            // tabPagePrinted
            // 
            tabPagePrinted.Controls.Add(grdPrinted);
            tabPagePrinted.Location = new Point(4, 30);
            tabPagePrinted.Name = "tabPagePrinted";
            tabPagePrinted.Padding = new Padding(3);
            tabPagePrinted.Size = new Size(992, 466);
            tabPagePrinted.TabIndex = 1;
            tabPagePrinted.Text = "拆码已打印";
            tabPagePrinted.UseVisualStyleBackColor = true;
            // 
            // grdPrinted
            // 
            grdPrinted.BackgroundColor = Color.WhiteSmoke;
            grdPrinted.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grdPrinted.Dock = DockStyle.Fill;
            grdPrinted.Location = new Point(3, 3);
            grdPrinted.Name = "grdPrinted";
            grdPrinted.RowHeadersWidth = 50;
            grdPrinted.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grdPrinted.Size = new Size(986, 460);
            grdPrinted.TabIndex = 0;
            // 
            // panelTop
            // 
            panelTop.Controls.Add(labelDeviceAlias);
            panelTop.Controls.Add(txtDeviceAlias);
            panelTop.Controls.Add(btnSelectPrinter);
            panelTop.Controls.Add(txtPrinter);
            panelTop.Controls.Add(labelPrinter);
            panelTop.Controls.Add(btnPrintBarcode);
            panelTop.Controls.Add(btnToggleAutoPrint);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(1000, 60);
            panelTop.TabIndex = 1;
            // 
            // labelDeviceAlias
            // 
            labelDeviceAlias.AutoSize = true;
            labelDeviceAlias.Font = new Font("黑体", 12f);
            labelDeviceAlias.Location = new Point(448, 21);
            labelDeviceAlias.Name = "labelDeviceAlias";
            labelDeviceAlias.Size = new Size(109, 20);
            labelDeviceAlias.TabIndex = 4;
            labelDeviceAlias.Text = "设备别名：";
            // 
            // txtDeviceAlias
            // 
            txtDeviceAlias.Font = new Font("黑体", 12f);
            txtDeviceAlias.Location = new Point(563, 17);
            txtDeviceAlias.Name = "txtDeviceAlias";
            txtDeviceAlias.Size = new Size(150, 30);
            txtDeviceAlias.TabIndex = 5;
            // 
            // btnSelectPrinter
            // 
            btnSelectPrinter.Font = new Font("黑体", 12f);
            btnSelectPrinter.Location = new Point(314, 14);
            btnSelectPrinter.Name = "btnSelectPrinter";
            btnSelectPrinter.Size = new Size(120, 35);
            btnSelectPrinter.TabIndex = 2;
            btnSelectPrinter.Text = "选择打印机";
            btnSelectPrinter.UseVisualStyleBackColor = true;
            btnSelectPrinter.Click += btnSelectPrinter_Click;
            // 
            // txtPrinter
            // 
            txtPrinter.Font = new Font("黑体", 12f);
            txtPrinter.Location = new Point(108, 17);
            txtPrinter.Name = "txtPrinter";
            txtPrinter.ReadOnly = true;
            txtPrinter.Size = new Size(200, 30);
            txtPrinter.TabIndex = 1;
            // 
            // labelPrinter
            // 
            labelPrinter.AutoSize = true;
            labelPrinter.Font = new Font("黑体", 12f);
            labelPrinter.Location = new Point(12, 20);
            labelPrinter.Name = "labelPrinter";
            labelPrinter.Size = new Size(89, 20);
            labelPrinter.TabIndex = 0;
            labelPrinter.Text = "打印机：";
            // 
            // btnPrintBarcode
            // 
            btnPrintBarcode.BackColor = Color.Yellow;
            btnPrintBarcode.Font = new Font("黑体", 12f, FontStyle.Bold);
            btnPrintBarcode.Location = new Point(823, 14);
            btnPrintBarcode.Name = "btnPrintBarcode";
            btnPrintBarcode.Size = new Size(120, 35);
            btnPrintBarcode.TabIndex = 3;
            btnPrintBarcode.Text = "条码打印";
            btnPrintBarcode.UseVisualStyleBackColor = false;
            btnPrintBarcode.Click += btnPrintBarcode_Click;
            // 
            // btnToggleAutoPrint
            // 
            btnToggleAutoPrint.Enabled = false;
            btnToggleAutoPrint.Font = new Font("黑体", 12f, FontStyle.Bold);
            btnToggleAutoPrint.Location = new Point(719, 14);
            btnToggleAutoPrint.Name = "btnToggleAutoPrint";
            btnToggleAutoPrint.Size = new Size(89, 35);
            btnToggleAutoPrint.TabIndex = 6;
            btnToggleAutoPrint.Text = "启动";
            btnToggleAutoPrint.UseVisualStyleBackColor = true;
            btnToggleAutoPrint.Click += btnToggleAutoPrint_Click;
            // 
            // timer1
            // 
            timer1.Tick += timer1_Tick;
            // 
            // Gy_BarcodePrint
            // 
            this.AutoScaleDimensions = new SizeF(8f, 15f);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1000, 560);
            this.Controls.Add(tabControl1);
            this.Controls.Add(panelTop);
            this.Name = "Gy_BarcodePrint";
            this.Text = "条码拆分打印程序（自动打印）";
            FormClosed += Gy_BarcodePrint_FormClosed;
            tabControl1.ResumeLayout(false);
            tabPageUnprinted.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grdUnprinted).EndInit();
            tabPagePrinted.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grdPrinted).EndInit();
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
