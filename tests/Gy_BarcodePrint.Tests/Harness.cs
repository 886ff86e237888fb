/*
 * Shared helpers for JobTests and RuleTests. They write the config files the program reads, seed
 * uniquely named rows in the database, start the main form as the program does, and reach its
 * private fields and handlers by reflection. Answer clicks through modal dialogs while a handler
 * blocks. A test typically runs CopyDatabaseConfig, then NewAlias to seed data, then Start, then
 * Get, Call and Answer, and finally Rows to check what reached the database. The assembly
 * attribute runs tests one at a time, since they all share these config files, the database, the
 * log file and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BarcodePrintEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gy_BarcodePrint.Tests
{
    /// <summary>
    /// 测试辅助：配置文件、测试数据、窗体私有成员与模态对话框
    /// </summary>
    public static class Harness
    {
        public const string Printer = "LabelPrinter";
        /// <summary>
        /// Covers private and static members, so Get and Call can reach the form's private controls
        /// and event handlers.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // 与程序相同的路径写法
        public static string ConfigPath(string name)
        {
            return AppDomain.CurrentDomain.BaseDirectory + "./Config/" + name;
        }

        public static string Template
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "BarcodeLabel.grf"); }
        }

        // 与 LogService 相同的日志路径写法
        public static string LogFile
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "Vlog\\webapi" + DateTime.Now.ToString("yyyyMMdd") + ".txt"; }
        }

        // 每个测试前：把程序的数据库配置放到程序读取的位置
        public static void CopyDatabaseConfig()
        {
            // Creating the Config folder first lets File.Copy and WriteConfig succeed in a fresh
            // output directory.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath("SQLAPI.config")));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "SQLAPI.config"), ConfigPath("SQLAPI.config"), true);
        }

        /// <summary>
        /// keyValues alternates key and value, so an odd count throws at keyValues[i + 1]. With no
        /// pairs an empty appSettings is written, which RuleTests uses to remove PrintTemplate.
        /// </summary>
        public static void WriteConfig(string name, params string[] keyValues)
        {
            string adds = "";
            for (int i = 0; i < keyValues.Length; i += 2)
                adds += "<add key=\"" + keyValues[i] + "\" value=\"" + keyValues[i + 1] + "\" />";
            File.WriteAllText(ConfigPath(name), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + adds + "</appSettings></configuration>");
        }

        public static string ReadConfig(string name, string key)
        {
            return DBHelper.GetConfigKey(ConfigPath(name), key);
        }

        // 新建唯一设备别名及其条码：printed 为 true 的行标为已打印
        public static string NewAlias(params bool[] printed)
        {
            // The alias is "T" plus 10 hex characters. baseId is the hash modulo 1,000,000, made
            // positive and times 100. A remainder of -123456 gives 12345600, and the barcodes get
            // ids 12345601, 12345602 and so on, below the next multiple of 100.
            string alias = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            int baseId = Math.Abs(alias.GetHashCode() % 1000000) * 100;
            DBHelper db = new DBHelper();
            db.RunProc("INSERT INTO Gy_Material (HItemID, HNumber, HName, HModel) VALUES (" + baseId + ", 'M-" + alias + "', '螺丝', 'M6x20')");
            for (int i = 0; i < printed.Length; i++)
            {
                // Barcode i is "alias-i" with quantity 10.5, and HPrintName holds the alias that
                // Rows filters on. A printed row gets HIsPrintSuccess 1 and a fixed last print
                // time that the tests compare against. An unprinted row gets 0 and NULL.
                db.RunProc("INSERT INTO Gy_BarCodeBill_Split (HItemId, HBarCode, HMaterID, HQty, HBatchNo, HSupName, HPalletBillNo, HProduceDate, HSourceBillNo, HIsPrintSuccess, HLastPrintDate, HPrintName) VALUES (" +
                    (baseId + i + 1) + ", '" + alias + "-" + i + "', " + baseId + ", 10.5, 'B01', '供应商甲', 'ZT01', '2026-12-01', 'PO01', " +
                    (printed[i] ? "1, '2026-12-09 08:30:00'" : "0, NULL") + ", '" + alias + "')");
            }
            db.CnClose();
            return alias;
        }

        public static System.Data.DataTable Rows(string alias)
        {
            DBHelper db = new DBHelper();
            // Ordering by HItemId returns rows in insertion order, so Rows[i] matches the i-th
            // flag passed to NewAlias.
            System.Data.DataTable dt = db.RunProcReturn("SELECT HBarCode, HIsPrintSuccess, HLastPrintDate FROM Gy_BarCodeBill_Split WHERE HPrintName = '" + alias + "' ORDER BY HItemId", "Rows").Tables[0];
            db.CnClose();
            return dt;
        }

        // 与 Program.Main 相同地创建并显示主窗体
        public static BarcodePrintEngine.Gy_BarcodePrint Start(string alias, string printer = Printer)
        {
            // Both config files are written before the form is constructed, because the tests
            // expect the form to show the saved alias and printer right after Start. DoEvents then
            // lets the messages queued by Show run.
            WriteConfig("Device.config", "DeviceAlias", alias, "DefaultPrinter", printer);
            WriteConfig("PWD.config", "PrintTemplate", Template);
            BarcodePrintEngine.Gy_BarcodePrint form = new BarcodePrintEngine.Gy_BarcodePrint();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object target, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field name ends in a
            // NullReferenceException, not a clear message.
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Any).Invoke(target, args);
        }

        public static List<string> Barcodes(object form, string grid)
        {
            // Column 1 holds the barcode. The new-row placeholder is skipped, so an empty grid
            // gives an empty list.
            return Get<DataGridView>(form, grid).Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[1].Value)).ToList();
        }

        // 运行 action，期间出现的对话框：记下其文字并按下 button
        public static List<string> Answer(string button, Action action)
        {
            // A Windows Forms Timer ticks on the UI thread. It still fires while action is blocked
            // inside a modal dialog's message loop, and that is what lets it answer the dialog.
            // Every 200 ms each open modal form's string fields are joined into one entry, so a
            // dialog that stays open across ticks can be recorded twice.
            List<string> texts = new List<string>();
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    texts.Add(string.Join(" ", dialog.GetType().GetFields(Any).Where(f => f.FieldType == typeof(string))
                        .Select(f => f.GetValue(dialog))));
                    Button b = FindButton(dialog, button);
                    if (b != null) b.PerformClick();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        private static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                // The ampersand is stripped before comparing, so a mnemonic caption such as "&Yes"
                // matches "Yes". The search is depth-first through nested containers, and the
                // first match is returned.
                if (c is Button && c.Text.Replace("&", "") == text) return (Button)c;
                Button b = FindButton(c, text);
                if (b != null) return b;
            }
            return null;
        }
    }
}
