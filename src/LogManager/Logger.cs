/*
 * Appends timestamped lines to a per-type log file in the application's base directory. All
 * writers are serialised through one static lock, and any write error is swallowed.
 */
using System;
using System.IO;

namespace LogManager
{
    /// <summary>
    /// 日志：按日志类型写到程序目录下的 日志类型.log
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// The lock is shared by every log type, so writes to different files also wait on each
        /// other.
        /// </summary>
        private static object m_Lock = new object();

        /// <summary>
        /// 写一行带时间的日志
        /// </summary>
        /// <param name="strLogType">日志类型（即日志文件名）</param>
        /// <param name="strMessage">日志内容</param>
        public static void Write(string strLogType, string strMessage)
        {
            string strFile = Path.Combine(AppContext.BaseDirectory, strLogType + ".log");
            try
            {
                lock (m_Lock)
                {
                    File.AppendAllText(strFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strMessage + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
