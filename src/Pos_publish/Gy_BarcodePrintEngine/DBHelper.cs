/*
 * Wraps one SQL Server connection whose settings are read from Config/SQLAPI.config under the
 * application's base directory when the object is built. CnOpen creates the connection on first
 * use and reopens it when closed. Every query and command method calls CnOpen, so callers never
 * open the connection themselves, but they must close or dispose it; CreateBillID_Prod is the one
 * method that does this on its own. BeginTran stores a transaction that RunProc and
 * CreateDataAdaper attach to each command they build, and Commit and RollBack end it and close the
 * connection. CreateBillCode builds bill numbers from a rule row in Gy_BillNumber and a counter in
 * Gy_MaxNum, inserting the counter at 1 when it is absent and incrementing it when asked. Static
 * helpers convert loosely typed values and append log lines to text files.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Data.OleDb;

/// <summary>
/// 数据访问辅助类
/// </summary>
namespace BarcodePrintEngine
{
    public class DBHelper
    {
        /// <summary>
        /// The one connection shared by every method of this instance; CnOpen creates it on first
        /// use, and only CnDispose sets it back to null, after which the next CnOpen builds a new
        /// one.
        /// </summary>
        private SqlConnection MainCn;
        /// <summary>
        /// Set by BeginTran and attached to every command built by RunProc and CreateDataAdaper;
        /// while it is null, those commands run without a transaction.
        /// </summary>
        private SqlTransaction MainTran;

        /// <summary>
        /// Filled from the config file by the constructor; CnOpen reads these only when it must
        /// build a new connection, so changing them affects a connection not yet created.
        /// </summary>
        public string sServer;
        public string sDataBase;
        public string sUser;
        public string sPassword;


        /// <summary>
        /// If CnOpen throws, no transaction is started and the exception reaches the caller.
        /// </summary>
        public void BeginTran()
        {
            if (!CnOpen())
                return;
            MainTran = MainCn.BeginTransaction();

        }

        /// <summary>
        /// Requires a prior BeginTran, since MainTran is used directly; the transaction is
        /// committed first and only then is its connection closed.
        /// </summary>
        public void Commit()
        {
            MainTran.Commit();
            CnClose();
        }

        /// <summary>
        /// Same order as Commit: the transaction is rolled back before the connection it belongs to
        /// is closed.
        /// </summary>
        public void RollBack()
        {
            MainTran.Rollback();
            CnClose();
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public DBHelper()
        {
            // Each key is read from Config/SQLAPI.config beside the executable; a missing key
            // yields an empty string, which CnOpen rejects for the server and database names.
            sServer = GetConfigKey(AppDomain.CurrentDomain.BaseDirectory + "./Config/SQLAPI.config", "sServer");
            sDataBase = GetConfigKey(AppDomain.CurrentDomain.BaseDirectory + "./Config/SQLAPI.config", "sDataBase");
            sUser = GetConfigKey(AppDomain.CurrentDomain.BaseDirectory + "./Config/SQLAPI.config", "sUser");
            sPassword = GetConfigKey(AppDomain.CurrentDomain.BaseDirectory + "./Config/SQLAPI.config", "sPassword");
        }


        /// <summary>
        /// 获取配置文件(.config)中节名(keyName参数)对应的值
        /// </summary>
        /// <param name="keyName">字段名称</param>
        /// <returns></returns>
        public static string GetConfigKey(string configPath, string key)
        {
            // Opens the given file as a standalone exe configuration rather than the application's
            // own config, then returns the appSettings value for the key, or an empty string when
            // the key is absent.
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] != null)
                return config.AppSettings.Settings[key].Value;
            else
                return string.Empty;
        }

        // 打开数据库连接
        private bool CnOpen()
        {
            // Settings are checked before any connection is built: an empty or placeholder server
            // or database name throws instead of returning false.
            if ((sServer == "") || (sServer == "没有找到！"))
            {
                throw new Exception("错误的服务器名!"+System.Environment.CurrentDirectory);
            }

            if ((sDataBase == "") || (sDataBase == "没有找到！"))
            {
                throw new Exception("错误的数据库名!");
            }

            if (MainCn == null)
            {
                // The connection string is assembled once from the four settings and reused
                // whenever the same connection object is reopened.
                MainCn = new SqlConnection("Data Source=" + sServer + ";DataBase=" + sDataBase + ";User ID=" + sUser + ";PWD=" + sPassword + ";max pool size=32767");
            }
            // Only a Closed connection is opened; any other state counts as usable and returns
            // true at once.
            if (MainCn.State == ConnectionState.Closed)
            {
                try
                {
                    MainCn.Open();
                    return true;
                }
                catch (Exception e)
                {
                    // The rethrown message appends the server and database names to the driver's
                    // message.
                    throw new Exception(e.Message + "," + sServer + "," + sDataBase);
                }
            }
            else
                return true;
        }


        // 关闭数据库连接
        public void CnClose()
        {

            // Close keeps the SqlConnection object, so CnOpen can reopen it with the same string;
            // CnDispose drops it instead.
            if (MainCn != null)
                MainCn.Close();
        }

        /// <summary>
        /// Disposes and forgets the connection, so the next CnOpen creates a fresh one from the
        /// current settings.
        /// </summary>
        public void CnDispose()
        {
            if (MainCn != null)
            {
                MainCn.Dispose();
                MainCn = null;
            }
        }

        /// <summary>
        /// 运行存储过程（无错误返回）
        /// </summary>
        /// <param name="procName"></param>
        public void RunProc(string procName)
        {
            if (!CnOpen())
            {
            }
            else
            {
                try
                {
                    // The text runs with the default Text command type, so callers pass full SQL
                    // statements, such as the INSERT and UPDATE text built by CreateBillCode; it
                    // joins MainTran when one is set.
                    SqlCommand myCmd = new SqlCommand(procName, MainCn);
                    // A 600-second timeout gives long-running statements that long before the
                    // driver gives up.
                    myCmd.CommandTimeout = 600;
                    myCmd.Transaction = MainTran;
                    myCmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// 运行存储过程（有错误返回）
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="sErr"></param>
        public void RunProc(string procName, ref string sErr)
        {
            // Works like the overload above, but the failure message is also written to sErr
            // before the exception is rethrown, so the caller gets both.
            if (!CnOpen())
            {
                sErr = "连接数据库失败！";
            }
            else
            {
                try
                {
                    SqlCommand myCmd = new SqlCommand(procName, MainCn);
                    myCmd.CommandTimeout = 600;
                    myCmd.Transaction = MainTran;
                    myCmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    sErr = e.Message;
                    throw e;
                }
            }
        }


        /// <summary>
        /// 运行存储过程（返回数据集）
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public DataSet RunProcReturn(string procName, SqlParameter[] prams, string tbName)
        {
            // Returns null only if CreateDataAdaper does; otherwise it fills a new DataSet under
            // the table name tbName. Fill leaves the already-open connection open afterwards.
            SqlDataAdapter dt = CreateDataAdaper(procName, prams);

            if (dt == null)
                return null;
            else
            {
                DataSet ds = new DataSet();
                try
                {
                    dt.Fill(ds, tbName);
                    return ds;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public DataSet RunProcReturn(string procName, string tbName)
        {
            // Runs the SQL text with no caller parameters; any failure from opening the connection
            // or from Fill reaches the caller.
            SqlDataAdapter dt = CreateDataAdaper(procName, null);
            DataSet ds = new DataSet();
            try
            {
                dt.Fill(ds, tbName);
                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Uses the same query path, but errors from Fill are reported through sErr with a null
        /// result instead of an exception. Errors from opening the connection still throw, because
        /// CreateDataAdaper is called outside the try.
        /// </summary>
        public DataSet RunProcReturn(string procName, string tbName, ref string sErr)
        {
            SqlDataAdapter dt = CreateDataAdaper(procName, null);
            DataSet ds = new DataSet();
            try
            {
                dt.Fill(ds, tbName);
                return ds;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                return null;
            }
        }


        /// <summary>
        /// Builds a text-command adapter on the shared connection, enlisted in MainTran when one is
        /// set. It carries the caller's parameters plus an integer return-value parameter named
        /// ReturnValue.
        /// </summary>
        private SqlDataAdapter CreateDataAdaper(string procName, SqlParameter[] prams)
        {
            if (CnOpen())
            {
                SqlDataAdapter dt = new SqlDataAdapter(procName, MainCn);
                dt.SelectCommand.CommandType = CommandType.Text;
                dt.SelectCommand.CommandTimeout = 600;
                dt.SelectCommand.Transaction = MainTran;
                // The caller's SqlParameter objects are added to this command's collection, so the
                // same objects cannot be attached to another command at the same time.
                if (prams != null)
                {
                    foreach (SqlParameter parameter in prams)
                        dt.SelectCommand.Parameters.Add(parameter);
                }
                dt.SelectCommand.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4,
                  ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));
                return dt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// object转换为Int64类型
        /// </summary>
        /// <param name="message">object类型字符串</param>
        /// <returns>是数字返回int64类型，其他为0</returns>
        public static Int64 isLong(object message)
        {

            try
            {
                // Text such as "12" gives 12, while text that does not convert, such as "abc", or
                // a number outside the Int64 range gives 0.
                return Convert.ToInt64(message);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// object转换为string
        /// </summary>
        /// <param name="message">object类型字符串</param>
        /// <returns>是数字返回string类型，去除两端空格，其他为 “”</returns>
        public static String isStrNull(object message)
        {
            try
            {
                // null gives an empty string; any other value goes through ToString and is
                // trimmed, so "  A1 " becomes "A1".
                if (message == null)
                {
                    return "";
                }
                else
                {
                    return message.ToString().Trim();
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// object转换为Int32类型
        /// </summary>
        /// <param name="message">object类型字符串</param>
        /// <returns>是数字返回Int32类型，其他为0</returns>
        public static Int32 isInt(object message)
        {
            try
            {
                // Converts through Int16, so only values from -32768 to 32767 succeed; for
                // example, "40000" overflows and returns 0.
                return Convert.ToInt16(message);
            }
            catch
            {
                return 0;
            }


        }

        /// <summary>
		/// 生产领料独立生成流水号
		/// </summary>
		/// <param name="BillCode">单据编号</param>
		/// <param name="sReturn">是否成功</param>
		/// <returns>HBillNo 返回最大流水号</returns>
        public  Int64 CreateBillID_Prod(string BillCode, ref string sReturn)
        {
            try
            {
                // Runs h_p_Xt_GetMaxBillID with the bill code, turning a null code into an empty
                // string, and reads HBillNo from the first row.
                DataSet ds = RunProcReturn(@"exec h_p_Xt_GetMaxBillID @BillCode", new SqlParameter[] { new SqlParameter("@BillCode", BillCode ?? "") }, "h_p_Xt_GetMaxBillID");


                Int64 iReturn;
                // Result codes: -1 when no rows came back, -2 when anything threw, otherwise the
                // HBillNo value, or 0 if that value does not convert.
                if ((ds == null) || (ds.Tables[0].Rows.Count == 0))
                {
                    iReturn = -1;
                }
                else
                {
                    iReturn = isLong(ds.Tables[0].Rows[0]["HBillNo"]);
                }
                // Closes and disposes the shared connection, so the next call on this instance
                // builds a new one.
                CnClose();
                CnDispose();
                ds = null;
                return iReturn;
            }
            catch
            {
                return -2;
            }
        }

        /// <summary>
        /// Serialises writes from all callers of CustomWriteLog in this class; LogService uses its
        /// own separate lock.
        /// </summary>
        private static readonly Object lockObj = new Object();

        /// <summary>
        /// 系统日志
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public  static void CustomWriteLog(object obj, string FileName, string filePath = "Vlog", bool isAppend = true)
        {
            // All I/O and serialisation errors are swallowed, so logging never throws to the
            // caller.
            try
            {
                lock (lockObj)
                {
                    // By default the path is Vlog\<FileName>.txt under the application base
                    // directory; for example, FileName "print" gives <base>Vlog\print.txt.
                    filePath = filePath + "\\" + FileName + ".txt";
                    filePath = AppDomain.CurrentDomain.BaseDirectory + filePath;
                    if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    }
                    var isExists = File.Exists(filePath);
                    // Creating and closing an empty file first means isExists can tell a brand-new
                    // file from one that already holds entries.
                    if (!isExists)
                        File.Create(filePath).Close();


                    using (StreamWriter sw = new StreamWriter(filePath, isAppend))
                    {
                        // A blank line separates this entry from earlier ones only when appending
                        // to a file that already existed; an overwritten or new file starts
                        // without it.
                        if (isExists && isAppend)
                        {
                            sw.WriteLine();
                        }
                        // Strings are written as they are, any other object is serialised to JSON,
                        // and each line is prefixed with the current local time.
                        object strLog = obj is string ? obj : JsonConvert.SerializeObject(obj);
                        sw.WriteLine(string.Format("{0} {1}", DateTime.Now, strLog));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 单据编码讲解提取 提取规则
        /// </summary>
        /// <param name="BillCode">单据编号（采购入库没有2013）</param>
        /// <param name="sReturn">是否成功 返回空表示失败</param>
        /// <param name="Add">是否生成新编号新编号的oHBillNo 返回空表示失败</param>
        /// <returns></returns>
       public string CreateBillCode(string BillCode, ref string sReturn, bool Add)
        {
            long BillCodeMode;
            string Profix;
            long Glida;
            int CodeLen;
            string sProfix = "";
            char sZero = '0';
            // Date parts come from today's date on each call and are unpadded (month 7 is "7");
            // each Glida branch formats them itself.
            string sYear = DateTime.Today.Year.ToString();
            string sMonth = DateTime.Today.Month.ToString();
            string sToday = DateTime.Today.Day.ToString();
            DataSet temptable = new DataSet();
            // Single quotes in the bill code are doubled because the code is placed inside quoted
            // SQL text below.
            BillCode = BillCode.Replace("'", "''");
            // The numbering rule comes from the first Gy_BillNumber row for the code; with no row,
            // the method returns an empty string without touching Gy_MaxNum.
            temptable = this.RunProcReturn("Select * from Gy_BillNumber where BillCode='" + BillCode.Trim() + "'", "Gy_BillNumber");
            if (temptable.Tables[0].Rows.Count != 0)
            {
                // BillCodeMode selects the scheme, Glida selects how the date enters the number
                // and which counter row is used, and CodeLen is the width of the zero-padded
                // sequence.
                BillCodeMode = isLong(temptable.Tables[0].Rows[0]["BillCodeMode"].ToString());
                Profix = isStrNull(temptable.Tables[0].Rows[0]["Profix"].ToString());
                Glida = isLong(temptable.Tables[0].Rows[0]["Glida"].ToString());
                CodeLen = isInt(temptable.Tables[0].Rows[0]["CodeLen"].ToString());
            }
            else
            {
                return "";//单据编号为空
            }

            string sZeroFull;

            switch (BillCodeMode)
            {
                case 0:
                    // Glida 0 keeps one counter per bill code, 1 a counter per year and month, and
                    // 2 a counter per year, month and day.
                    switch (Glida)
                    {
                        case 0:
                            temptable = this.RunProcReturn("Select * from Gy_MaxNum where BillCode='" + BillCode.Trim() + "'", "Gy_MaxNum");
                            if (temptable.Tables[0].Rows.Count != 0)
                            {
                                // Pads the stored number on the left to CodeLen digits: with
                                // Profix "PO", CodeLen 5 and NowNumBer 37, the result is PO00037.
                                // A number longer than CodeLen makes the count negative, and the
                                // string constructor throws.
                                sZeroFull = new string(sZero, CodeLen - temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Length);
                                sProfix = Profix.Trim() + sZeroFull + temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Trim();
                            }
                            else
                            {
                                // With no counter row yet, one is inserted at 1 and the first
                                // number, for example PO00001, is returned.
                                sZeroFull = new string(sZero, CodeLen - 1);
                                this.RunProc("insert into Gy_MaxNum(BillCode,NowNumber) values('" + BillCode.Trim() + "',1)");
                                sProfix = Profix.Trim() + sZeroFull + "1";
                            }
                            // The number returned is the value before the increment, so Add true
                            // reserves it and the next call sees the next value, while Add false
                            // only previews it.
                            if (Add)
                            {
                                this.RunProc("update Gy_Maxnum set NowNumBer=NowNumBer+1 where BillCode='" + BillCode.Trim() + "'");
                            }
                            return sProfix;
                        case 1:
                            // The year keeps its last two digits, the month is left-padded to two
                            // (7 becomes 07), and the day is blanked, so the counter row is keyed
                            // per month.
                            sYear = sYear.Substring(2, 2);
                            sMonth = "0" + sMonth;
                            sMonth = sMonth.Substring(sMonth.Length - 2, 2);
                            sToday = "";
                            temptable = this.RunProcReturn("Select * from Gy_MaxNum where BillCode='" + BillCode.Trim() +
                                                           "' and KjYear='" + sYear + "' and Period='" + sMonth +
                                                           "' and whcode='" + sToday + "'", "Gy_MaxNum");
                            if (temptable.Tables[0].Rows.Count != 0)
                            {
                                sZeroFull = new string(sZero, CodeLen - temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Length);
                                // Layout: prefix, two-digit year, two-digit month, then the padded
                                // sequence, for example PO, the year digits, 07, then 00005.
                                sProfix = Profix.Trim() + sYear + sMonth + sToday +
                                          sZeroFull +
                                          temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Trim();
                            }
                            else
                            {
                                sZeroFull = new string(sZero, CodeLen - 1);
                                this.RunProc("insert into Gy_Maxnum(BillCode,Kjyear,Period,whcode,NowNumber)  values('" +
                                             BillCode.Trim() + "','" + sYear + "','" + sMonth + "','" + sToday + "',1)");
                                sProfix = Profix.Trim() + sYear + sMonth + sToday + sZeroFull + "1";
                            }
                            if (Add)
                            {
                                this.RunProc("update Gy_Maxnum set NowNumBer=NowNumBer+1 where BillCode='" + BillCode.Trim() +
                                             "' and KjYear='" + sYear + "' and Period='" + sMonth + "' and whcode='" + sToday + "'");
                            }
                            return sProfix;
                        case 2:
                            // Mode 2 keys the counter row by the four-digit year and the unpadded
                            // month and day, while the returned number pads month and day to two
                            // digits each.
                            temptable = this.RunProcReturn("Select * from Gy_MaxNum where BillCode='" + BillCode.Trim() +
                                                           "' and KjYear='" + sYear + "' and Period='" + sMonth +
                                                           "' and whcode='" + sToday + "'", "Gy_MaxNum");
                            if (temptable.Tables[0].Rows.Count != 0)
                            {
                                sZeroFull = new string(sZero, CodeLen - temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Length);
                                sProfix = Profix.Trim() + sYear + ("0" + sMonth).Substring(("0" + sMonth).Length - 2, 2) + ("0" + sToday).Substring(("0" + sToday).Length - 2, 2) + sZeroFull +
                                          temptable.Tables[0].Rows[0]["NowNumBer"].ToString().Trim();
                            }
                            else
                            {
                                sZeroFull = new string(sZero, CodeLen - 1);
                                this.RunProc("insert into Gy_Maxnum(BillCode,Kjyear,Period,whcode,NowNumber)  values('" +
                                             BillCode.Trim() + "','" + sYear + "','" + sMonth + "','" + sToday + "',1)");
                                sProfix = Profix.Trim() + sYear + ("0" + sMonth).Substring(("0" + sMonth).Length - 2, 2) +
                                          ("0" + sToday).Substring(("0" + sToday).Length - 2, 2) + sZeroFull + "1";
                            }
                            if (Add)
                            {
                                this.RunProc("update Gy_Maxnum set NowNumBer=NowNumBer+1 where BillCode='" + BillCode.Trim() +
                                             "' and KjYear='" + sYear + "' and Period='" + sMonth + "' and whcode='" + sToday + "'");
                            }
                            return sProfix;
                    }
                    // Reached only for a Glida value other than 0, 1 or 2, returning the
                    // still-empty sProfix.
                    return sProfix;
            }
            // Reached for any BillCodeMode other than 0, again returning an empty string.
            return sProfix;

        }
    }
}
