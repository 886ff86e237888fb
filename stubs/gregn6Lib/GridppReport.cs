// 替身（stand-in）：Grid++Report 6 报表引擎（gregn6.dll，Windows COM 组件）在此无法获得。
// 本文件只提供程序调用到的成员：IGRObject 与 GridppReport。
// 模板为纯文本，每行一个字段名（可写成“字段名=数据库字段名”）；
// Print 先触发 FetchRecord，再把每条已 Post 的记录打印为一页（每个字段一行“名称：值”），
// 经 System.Drawing.Printing.PrintDocument 送到 Printer.PrinterName。Register 从不授予许可。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace gregn6Lib
{
    public interface IGRObject
    {
    }

    public class GridppReport : IGridppReport
    {
        public event _IGridppReportEvents_FetchRecordEventHandler FetchRecord;
        public event _IGridppReportEvents_BeforePostRecordEventHandler BeforePostRecord;

        private readonly DetailRecordset _recordset;
        private readonly ReportPrinter _printer = new ReportPrinter();

        public GridppReport()
        {
            _recordset = new DetailRecordset(this);
        }

        public IGRDetailGrid DetailGrid { get { return _recordset; } }

        public IGRPrinter Printer { get { return _printer; } }

        public bool LoadFromFile(string FileName)
        {
            if (!File.Exists(FileName))
                return false;
            _recordset.FieldList.Clear();
            foreach (string line in File.ReadAllLines(FileName))
            {
                if (line.Trim() == "") continue;
                string[] parts = line.Split('=');
                _recordset.FieldList.Add(new Field(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : ""));
            }
            return true;
        }

        /// <summary>
        /// Register always returns false in this stub and ignores SerialNo, so no serial number is
        /// ever accepted, whereas Grid++Report accepts a valid registration.
        /// </summary>
        public bool Register(string SerialNo)
        {
            return false;
        }

        /// <summary>
        /// ShowPrintDialog is ignored in this stub: no dialog is shown and the job goes straight to
        /// Printer.PrinterName. Grid++Report shows a print dialog when ShowPrintDialog is true and
        /// lays pages out by the template.
        /// </summary>
        public void Print(bool ShowPrintDialog)
        {
            _recordset.Records.Clear();
            FetchRecord?.Invoke();
            if (_recordset.Records.Count == 0)
                return;

            int page = 0;
            using (PrintDocument doc = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                doc.PrinterSettings.PrinterName = _printer.PrinterName;
                doc.PrintPage += (s, e) =>
                {
                    float y = e.MarginBounds.Top;
                    foreach (KeyValuePair<string, object> item in _recordset.Records[page])
                    {
                        e.Graphics.DrawString(item.Key + "：" + item.Value, font, Brushes.Black, e.MarginBounds.Left, y);
                        y += font.GetHeight(e.Graphics) + 2;
                    }
                    page++;
                    e.HasMorePages = page < _recordset.Records.Count;
                };
                doc.Print();
            }
        }

        internal void RaiseBeforePostRecord()
        {
            BeforePostRecord?.Invoke();
        }

        private class ReportPrinter : IGRPrinter
        {
            public string PrinterName { get; set; }
        }

        private class Field : IGRField
        {
            public Field(string name, string dbField)
            {
                Name = name;
                RunningDBField = dbField;
            }
            public string Name { get; set; }
            public object Value { get; set; }
            public string RunningDBField { get; private set; }
        }

        private class Fields : IGRFields
        {
            private readonly List<Field> _list;
            public Fields(List<Field> list) { _list = list; }
            public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
            public int Count { get { return _list.Count; } }
        }

        private class DetailRecordset : IGRDetailGrid, IGRRecordset
        {
            private readonly GridppReport _report;
            public readonly List<Field> FieldList = new List<Field>();
            public readonly List<List<KeyValuePair<string, object>>> Records = new List<List<KeyValuePair<string, object>>>();

            public DetailRecordset(GridppReport report) { _report = report; }

            public IGRRecordset Recordset { get { return this; } }

            public IGRFields Fields { get { return new Fields(FieldList); } }

            public void Append()
            {
                foreach (Field field in FieldList)
                    field.Value = null;
            }

            public void Post()
            {
                _report.RaiseBeforePostRecord();
                Records.Add(FieldList.Select(f => new KeyValuePair<string, object>(f.Name, f.Value)).ToList());
            }
        }
    }
}
