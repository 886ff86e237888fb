/*
 * Writes log entries to text files under the application base directory, serialising non-string
 * objects to JSON and stamping each line with the local time. Write puts entries into a per-day
 * file named webapi plus the date as yyyyMMdd, and CustomWriteLog writes to a file named by the
 * caller. Both share one lock, so their writes in this class do not interleave. The WriteAsync
 * overloads hand Write to the thread pool and return at once, so the order in which queued entries
 * land is not fixed, and any errors are dropped silently by Write.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace BarcodePrintEngine
{
    /// <summary>
    /// 系统日志
    /// </summary>
    public class LogService
    {
        /// <summary>
        /// 系统日志【异步】
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void WriteAsync(Object obj, string filePath = "Vlog", bool isAppend = true)
        {
            // The task is neither awaited nor returned, so the caller cannot tell when or whether
            // the entry was written.
            Task.Run(() =>
            {
                Write(obj, filePath, isAppend);
            });
        }

        /// <summary>
        /// 系统日志【异步】
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void WriteAsync<T>(Object obj, string filePath = "Vlog", bool isAppend = true)
        {
            Task.Run(() =>
            {
                // The generic type's short name becomes a subfolder; for example, T = Order writes
                // to Vlog\Order\webapiyyyyMMdd.txt.
                Write(obj, filePath + "\\" + typeof(T).Name, isAppend);
            });
        }

        /// <summary>
        /// Shared by Write and CustomWriteLog, including writes started by WriteAsync on pool
        /// threads.
        /// </summary>
        private static readonly Object lockObj = new Object();
        /// <summary>
        /// 系统日志
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void Write(object obj, string filePath = "Vlog", bool isAppend = true)
        {
            try
            {
                lock (lockObj)
                {
                    // A new file starts each calendar day, since the file name embeds the current
                    // date as yyyyMMdd.
                    filePath = filePath + "\\webapi" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
                    filePath = AppDomain.CurrentDomain.BaseDirectory + filePath;
                    if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    }
                    var isExists = File.Exists(filePath);
                    if (!isExists)
                        File.Create(filePath).Close();


                    using (StreamWriter sw = new StreamWriter(filePath, isAppend))
                    {
                        if (isExists && isAppend)
                        {
                            sw.WriteLine();
                        }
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
        /// 系统日志
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void CustomWriteLog(object obj, string FileName, string filePath = "Vlog", bool isAppend = true)
        {
            try
            {
                lock (lockObj)
                {
                    // Unlike Write, the caller fixes the file name, so the same file keeps growing
                    // across days.
                    filePath = filePath + "\\" + FileName + ".txt";
                    filePath = AppDomain.CurrentDomain.BaseDirectory + filePath;
                    if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    }
                    var isExists = File.Exists(filePath);
                    if (!isExists)
                        File.Create(filePath).Close();


                    using (StreamWriter sw = new StreamWriter(filePath, isAppend))
                    {
                        if (isExists && isAppend)
                        {
                            sw.WriteLine();
                        }
                        object strLog = obj is string ? obj : JsonConvert.SerializeObject(obj);
                        sw.WriteLine(string.Format("{0} {1}", DateTime.Now, strLog));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
