/*
 * Static converters that turn loose object values into string, Int32 or Double. The string and
 * integer forms pass straight to DBHelper, while the double form converts here.
 */
using System;
using BarcodePrintEngine;

namespace Pub_Class
{
    /// <summary>
    /// 公共转换函数（与 DBHelper 的同名转换一致）
    /// </summary>
    public class ClsPub
    {
        /// <summary>
        /// object转换为string，去除两端空格，其他为 “”
        /// </summary>
        public static String isStrNull(object message)
        {
            return DBHelper.isStrNull(message);
        }

        /// <summary>
        /// object转换为Int32类型，其他为0
        /// </summary>
        public static Int32 isInt(object message)
        {
            return DBHelper.isInt(message);
        }

        /// <summary>
        /// object转换为Double类型
        /// </summary>
        /// <param name="message">object类型字符串</param>
        /// <returns>是数字返回Double类型，其他为0</returns>
        public static Double isDoule(object message)
        {
            try
            {
                return Convert.ToDouble(message);
            }
            catch
            {
                return 0;
            }
        }
    }
}
