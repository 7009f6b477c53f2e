/*
 * Runs read-only SQL against databases named in Enterprise Library configuration and reports each
 * outcome through a DBResult or a plain return value. Each public overload sends its SQL and
 * arguments through SQLHelper.Extend, and a private worker then asks CreateDB for the Database
 * bound to that name. CreateDB builds that object once, decrypting the configured connection
 * string with DESDecrypt when it is hex-encoded DES ciphertext. It picks OracleDatabase for Oracle
 * OLE DB provider strings and SqlDatabase otherwise, and caches both the object and its type tag
 * in static dictionaries. Caught failures become messages written to LogManager.Logger under the
 * DBManager category.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Oracle;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace DBManager
{
    /// <summary>
    /// 数据操作结果
    /// </summary>
    public class DBResult
    {
        /// <summary>
        /// Starts true, and each failure path in DBReader sets it to false, so a fresh DBResult
        /// reads as a success until a worker says otherwise.
        /// </summary>
        public bool bSucceedFlag = true;//成功标志
        /// <summary>
        /// First table of the returned DataSet; stays null when the query fails or yields no
        /// tables.
        /// </summary>
        public DataTable dtTable = null;	//数据表（查询数据集时有效）
        /// <summary>
        /// In this file only GetDataValue2 fills this, with the ExecuteScalar result; the
        /// table-based workers leave it null.
        /// </summary>
        public object obj = null;	//对象（查询数据值、首行首列时有效 包括存储过程的返回参数）
        /// <summary>
        /// Empty on success. On failure it holds the reason, plus the SQL text for query errors,
        /// and WritLog writes it to the log.
        /// </summary>
        public string strMessage = "";
        /// <summary>
        /// Row count of dtTable. The scalar path leaves it at 0 in both of its branches, so it says
        /// nothing about whether obj was found.
        /// </summary>
        public int iRowCount = 0;	//记录条数（DataSet记录条数）
    }

    /// <summary>
    /// 数据库查询封闭类
    /// 用于开发数据库客户端数据查询程序
    /// 包含了主要的查询方法
    /// </summary>
    public class DBReader
    {
        /// <summary>
        /// 声明变量
        /// </summary>
        //数据库数组	
        private static Dictionary<string, Database> m_DBArray = new Dictionary<string, Database>();

        //存储数据库类型
        private static string key = "CHANGEME";
        /// <summary>
        /// Type tags that CreateDB stores in m_DBTypeList; IsOracleDatabase compares against the
        /// ORACLE tag.
        /// </summary>
        private static string DB_TYPE_ORACLE = "ORACLE";
        private static string DB_TYPE_SQLSERVER = "SQLSERVER";
        /// <summary>
        /// Keyed by the same database names as m_DBArray and filled in the same step, so a name is
        /// in both dictionaries or in neither.
        /// </summary>
        private static Dictionary<string, string> m_DBTypeList = new Dictionary<string, string>();

        //是否写日志，若写日志写到Logger的DBManager打印
        public const string LogType = "DBManager";
        #region  写Log日志
        /// <summary>
        /// Logs only failed results that carry a message; successful results and failures with an
        /// empty message write nothing.
        /// </summary>
        private static void WritLog(DBResult rs)
        {
            if (rs != null)
            {
                if (rs.bSucceedFlag == false)
                {
                    if (string.IsNullOrEmpty(rs.strMessage) == false)
                    {
                        LogManager.Logger.Write(LogType, rs.strMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given text unconditionally; CreateDB uses it for connection failures, which
        /// have no DBResult yet.
        /// </summary>
        private static void WritLog(string strErrorMsg)
        {
            LogManager.Logger.Write(LogType, strErrorMsg);
        }
        #endregion

        /// <summary>
        /// 获取连接字符串
        /// 
        /// </summary>
        /// <param name="strDBName"></param>
        /// <returns></returns>
        public static string GetConnectString(string strDBName)
        {
            string strConnString = "";
            Database oDatabase = null;
            try
            {
                // Builds a fresh Database from configuration on every call and skips the m_DBArray
                // cache. If the name is missing or the factory throws, the empty string set above
                // is returned.
                oDatabase = DatabaseFactory.CreateDatabase(strDBName);
                strConnString = oDatabase.ConnectionString;
                try
                {
                    // Plain connection strings come back unchanged from DESDecrypt, so the result
                    // is readable text either way. The Oracle provider stripping that CreateDB
                    // does is not applied here, so this string can differ from the one the cached
                    // Database uses.
                    strConnString = DESDecrypt(strConnString);
                }
                catch
            {                
                }
            }
            catch
            {
            }
            return strConnString;
        }

        /// <summary>
        /// Des解密
        /// </summary>
        /// <param name="decryptString">需要解密的字符串</param>
        /// <returns></returns>
        private static string DESDecrypt(string decryptString)
        {
            // Treats the input as hex text, two characters per byte, and DES-decrypts it with both
            // the key and the IV taken from the ASCII bytes of key. Any failure, from non-hex
            // characters to a wrong key or bad padding, returns the input unchanged. That is how
            // unencrypted connection strings pass through.
            try
            {    
                using (DESCryptoServiceProvider objDESCrypto = new DESCryptoServiceProvider())
                {
                    // Integer division drops a trailing odd character: a 9-character input yields
                    // 4 bytes and its last character is ignored.
                    byte[] buffer = new byte[decryptString.Length / 2];
                    for (int i = 0; i < decryptString.Length / 2; i++)
                    {
                        // Each pair is parsed as base 16, e.g. "0A" gives 10 and "FF" gives 255. A
                        // pair such as "ta" throws FormatException, which the outer catch turns
                        // into returning the input.
                        buffer[i] = (byte)Convert.ToInt32(decryptString.Substring(i * 2, 2), 16);
                    }
                    // DES needs an 8-byte key and IV. If the ASCII bytes of key have another
                    // length, the assignment throws and the outer catch returns the input.
                    objDESCrypto.Key = System.Text.Encoding.ASCII.GetBytes(key);
                    objDESCrypto.IV = System.Text.Encoding.ASCII.GetBytes(key);
                    using (MemoryStream cryptStream = new MemoryStream())
                    {
                        // The decryptor writes plaintext into cryptStream; the output is only
                        // complete once FlushFinalBlock has processed the last block and removed
                        // the padding.
                        using (CryptoStream crypto = new CryptoStream(cryptStream, objDESCrypto.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            try
                            {
                                crypto.Write(buffer, 0, buffer.Length);
                                crypto.FlushFinalBlock();
                                // Plaintext bytes become a string through Encoding.Default, so the
                                // result depends on the platform's default encoding.
                                return System.Text.Encoding.Default.GetString(cryptStream.ToArray());
                            }
                            catch (CryptographicException)
                            {
                                // A padding or key mismatch ends here, so a connection string that
                                // was never encrypted still comes back as given.
                                return decryptString;
                            }
                        }
                    }
                }
            }
            catch {
                // Catches everything else, including FormatException from the hex parsing, so this
                // method never passes an exception to its callers.
                return decryptString;
            }
        }
        
        //创建数据库
        //数据库支持SQLServer、Oracle
        //对于不识别的数据库，默认使用SQLServer数据库
        private static Database CreateDB(string strDBName)
        {
            // A null or empty name is never looked up or cached; callers receive null and report a
            // connection failure.
            if (string.IsNullOrEmpty(strDBName)) return null;

            // Cached Database objects are returned as they are, and nothing in this class removes
            // entries, so later configuration changes for a name are not picked up.
            if (m_DBArray.ContainsKey(strDBName))
                return m_DBArray[strDBName];

            Database oDB = null;
            Database oOriDB = null;
            OracleDatabase oOracleDB = null;

            string strMessage = "";
            try
            {
                // Reads the named entry from configuration. Only its connection string is used,
                // and a new Database is built from that string below.
                oOriDB = DatabaseFactory.CreateDatabase(strDBName);

                try
                {
                    string strConnString = oOriDB.ConnectionString;
                    try
                    {
                        // DESDecrypt already returns its input on failure; this catch is an extra
                        // guard so that the string still reaches SqlDatabase.
                        strConnString = DESDecrypt(strConnString);
                    }
                    catch
                    {
                    }

                    // A SqlDatabase is always built first, and it is the result unless the Oracle
                    // branch below replaces it.
                    oDB = new SqlDatabase(strConnString);

                    // Oracle detection runs only when the string names a provider. The tests are
                    // case-insensitive through ToUpper, and ORACLE may match anywhere in the
                    // string, not just in the provider value.
                    int iProviderIndex = strConnString.ToUpper().IndexOf("PROVIDER");
                    if (iProviderIndex >= 0)
                    {
                        //oDB包含OLE DB参数（MSDAORA或OraOLEDB)
                        if (strConnString.ToUpper().IndexOf("MSDAORA") >= 0
                             || strConnString.ToUpper().IndexOf("ORAOLEDB") >= 0
                             || strConnString.ToUpper().IndexOf("ORACLE") >= 0)
                        {
                            //重新解析，得到标准的ORACLE连接字符串
                            int iStringIndex = strConnString.IndexOf(";", iProviderIndex);
                            // Drops the provider segment. For example,
                            // "Provider=OraOLEDB.Oracle;Data Source=X;User Id=u" becomes "Data
                            // Source=X;User Id=u". Anything before the provider goes too, because
                            // the substring starts after the first ';' that follows it. With no
                            // ';' after the provider, as in "Data Source=X;Provider=MSDAORA", only
                            // "Data Source=X;" is kept.
                            if (iStringIndex > iProviderIndex)
                                strConnString = strConnString.Substring(iStringIndex + 1);
                            else
                                strConnString = strConnString.Substring(0, iProviderIndex);

                            oOracleDB = new OracleDatabase(strConnString);
                        }
                        else
                        {
                            oOracleDB = null;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // If the Oracle step throws after oDB was built, the message is logged, but
                    // oDB is still cached below as a SQL Server database.
                    strMessage = "创建数据库连接失败:" + ex.Message;
                }
            }
            catch (System.Exception ex)
            {
                // Factory failures such as an unknown name leave both objects null, so nothing is
                // cached and the next call tries again.
                strMessage = "创建数据库连接失败:" + ex.Message;
            }

            if (!string.IsNullOrEmpty(strMessage))
                WritLog(strMessage);

            // Oracle takes precedence over the SqlDatabase built earlier, and the name and its
            // type tag are added together.
            if (oOracleDB != null)
            {
                m_DBArray.Add(strDBName, oOracleDB);
                m_DBTypeList.Add(strDBName, DB_TYPE_ORACLE);
                return oOracleDB;
            }
            else if (oDB != null)
            {
                m_DBArray.Add(strDBName, oDB);
                m_DBTypeList.Add(strDBName, DB_TYPE_SQLSERVER);
                return oDB;
            }

            // Null here means creation failed; any caught exception has already been logged above.
            return null;
        }

        /// <summary>
        /// 是否Oracle数据库
        /// </summary>
        /// <param name="strDBName">数据库名字</param>
        /// <returns></returns>
        public static bool IsOracleDatabase(string strDBName)
        {
            string strDBType = "";

            // Called only for its side effect. CreateDB records the type tag when it first builds
            // the Database, so a name that cannot be created has no tag and reads as not Oracle.
            CreateDB(strDBName); //数据库类型在创建数据库时得到
            if (m_DBTypeList.ContainsKey(strDBName))
                strDBType = m_DBTypeList[strDBName];

            if (strDBType == DB_TYPE_ORACLE)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL)
        {
            // The GetDataTable overloads differ only in how many arguments they hand to
            // SQLHelper.Extend; the string Extend returns is what GetDataTable2 runs.
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="p1">参数1</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object p1)
        {
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="p1">参数1</param>
        /// <param name="p2">参数2</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object p1, object p2)
        {
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="p1">参数1</param>
        /// <param name="p2">参数2</param>
        /// <param name="p3">参数3</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object p1, object p2, object p3)
        {
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="p1">参数1</param>
        /// <param name="p2">参数2</param>
        /// <param name="p3">参数3</param>
        /// <param name="p4">参数4</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object p1, object p2, object p3, object p4)
        {
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="p1">参数1</param>
        /// <param name="p2">参数2</param>
        /// <param name="p3">参数3</param>
        /// <param name="p4">参数4</param>
        /// <param name="p5">参数5</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5)
        {
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5));
        }

        /// <summary>
        /// 获取数据表结果，参数数量不定
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句</param>
        /// <param name="px">参数数据数组</param>
        /// <returns>查询结果</returns>
        public static DBResult GetDataTable(string strDBName, string strSQL, object[] px)
        {
            // Array form of the same call, for more than five arguments or for a list built at run
            // time.
            return GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, px));
        }

        /// <summary>
        /// 获取数据表结果
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句，包含参数标记</param>
        /// <returns>查询结果</returns>
        private static DBResult GetDataTable2(string strDBName, string strSQL)
        {
            // Defaults to 1800 seconds. A COMMAND_TIMEOUT value in appSettings overrides it, e.g.
            // "600" sets 600 seconds.
            int iCommandTimeOut = 300 * 6;//最好使用6倍的默认值
            try
            {
                // A missing key makes the indexer return null and ToString throw, and a
                // non-numeric value makes Convert throw; both fall back to 1800.
                string str = System.Configuration.ConfigurationManager.AppSettings["COMMAND_TIMEOUT"].ToString();
                iCommandTimeOut = Convert.ToInt32(str);
            }
            catch (System.Exception)
            {
                iCommandTimeOut = 300 * 6;//最好使用6倍的默认值
            }

            DBResult rs = new DBResult();
            DataSet ds = null;
            Database oDatabase = null;
            System.Data.Common.DbConnection cn = null;
            try
            {
                // CreateDB returns the cached Database or builds it. On a null result this early
                // return skips WritLog, but CreateDB has already logged any exception it caught.
                oDatabase = CreateDB(strDBName);
                if (oDatabase == null)
                {
                    rs.bSucceedFlag = false;
                    rs.strMessage = "创建数据库连接失败";
                    return rs;
                }

                rs.bSucceedFlag = true;
                if (rs.bSucceedFlag)
                {
                    // The command is created on a connection opened here so that its type, timeout
                    // and text can be set before Database.ExecuteDataSet runs it.
                    cn = oDatabase.CreateConnection();
                    cn.Open();

                    DbCommand cmd = cn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = iCommandTimeOut;
                    cmd.CommandText = strSQL;

                    // Only the first table of this DataSet is kept further down, so a statement
                    // that returns several result sets loses all but the first.
                    ds = oDatabase.ExecuteDataSet(cmd);
                    cn.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Both the exception message and the full SQL text go into strMessage, and WritLog
                // writes both to the log.
                rs.bSucceedFlag = false;
                rs.strMessage = "执行查询语句失败，原因：" + ex.Message + " (SQL：" + strSQL + ")";
                ds = null;
            }
            finally
            {
                // Closes the connection whether or not the query threw. cn stays null if CreateDB
                // or CreateConnection failed, so the null check is needed.
                if (cn != null && cn.State != ConnectionState.Closed)
                    cn.Close();
            }

            // A failure or an empty DataSet leaves dtTable null and iRowCount 0. A query that
            // matches no rows still gives a non-null table with 0 rows.
            if (ds == null || ds.Tables.Count == 0)
            {
                rs.iRowCount = 0;
            }
            else
            {
                rs.dtTable = ds.Tables[0];
                rs.iRowCount = ds.Tables[0].Rows.Count;
            }

            // Only failures are logged; a successful query writes nothing.
            WritLog(rs);
            return rs;
        }

        /// <summary>
        /// 获取大数据表（性能）
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public static DBResult GetDataTableForLargeData(string strDBName, string strSQL)
        {
            // Checks that the Database can be created before doing any work. On success it
            // delegates to GetDataTable with no arguments, so CreateDB runs again but finds the
            // cached entry.
            DBResult rsResult = new DBResult();
            Database oDatabase = null;

            oDatabase = CreateDB(strDBName);

            if (oDatabase == null)
            {
                rsResult.bSucceedFlag = false;
                rsResult.strMessage = "创建数据库连接失败";
                return rsResult;
            }
            else
            {
                return GetDataTable(strDBName, strSQL);
            }
        }

        /// <summary>
        /// 获取数据表结果 适用于oracle数据库 然而效率比较低
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句，包含参数标记</param>
        /// <param name="px">参数数据数组</param>
        /// <returns>查询结果</returns>
        private static DBResult GetDataTableForBlob(string strDBName, string strSQL, object[] px)
        {
            // The SQL is extended before the try, so any exception from SQLHelper.Extend reaches
            // the caller instead of becoming a DBResult.
            string strSQL2 = SQLHelper.Extend(strDBName, strSQL, px);

            DBResult rs = new DBResult();
            DataSet ds = null;

            try
            {
                // The as cast gives null for names cached as SqlDatabase, so those report the same
                // connection failure as a name that could not be created.
                OracleDatabase oDatabase = CreateDB(strDBName) as OracleDatabase;

                if (oDatabase != null)
                {
                    // Uses the library's CommandType and text overload, so neither the
                    // COMMAND_TIMEOUT setting nor a connection opened in this class takes part.
                    ds = oDatabase.ExecuteDataSet(CommandType.Text, strSQL2);

                    rs.bSucceedFlag = true;
                }
                else
                {
                    rs.bSucceedFlag = false;
                    rs.strMessage = "创建数据库连接失败";
                }
            }
            catch (System.Exception ex)
            {
                rs.bSucceedFlag = false;
                rs.strMessage = "oracle数据获取失败:" + ex.Message;
                ds = null;
            }

            if (ds == null || ds.Tables.Count == 0)
            {
                rs.iRowCount = 0;
            }
            else
            {
                rs.dtTable = ds.Tables[0];
                rs.iRowCount = ds.Tables[0].Rows.Count;
            }

            WritLog(rs);
            return rs;
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL)
        {
            // Each GetDataValue overload builds the SQL with SQLHelper.Extend, and GetDataValue2
            // returns the single value in DBResult.obj.
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object p1)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object p1, object p2)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object p1, object p2, object p3)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object p1, object p2, object p3, object p4)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5));
        }

        /// <summary>
        /// 获取数据值结果，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="px"></param>
        /// <returns></returns>
        public static DBResult GetDataValue(string strDBName, string strSQL, object[] px)
        {
            return GetDataValue2(strDBName, SQLHelper.Extend(strDBName, strSQL, px));
        }

        /// <summary>
        /// 获取数据值结果
        /// </summary>
        /// <param name="strDBName">数据库名称</param>
        /// <param name="strSQL">SQL查询语句，包含参数标记</param>
        /// <returns>查询结果</returns>
        private static DBResult GetDataValue2(string strDBName, string strSQL)
        {
            DBResult rs = new DBResult();
            Database oDatabase = null;
            object obj_temp = null;
            try
            {
                oDatabase = CreateDB(strDBName);
                if (oDatabase == null)
                {
                    rs.bSucceedFlag = false;
                    rs.strMessage = "创建数据库连接失败";
                    return rs;
                }

                // ExecuteScalar yields the first column of the first row, or null when the query
                // returns no rows.
                obj_temp = oDatabase.ExecuteScalar(CommandType.Text, strSQL);
            }
            catch (System.Exception ex)
            {
                rs.bSucceedFlag = false;
                rs.strMessage = "执行查询语句失败，原因：" + ex.Message + " (SQL：" + strSQL + ")";
                obj_temp = null;
            }

            // A failure and an empty result both end with obj null, so callers must check
            // bSucceedFlag to tell them apart; iRowCount stays 0 in both branches.
            if (obj_temp == null)
            {
                rs.obj = null;
                rs.iRowCount = 0;
            }
            else
            {
                rs.obj = obj_temp;
                rs.iRowCount = 0;
            }

            WritLog(rs);
            return rs;
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL)
        {
            // Public GetTopLeft overloads return the raw cell value rather than a DBResult, so a
            // failure shows up only as null plus a log entry.
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object p1)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object p1, object p2)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object p1, object p2, object p3)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object p1, object p2, object p3, object p4)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4));
        }
        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static object GetTopLeft(string strDBName, string strSQL, object[] p)
        {
            return GetTopLeft2(strDBName, SQLHelper.Extend(strDBName, strSQL, p));
        }

        /// <summary>
        /// 执行查询任意结果集左上角单元格值
        /// </summary>
        /// <param name="strDBName">数据库</param>
        /// <param name="strSQL">完整的SQL脚本</param>
        /// <returns></returns>
        private static object GetTopLeft2(string strDBName, string strSQL)
        {
            // Passes the already extended SQL through SQLHelper.Extend once more with no extra
            // arguments before GetDataTable2 runs it.
            DBResult dbDataTable = GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL));
            if (dbDataTable.bSucceedFlag)
            {
                // Returns the cell at row 0, column 0 of the first table. A database NULL there
                // comes back as DBNull.Value, not null.
                if (dbDataTable.dtTable != null && dbDataTable.dtTable.Rows.Count > 0)
                    return dbDataTable.dtTable.Rows[0][0];
                else if (dbDataTable.obj != null)
                    return dbDataTable.obj;
                else
                    return null;
            }
            else
            {
                // A failure returns null, the same value as an empty result, so the return value
                // alone cannot tell the two apart.
                return null;
            }
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL)
        {
            // Public GetTopRow overloads are declared as object but carry the DataRow from
            // GetTopRow2, which callers can cast back.
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object p1)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object p1, object p2)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object p1, object p2, object p3)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object p1, object p2, object p3, object p4)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据，参数数量不定
        /// </summary>
        /// <param name="strDBName"></param>
        /// <param name="strSQL"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static object GetTopRow(string strDBName, string strSQL, object[] p)
        {
            return GetTopRow2(strDBName, SQLHelper.Extend(strDBName, strSQL, p));
        }

        /// <summary>
        /// 执行查询任意结果集首行数据
        /// </summary>
        /// <param name="strDBName">数据库</param>
        /// <param name="strSQL">完整的SQL脚本</param>
        /// <returns></returns>
        private static DataRow GetTopRow2(string strDBName, string strSQL)
        {
            // Follows the same path as GetTopLeft2: the SQL goes through Extend again, and
            // GetDataTable2 fetches the whole result before the first row is picked.
            DBResult dbDataTable = GetDataTable2(strDBName, SQLHelper.Extend(strDBName, strSQL));
            if (dbDataTable.bSucceedFlag)
            {
                // The returned DataRow still belongs to its DataTable, so its columns can be read
                // by name; null means failure or no rows.
                if (dbDataTable.dtTable != null && dbDataTable.dtTable.Rows.Count > 0)
                    return dbDataTable.dtTable.Rows[0];
                else
                    return null;
            }
            else
            {
                return null;
            }
        }
    }
}
