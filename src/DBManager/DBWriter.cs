/*
 * Static data-access helpers that run SQL text, binary-parameter statements, stored procedures,
 * table fills and multi-statement transactions against databases named in Enterprise Library
 * configuration. Each outcome comes back as a DBResult holding a success flag, a message and an
 * optional first table. Apart from GetConnectString, each entry point goes through CreateDB, which
 * decrypts the configured connection string when it is DES hex text, picks SQL Server or Oracle
 * from its provider clause, and caches the Database object and its type under the configuration
 * name. IsOracleDatabase reads that type cache, and several paths branch on it: Oracle SQL text is
 * wrapped in a PL/SQL block, Oracle blobs and transactions use System.Data.OracleClient, and other
 * transactions use OLE DB. Most methods catch exceptions into the result instead of throwing, and
 * many failed results are written to the log under LogType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DBManager
{
	/// <summary>
	/// Keeps no instance state; the two static dictionaries form a per-name cache that CreateDB
	/// fills once for each name it succeeds on and never clears.
	/// </summary>
	public class DBWriter
	{
		/// <summary>
		/// Created Database objects keyed by configuration name; a name is added only after
		/// CreateDB builds a database for it, so names that failed are retried on every later call.
		/// </summary>
		private static Dictionary<string, Database> m_DBArray = new Dictionary<string,Database>();

		/// <summary>
		/// Category passed to LogManager.Logger.Write for every log entry from this class.
		/// </summary>
		public const string LogType = "DBManager";

		/// <summary>
		/// Logs only failed results that carry a message, so successful calls and failures with an
		/// empty message add nothing to the log.
		/// </summary>
		private static void WritLog(DBResult rs)
		{
			if (rs != null && rs.bSucceedFlag == false && !string.IsNullOrEmpty(rs.strMessage))
			{
				LogManager.Logger.Write(LogType, rs.strMessage);
			}

		}

		/// <summary>
		/// Writes the message unconditionally; used where the caller already knows an exception
		/// occurred.
		/// </summary>
		private static void WritLog(string strErrorMsg)
		{
			LogManager.Logger.Write(LogType, strErrorMsg);

		}

		/// <summary>
		/// Source of both the DES key and IV in DESDecrypt; its ASCII bytes must be exactly 8 long,
		/// and a different value stops previously encrypted connection strings from decrypting to
		/// their plain text.
		/// </summary>
		private static string key = "CHANGEME";

		/// <summary>
		/// 返回数据库连接
		/// </summary>
		/// <param name="strDBName"></param>
		/// <returns></returns>
		public static string GetConnectString(string strDBName)
		{
			// Stays empty when the factory cannot build the named database, so callers get an
			// empty string rather than an exception.
			string strReturn="";
			Database theDB = null;
			try
			{
				// Reads configuration directly rather than through CreateDB, so nothing is cached
				// and the string comes back as configured, still including the provider clause
				// that CreateDB strips for Oracle.
				theDB = DatabaseFactory.CreateDatabase(strDBName);
				strReturn = theDB.ConnectionString;
				
				try
				{
					// DESDecrypt already returns its input on failure, so plain connection strings
					// come back unchanged.
					strReturn = DESDecrypt(strReturn);
				}
				catch
				{
				
				}
			}
			catch
			{
			
			}
			return strReturn;

		}

		/// <summary>
		/// Treats the input as hex text, two characters per byte, and DES-decrypts it with the
		/// class key as both key and IV; any failure along the way returns the input unchanged,
		/// which lets plain connection strings pass through every caller.
		/// </summary>
		private static string DESDecrypt(string decryptString)
		{
            try
            {
                using (var des = new System.Security.Cryptography.DESCryptoServiceProvider())
                {
                    #region 把字符串放进byte数组
                    // An odd trailing character is ignored: a 7-character input gives 3 bytes
                    // taken from characters 0 to 5.
                    var len = decryptString.Length / 2;
                    var inputByteArray = new byte[len];
                    for (var x = 0; x < len; x++)
                    {
                        // A pair that is not hex throws here, and the outer catch returns the
                        // input as is; for "Data Source=..." the pair "Da" parses, then "ta"
                        // throws.
                        inputByteArray[x] = (byte)System.Convert.ToInt32(decryptString.Substring(x * 2, 2), 16);
                    }
                    #endregion
                    //建立加密对象的密钥和偏移量
                    //原文使用ASCIIEncoding.ASCII方法的GetBytes方法
                    //使得输入密码必须输入英文文本
                    des.Key = System.Text.Encoding.ASCII.GetBytes(key);//1.key必须为8个字符

                    des.IV = System.Text.Encoding.ASCII.GetBytes(key);//2. 必须为8个字符

                    #region 解密为明文,并输出
                    using (var ms = new System.IO.MemoryStream())
                    {
                        // Writing through a decrypting CryptoStream leaves the plain bytes in ms
                        // once FlushFinalBlock has processed the last block and removed the
                        // padding.
                        using (var cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            try
                            {
                                cs.Write(inputByteArray, 0, inputByteArray.Length);
                                cs.FlushFinalBlock();
                                // Decodes with the system default code page, so non-ASCII
                                // characters come back correctly only if they were encoded with
                                // that same code page before encryption.
                                return System.Text.Encoding.Default.GetString(ms.ToArray());
                            }
                            catch (System.Security.Cryptography.CryptographicException)
                            {
                                //密钥错误
                                return decryptString;
                            }
                        }
                    }
                    #endregion
                }
            }
            catch
            {
                // Catches a bad key size, non-hex input and any other failure outside the stream,
                // again returning the input unchanged.
                return decryptString;
            }
        }


		/// <summary>
		/// 创建数据库连接
		/// </summary>
		/// <returns></returns>
		private static Database CreateDB(string strDBName)
		{
			// An empty name yields null, which every caller turns into a connection-failure
			// result.
			if (string.IsNullOrEmpty(strDBName)) return null;

			// A cached name returns the same Database object every time; only the first successful
			// call per name reads configuration and decides the type.
			if (m_DBArray.ContainsKey(strDBName)) return m_DBArray[strDBName];

			Database theReturn = null;
			Database theOriDB = null;
			Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase theOracleDB = null;

			string strMsg = "";

			try
			{
				// The factory's Database is used only to read the configured connection string;
				// the object actually returned is a new SqlDatabase or OracleDatabase built from
				// the decrypted text.
				theOriDB = DatabaseFactory.CreateDatabase(strDBName);
				try
				{
					string strConnectionString = theOriDB.ConnectionString;

				
					try
					{
						strConnectionString = DESDecrypt(strConnectionString);
					}
					catch
					{

					}



					// Default choice: any string without an Oracle provider clause is treated as
					// SQL Server, including strings naming some other OLE DB provider.
					theReturn = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(strConnectionString);

					// Detection is case-insensitive: it looks for the word PROVIDER anywhere, then
					// for MSDAORA, ORAOLEDB or ORACLE anywhere in the string.
					int provPos = strConnectionString.ToUpper().IndexOf("PROVIDER");
					if (provPos >= 0)
					{
						if (strConnectionString.ToUpper().IndexOf("MSDAORA") >= 0 || strConnectionString.ToUpper().IndexOf("ORAOLEDB") >= 0 || strConnectionString.ToUpper().IndexOf("ORACLE") >= 0)
						{
							// Drops the provider clause so the Oracle client gets no provider
							// keyword. For "Provider=OraOLEDB.Oracle;Data Source=X;User Id=u",
							// provPos is 0, everything through the first semicolon after it is
							// cut, and "Data Source=X;User Id=u" remains. When no semicolon
							// follows, everything from provPos on is dropped instead.
							int semiPos = strConnectionString.IndexOf(";", provPos);
							if (semiPos > provPos) strConnectionString = strConnectionString.Substring(semiPos + 1);
							else strConnectionString = strConnectionString.Substring(0, provPos);
							theOracleDB = new Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase(strConnectionString);
						}
						else
						{
							theOracleDB = null;
						}
					}
				}
				catch (Exception e)
				{
					strMsg = "创建数据库连接失败:" + e.Message;
				}
			}
			catch (Exception e)
			{
				strMsg = "创建数据库连接失败:" + e.Message;
			}

			// A failure is logged here, but whichever database was built before the failure, if
			// any, is still cached and returned below.
			if (!string.IsNullOrEmpty(strMsg)) WritLog(strMsg);


			// Oracle takes priority over the SqlDatabase built earlier; the type recorded
			// alongside it is what IsOracleDatabase reports later.
			if (theOracleDB != null)
			{
				// Dictionary.Add throws on a duplicate key; the ContainsKey check at the top keeps
				// a repeat call for the same name from reaching this line.
				m_DBArray.Add(strDBName, theOracleDB);

				m_DBTypeList.Add(strDBName, DB_TYPE_ORACLE);
			
				return theOracleDB;
			}
			else if (theReturn != null)
			{
				m_DBArray.Add(strDBName, theReturn);

				m_DBTypeList.Add(strDBName, DB_TYPE_SQLSERVER);

				return theReturn;
			}
			else
			{
				// Nothing is cached on failure, so the next call reads the configuration again.
				return null;
			}
		}


		/// <summary>
		/// Runs parallel to m_DBArray: maps each cached configuration name to DB_TYPE_ORACLE or
		/// DB_TYPE_SQLSERVER.
		/// </summary>
		private static Dictionary<string, string> m_DBTypeList = new Dictionary<string, string>();


		/// <summary>
		/// Values stored in m_DBTypeList; IsOracleDatabase compares against DB_TYPE_ORACLE.
		/// </summary>
		private static string DB_TYPE_ORACLE = "ORACLE";
		private static string DB_TYPE_SQLSERVER = "SQLSERVER";

		/// <summary>
		/// 返回当前是否连上Oracle数据库
		/// </summary>
		/// <returns></returns>
		public static bool IsOracleDatabase(string strDBName)
		{
			string strType = "";

			CreateDB(strDBName); //数据库类型在创建数据库连接时得到
			// A name whose database could not be created has no entry, so the method reports false
			// rather than failing.
			if (m_DBTypeList.ContainsKey(strDBName)) strType = m_DBTypeList[strDBName];

			if (strType == DB_TYPE_ORACLE) return true;
			else return false;
		}



		/// <summary>
		/// 执行sql语句
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static DBResult ExecuteSQL(string strDBName, string strSQL)
		{
			// Every ExecuteSQL overload expands the text and its arguments through
			// SQLHelper.Extend before the shared ExecuteSQL2 runs it.
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object p1)
		{
			// An ArrayList argument is routed to the ArrayList overload of SQLHelper.Extend
			// instead of being passed as a single value.
			if (p1 is System.Collections.ArrayList) return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1 as System.Collections.ArrayList));
			else return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object p1, object p2)
		{
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object p1, object p2, object p3)
		{
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object p1, object p2, object p3, object p4)
		{
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5)
		{
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5));
		}

		public static DBResult ExecuteSQL(string strDBName, string strSQL, object[] px)
		{
			return ExecuteSQL2(strDBName, SQLHelper.Extend(strDBName, strSQL, px));
		}

		/// <summary>
		/// 可设置执行时间的执行sql函数
		/// </summary>
		/// <param name="strSQL"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public static DBResult ExecuteLongSQL(string strDBName, string strSQL, int timeout)
		{
			// Unlike ExecuteSQL, the text runs exactly as given: no SQLHelper.Extend, no Oracle
			// begin/end wrapping, and the caller's timeout in seconds in place of the configured
			// one.
			DBResult theResult = new DBResult();
			Database theDB = null;

			try
			{
				theDB = CreateDB(strDBName);
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				DbConnection theConn = theDB.CreateConnection(); //先创建连接

				theConn.Open();
				try
				{
					DbCommand theCmd = theConn.CreateCommand();
					theCmd.CommandTimeout = timeout;
					theCmd.CommandType = CommandType.Text;
					theCmd.CommandText = strSQL;
					theCmd.ExecuteNonQuery();
					theResult.bSucceedFlag = true;
				}
				catch (Exception e)
				{
					// Command failures are caught here so that the connection below is still
					// closed before the result is logged.
					theResult.bSucceedFlag = false;
					theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
				}

				theConn.Close();
			}
			catch (Exception e)
			{
				// Reached when creating or opening the connection fails.
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
			}

			WritLog(theResult);

			return theResult;
		}


		private static DBResult ExecuteSQL2(string strDBName, string strSQL)
		{
			// Timeout in seconds: COMMAND_TIMEOUT from appSettings, or 1800 when the key is
			// missing (ToString on null throws) or its value is not an integer.
			int timeout = 1800;

			try
			{
				string strTimeOut = System.Configuration.ConfigurationManager.AppSettings["COMMAND_TIMEOUT"].ToString();
				timeout = Convert.ToInt32(strTimeOut);
			}
			catch (Exception)
			{
				timeout = 1800;			
			}

			DBResult theResult = new DBResult();
			Database theDB = null;
			DbConnection theConn = null;

			try
			{
				theDB = CreateDB(strDBName);
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				theConn = theDB.CreateConnection(); //先创建连接2013.05.02

				theConn.Open();

				DbCommand theCmd = theConn.CreateCommand();
				theCmd.CommandTimeout = timeout;
				theCmd.CommandType = CommandType.Text;

				// Oracle text becomes an anonymous PL/SQL block, so "update t set a=1;" turns into
				// "begin update t set a=1; end;"; each statement therefore needs its own trailing
				// semicolon.
				if (IsOracleDatabase(strDBName))
				{
					strSQL = "begin "+strSQL+" end;";
				}

				theCmd.CommandText = strSQL;
				theCmd.ExecuteNonQuery();

				// Closed here on success; the finally block closes it after any exception that
				// follows Open.
				theConn.Close();

				theResult.bSucceedFlag = true;


			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				// The message carries the final SQL text, including the Oracle wrapper when one
				// was added.
				theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
			}
			finally
			{
				if (theConn != null && theConn.State != ConnectionState.Closed)
				{
					theConn.Close();
				}
			}

			WritLog(theResult);

			return theResult;
		}

		/// <summary>
		/// 保存大IMAGE数据sqlserver
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strSQL"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public static DBResult ExecuteSQLForLargeData(string strDBName, string strSQL, byte[] data)
		{
			DBResult theResult = new DBResult();
			// This check repeats the one inside ExecuteSQLForImage; both calls get the same cached
			// database.
			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}

			return ExecuteSQLForImage(strDBName, strSQL, data);

		}

		/// <summary>
		/// 返回DataTable
		/// 保存大IMAGE数据sqlserver
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strSQL"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public static DBResult getDataTableForLargeData(string strDBName, string strSQL, byte[] data)
		{
			DBResult theResult = new DBResult();
			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}

			// The first result table and its row count come back in the DBResult.
			return getDataTableForImage(strDBName, strSQL, data);

		}

		public static DBResult ExecuteSQLForLargeData(string strDBName, string strSQL, System.Collections.ArrayList data)
		{
			DBResult theResult = new DBResult();
			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}

			// Each ArrayList entry binds to a positional @n parameter; see the ArrayList overload
			// of ExecuteSQLForImage.
			return ExecuteSQLForImage(strDBName, strSQL, data);
		}


		private static DBResult ExecuteSQLForImage(string strDBName, string strSQL, byte[] data)
		{
			DBResult theResult = new DBResult();
			Database theDB = null;

			try
			{
				theDB = CreateDB(strDBName);
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

			
				DbCommand theCmd = null;
				DbConnection theConn = null;
				try
				{
					theConn = theDB.CreateConnection(); //先创建连接
					theConn.Open();

					theCmd = theConn.CreateCommand();
					theCmd.CommandTimeout = 60;
					theCmd.CommandText = strSQL;

					DbParameter theParam = theCmd.CreateParameter();
					theParam.ParameterName = "@1";
					theParam.Direction = ParameterDirection.Input;
					theParam.DbType = DbType.Binary;
					// A null data array throws here and is reported through the inner catch.
					theParam.Size = data.Length;
					theParam.Value = data;
					theCmd.Parameters.Add(theParam);


					theCmd.ExecuteNonQuery();
					theResult.bSucceedFlag = true;
				}
				catch (Exception ee)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = ee.Message;
					// The bare exception message is logged here, and WritLog(theResult) below logs
					// it again, because the failed result carries that same message.
					WritLog(ee.Message);
				}
				finally
				{
					if (theCmd != null)
					{
						// On both success and failure the parameters are cleared before Dispose,
						// and the connection is closed only if it is still open.
						if (theCmd.Parameters != null && theCmd.Parameters.Count > 0)
						{
							theCmd.Parameters.Clear();
						}
						theCmd.Dispose();
					}

					if (theConn != null && theConn.State != ConnectionState.Closed)
					{
						theConn.Close();
					}
				}


			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
			}

			WritLog(theResult);
			return theResult;
		}


		private static DBResult getDataTableForImage(string strDBName, string strSQL, byte[] data)
		{
			DBResult theResult = new DBResult();
			Database theDB = null;
			DataSet ds = null;
			try
			{
				theDB = CreateDB(strDBName);
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				DbCommand theCmd = null;
				DbConnection theConn = null;
				try
				{

					theConn = theDB.CreateConnection(); //先创建连接
					theConn.Open();
					theCmd = theConn.CreateCommand();
					theCmd.CommandTimeout = 60;
					theCmd.CommandText = strSQL;

					DbParameter theParam = theCmd.CreateParameter();
					theParam.ParameterName = "@1";
					theParam.Direction = ParameterDirection.Input;
					theParam.DbType = DbType.Binary;
					theParam.Size = data.Length;
					theParam.Value = data;
					theCmd.Parameters.Add(theParam);


					ds = theDB.ExecuteDataSet(theCmd);
					theResult.bSucceedFlag = true;
				}
				catch (Exception ee)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = ee.Message;
					WritLog(ee.Message);
				}
				finally
				{
					if (theCmd != null)
					{
						if (theCmd.Parameters != null && theCmd.Parameters.Count > 0)
						{
							theCmd.Parameters.Clear();
						}
						theCmd.Dispose();
					}

					if (theConn != null && theConn.State != ConnectionState.Closed)
					{
						theConn.Close();
					}

					// Because this runs in finally, iRowCount is 0 whenever execution failed or
					// returned no table; otherwise it equals the first table's row count.
					if (ds == null || ds.Tables.Count == 0)
					{
						theResult.iRowCount = 0;
					}
					else
					{
						theResult.dtTable = ds.Tables[0];
						theResult.iRowCount = ds.Tables[0].Rows.Count;
					}

				}
			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
			}

			WritLog(theResult);
			return theResult;
		}


		private static DBResult ExecuteSQLForImage(string strDBName, string strSQL, System.Collections.ArrayList data)
		{
			DBResult theResult = new DBResult();
			Database theDB = null;

			try
			{
				theDB = CreateDB(strDBName);
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				

				DbCommand theCmd = null;
				DbConnection theConn = null;
				try
				{
					theConn = theDB.CreateConnection(); //先创建连接
					theConn.Open();
					theCmd = theConn.CreateCommand();
					// No CommandTimeout is set here, so the provider default applies rather than
					// the 60 seconds used for a single array.
					theCmd.CommandText = strSQL;

					for (int xx = 1; xx <= data.Count; xx++)
					{
						byte[] colData = data[xx - 1] as byte[];
						if(colData == null)continue;

						DbParameter theParam = theCmd.CreateParameter();
						theParam.ParameterName = "@" + xx.ToString();
						theParam.Direction = ParameterDirection.Input;
						theParam.DbType = DbType.Binary;
						theParam.Size = colData.Length;
						theParam.Value = colData;
						theCmd.Parameters.Add(theParam);
					}
					theCmd.ExecuteNonQuery();
					theResult.bSucceedFlag = true;
				}
				catch (Exception ee)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = ee.Message;
					WritLog(ee.Message);
				}
				finally
				{
					if (theCmd != null)
					{
						if (theCmd.Parameters != null && theCmd.Parameters.Count > 0)
						{
							theCmd.Parameters.Clear();
						}
						theCmd.Dispose();
					}

					if (theConn != null && theConn.State != ConnectionState.Closed)
					{
						theConn.Close();
					}
				}


			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行查询语句失败，原因：" + e.Message + " (SQL：" + strSQL + ")";
			}

			WritLog(theResult);
			return theResult;
		}




		/// <summary>
		/// 保存大IMAGE数据oracle
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strSQL"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		private static DBResult ExecuteSQLForBlob(string strDBName, string strSQL, byte[] data)
		{
			// Oracle counterpart of ExecuteSQLForImage: it uses System.Data.OracleClient with the
			// :1 placeholder, and the command text is strSQL as passed.
			DBResult theResult = new DBResult();
			Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase theDB = null;
			String sql = SQLHelper.Extend(strDBName, strSQL);
			System.Data.OracleClient.OracleConnection objConn = null;
			System.Data.OracleClient.OracleCommand objCmd = null;
			try
			{

				// The as-cast gives null for a SQL Server database, which is reported as a
				// connection failure.
				theDB = CreateDB(strDBName) as Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase;
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				objConn = new System.Data.OracleClient.OracleConnection(theDB.ConnectionString);
				objConn.Open();

				objCmd = objConn.CreateCommand();
				objCmd.CommandText = strSQL;
				// The parameter is first added by name with DBNull, then given the byte array
				// through that same name.
				objCmd.Parameters.AddWithValue(":1", System.DBNull.Value);
				objCmd.Parameters[":1"].Value = data;
				objCmd.ExecuteNonQuery();

				theResult.bSucceedFlag = true;
			}
			catch (Exception ee)
			{

				theResult.bSucceedFlag = false;
				theResult.strMessage = "oracle数据保存失败:" + ee.Message;

			}
			finally
			{

				if (objCmd != null)
				{
					if (objCmd.Parameters != null && objCmd.Parameters.Count > 0)
					{
						objCmd.Parameters.Clear();
					}
					objCmd.Dispose();
				}

				if (objConn != null && objConn.State != ConnectionState.Closed)
				{
					objConn.Close();
				}
			}
			WritLog(theResult);
			return theResult;
		}

		/// <summary>
		/// 保存大IMAGE数据 oracle
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strSQL"></param>
		/// <param name="px"></param>
		/// <returns></returns>
		private static DBResult ExecuteSQLForBlob(string strDBName, string strSQL, object[] px)
		{
			DBResult theResult = new DBResult();
			Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase theDB = null;
			String sql = SQLHelper.Extend(strDBName, strSQL);
			System.Data.OracleClient.OracleConnection objConn = null;
			System.Data.OracleClient.OracleCommand objCmd = null;
			try
			{

				theDB = CreateDB(strDBName) as Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase;
				if (theDB == null)
				{
					theResult.bSucceedFlag = false;
					theResult.strMessage = "创建数据库连接失败";
					return theResult;
				}

				objConn = new System.Data.OracleClient.OracleConnection(theDB.ConnectionString);
				objConn.Open();

				objCmd = objConn.CreateCommand();
				objCmd.CommandText = strSQL;


				// Uses the same positional numbering as the ArrayList image path: non-byte[]
				// entries are skipped and leave gaps, so px of [bytes, 5, bytes] binds :1 and :3.
				for (int xx = 1; xx <= px.Length; xx++)
				{
					byte[] colData = px[xx - 1] as byte[];
					if (colData == null) continue;

					objCmd.Parameters.AddWithValue(":" + xx.ToString(), System.DBNull.Value);
					objCmd.Parameters[":" + xx.ToString()].Value = colData;
				}

				objCmd.ExecuteNonQuery();

				theResult.bSucceedFlag = true;
			}
			catch (Exception ee)
			{

				theResult.bSucceedFlag = false;
				theResult.strMessage = "oracle数据保存失败:" + ee.Message;

			}
			finally
			{

				if (objCmd != null)
				{
					if (objCmd.Parameters != null && objCmd.Parameters.Count > 0)
					{
						objCmd.Parameters.Clear();
					}
					objCmd.Dispose();
				}

				if (objConn != null && objConn.State != ConnectionState.Closed)
				{
					objConn.Close();
				}
			}
			WritLog(theResult);
			return theResult;
		}

		#region 存储过程

		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strProcessName"></param>
		/// <returns></returns>
		public static DBResult ExecuteProcedure(string strDBName, string strProcessName)
		{
			DBResult theResult = null;

			try
			{
				// The main overload skips any parameter with DbType.Object, so this placeholder
				// makes the procedure run with no in or out parameters.
				DbParameter OutParam = new OleDbParameter("null", OleDbType.Empty);
				OutParam.DbType = DbType.Object;
				OutParam.Direction = ParameterDirection.Output;
				DbParameter[] OutParams = { OutParam };

				theResult = ExecuteProcedure(strDBName, strProcessName, null, ref OutParams);
			}
			catch (Exception e)
			{
				theResult = new DBResult();
				theResult.bSucceedFlag = false;
				theResult.strMessage = e.Message;
			}

			return theResult;
		}

		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strProcessName"></param>
		/// <param name="InParam"></param>
		/// <returns></returns>
		public static DBResult ExecuteProcedure(string strDBName, string strProcessName, DbParameter InParam)
		{
			DBResult theResult = null;
			try
			{
				// An InParam with DbType.Object is skipped as well; a null InParam throws inside
				// the main overload's loop and comes back as a failed call.
				DbParameter[] InParams = { InParam };

				DbParameter OutParam = new OleDbParameter("null", OleDbType.Empty);
				OutParam.DbType = DbType.Object;
				OutParam.Direction = ParameterDirection.Output;
				DbParameter[] OutParams = { OutParam };

				theResult = ExecuteProcedure(strDBName, strProcessName, InParams, ref OutParams);
			}
			catch (Exception e)
			{
				theResult = new DBResult();
				theResult.bSucceedFlag = false;
				theResult.strMessage = e.Message;
			}

			return theResult;
		}



		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strProcessName"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public static DBResult ExecuteProcedureSQL(string strDBName, string strProcessName, object[] param)
		{
			DBResult theResult = new DBResult();
			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}

			try
			{

				string callSql = "";
				string theParam = "";
				// Every value becomes a quoted string literal with single quotes doubled: {"a",
				// "O'B"} gives 'a','O''B'. A null element throws and is returned as a failed
				// result.
				for (int xx = 0; xx < param.Length; xx++)
				{
					if (xx > 0) theParam += ",";
					theParam += "'" + param[xx].ToString().Replace("'", "''") + "'";
				}

				// Oracle gets "proc('a','O''B');", which ExecuteSQL2 later wraps in begin/end; SQL
				// Server gets "exec proc 'a','O''B'".
				if (IsOracleDatabase(strDBName)) callSql = strProcessName + "(" + theParam + ");";
				else callSql = "exec " + strProcessName + " " + theParam;

				// Runs through ExecuteSQL, so the call text also passes through SQLHelper.Extend.
				theResult = ExecuteSQL(strDBName,callSql);
				
			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = e.Message;
			}

			return theResult;

		}


		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strProcessName"></param>
		/// <param name="InParam"></param>
		/// <returns></returns>
		public static DBResult ExecuteProcedure(string strDBName, string strProcessName, DbParameter[] InParam)
		{
			// This "msg" output has DbType.Object, so the main overload skips it and reads no
			// output value back.
			OleDbParameter OutParam = new OleDbParameter("msg", "");
			OutParam.DbType = DbType.Object;
			OutParam.Size = 50;
			OutParam.Direction = ParameterDirection.Output;

			DbParameter[] OutParams = { OutParam };

			return ExecuteProcedure(strDBName, strProcessName, InParam, ref OutParams);
		}


		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strProcessName"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		public static DBResult ExecuteProcedure(string strDBName, string strProcessName, DbParameter[] InParam, ref DbParameter[] OutParam)
		{
			DBResult theResult = new DBResult();
			string strMsg = "";

			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}


			try
			{
				DbConnection theConn = null;
				DbCommand theCmd = null;
				int counter = 0;
				// In and out parameters are added by name, then the command runs through
				// ExecuteDataSet. Out values are written back into the caller's OutParam elements,
				// and the first table becomes dtTable.
				try
				{

					theConn = theDB.CreateConnection(); //先创建连接2013.05.02
					theConn.Open();

					theCmd = theConn.CreateCommand();
					theCmd.CommandText = strProcessName;
					theCmd.CommandType = CommandType.StoredProcedure;


					if (InParam != null)
					{
						for (counter = 0; counter < InParam.Length; counter++)
						{
							// DbType.Object marks a slot to ignore; the wrapper overloads use it
							// for placeholder parameters.
							if (InParam[counter].DbType == DbType.Object) continue;

							theDB.AddInParameter(theCmd, InParam[counter].ParameterName, InParam[counter].DbType, InParam[counter].Value);
						}
					}

					if (OutParam != null)
					{
						for (counter = 0; counter < OutParam.Length; counter++)
						{
							if (OutParam[counter].DbType == DbType.Object) continue;
							theDB.AddOutParameter(theCmd, OutParam[counter].ParameterName, OutParam[counter].DbType, OutParam[counter].Size);
						}
					}

					DataSet ds = theDB.ExecuteDataSet(theCmd);

					if (OutParam != null)
					{
						for (counter = 0; counter < OutParam.Length; counter++)
						{
							if (OutParam[counter].DbType == DbType.Object) continue;
							// Out values are read after execution and stored on the caller's own
							// parameter objects, which is how they reach the caller through the
							// ref array.
							OutParam[counter].Value = theDB.GetParameterValue(theCmd, OutParam[counter].ParameterName);
						}
					}

					if (ds != null && ds.Tables.Count > 0)
					{
						theResult.dtTable = ds.Tables[0];
						theResult.iRowCount = theResult.dtTable.Rows.Count;
					}
					theResult.bSucceedFlag = true;
				}
				catch (Exception e)
				{
					// Only this inner catch records strMsg, and strMsg drives the Oracle retry
					// below.
					strMsg = e.Message;
					theResult.bSucceedFlag = false;
					theResult.strMessage = "存储过程" + strProcessName + "调用失败:" + e.Message;
				
				}
				finally
				{
					if (theCmd != null)
					{
						if (theCmd.Parameters != null && theCmd.Parameters.Count > 0)
						{
							theCmd.Parameters.Clear();
						}
						theCmd.Dispose();
					}

					if (theConn != null && theConn.State != ConnectionState.Closed)
					{
						theConn.Close();
					}

					if (theConn != null)
					{
						theConn.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行存储过程" + strProcessName + "失败，原因：" + e.Message;
			}

			if (theResult.bSucceedFlag == false)
			{
				// An error text containing ORA-06550 triggers one retry through ExecuteProcedure2,
				// and its result replaces this one. Other failures are returned as they are, and
				// none are written to the log in this method.
				if (strMsg.IndexOf("ORA-06550") >= 0) //调用失败，返回DataSet
				{
					theResult = ExecuteProcedure2(strDBName, strProcessName, InParam, ref OutParam);
				}
			}

			return theResult;
		}

		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strDBName"></param>
		/// <param name="strProcessName"></param>
		/// <param name="InParam"></param>
		/// <returns></returns>
		private static DBResult ExecuteProcedure2(string strDBName, string strProcessName, DbParameter[] InParam)
		{
			OleDbParameter OutParam = new OleDbParameter("msg", "");
			OutParam.DbType = DbType.Object;
			OutParam.Size = 50;
			OutParam.Direction = ParameterDirection.Output;

			DbParameter[] OutParams = { OutParam };

			return ExecuteProcedure2(strDBName, strProcessName, InParam, ref OutParams);
		}


		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="strProcessName"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		private static DBResult ExecuteProcedure2(string strDBName, string strProcessName, DbParameter[] InParam, ref DbParameter[] OutParam)
		{
			string strMsg = "";
			DBResult theResult = new DBResult();

			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}


			try
			{
				DbConnection theConn = null;
				DbCommand theCmd = null;
				int counter = 0;

				try
				{

					theConn = theDB.CreateConnection(); //先创建连接2013.05.02
					theConn.Open();

					theCmd = theConn.CreateCommand();
					theCmd.CommandText = strProcessName;
					theCmd.CommandType = CommandType.StoredProcedure;


					if (InParam != null)
					{
						for (counter = 0; counter < InParam.Length; counter++)
						{
							if (InParam[counter].DbType == DbType.Object) continue;

							theDB.AddInParameter(theCmd, InParam[counter].ParameterName, InParam[counter].DbType, InParam[counter].Value);
						}
					}

					if (OutParam != null)
					{
						for (counter = 0; counter < OutParam.Length; counter++)
						{
							if (OutParam[counter].DbType == DbType.Object) continue;
							theDB.AddOutParameter(theCmd, OutParam[counter].ParameterName, OutParam[counter].DbType, OutParam[counter].Size);
						}
					}

					// The only difference from ExecuteProcedure: the command runs through a data
					// adapter's Fill on the already open connection.
					DataSet ds = null;
					DbDataAdapter da = theDB.GetDataAdapter();
					da.SelectCommand = theCmd;
					ds = new DataSet();
					da.Fill(ds);

					if (OutParam != null)
					{
						for (counter = 0; counter < OutParam.Length; counter++)
						{
							if (OutParam[counter].DbType == DbType.Object) continue;
							OutParam[counter].Value = theDB.GetParameterValue(theCmd, OutParam[counter].ParameterName);
						}
					}

					if (ds != null && ds.Tables.Count > 0)
					{
						theResult.dtTable = ds.Tables[0];
						theResult.iRowCount = theResult.dtTable.Rows.Count;
					}
					theResult.bSucceedFlag = true;
				}
				catch (Exception e)
				{
					strMsg = e.Message;
					theResult.bSucceedFlag = false;
					theResult.strMessage = "存储过程" + strProcessName + "调用失败:" + e.Message;
				}
				finally
				{
					if (theCmd != null)
					{
						if (theCmd.Parameters != null && theCmd.Parameters.Count > 0)
						{
							theCmd.Parameters.Clear();
						}
						theCmd.Dispose();
					}

					if (theConn != null && theConn.State != ConnectionState.Closed)
					{
						theConn.Close();
					}

					if (theConn != null)
					{
						theConn.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "执行存储过程" + strProcessName + "失败，原因：" + e.Message;
			}



			// No further fallback and no logging; this result goes straight back to
			// ExecuteProcedure's caller.
			return theResult;
		}


		#endregion


		#region 填充表


		/// <summary>
		/// 填充表
		/// </summary>
		/// <param name="strSQL"></param>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static DBResult FillTable(string strDBName, string strSQL, ref DataTable dt)
		{
			// Each FillTable overload expands the SQL through SQLHelper.Extend and loads the rows
			// into the caller's DataTable via FillTable2.
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object p1, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object p1, object p2, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object p1, object p2, object p3, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object p1, object p2, object p3, object p4, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object p1, object p2, object p3, object p4, object p5, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, p1, p2, p3, p4, p5), ref dt);
		}

		public static DBResult FillTable(string strDBName, string strSQL, object[] px, ref DataTable dt)
		{
			return FillTable2(strDBName, SQLHelper.Extend(strDBName, strSQL, px), ref dt);
		}

		private static DBResult FillTable2(string strDBName, string strSQL, ref DataTable dt)
		{
			DBResult theResult = new DBResult();
			Database theDB = CreateDB(strDBName);
			if (theDB == null)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "创建数据库连接失败";
				return theResult;
			}

			try
			{
				DbDataAdapter da = theDB.GetDataAdapter();
				da.SelectCommand = theDB.GetSqlStringCommand(strSQL);
				// The adapter gets a new connection of its own; DbDataAdapter.Fill opens a closed
				// connection itself and closes it again afterwards.
				da.SelectCommand.Connection = theDB.CreateConnection(); //2013.05.02

				// Rows are loaded into the caller's table, which is not cleared first; a null
				// table throws and is returned as a failure.
				da.Fill(dt);
				da.SelectCommand.Connection.Close();
				theResult.bSucceedFlag = true;
			}
			catch (Exception e)
			{
				theResult.bSucceedFlag = false;
				theResult.strMessage = "填充表信息失败，原因：" + e.Message;
			}

			WritLog(theResult);

			return theResult;

		}
		#endregion


		#region 事物



		/// <summary>
		/// Runs each element's ToString() as one statement inside a single transaction, committing
		/// only when all succeed and rolling back at the first failure.
		/// </summary>
		public static DBResult ExecuteTransaction(string strDBName, Object[] strSQLArray)
		{
			DBResult theResult = new DBResult();

			string strSQL = "";

			// IsOracleDatabase also creates and caches the database, so the CreateDB calls below
			// return the cached object.
			if (IsOracleDatabase(strDBName))
			{
				Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase theDB = null;
				System.Data.OracleClient.OracleConnection theCon = null;
				System.Data.OracleClient.OracleCommand theCmd = null;
				System.Data.OracleClient.OracleTransaction theTran = null;
				try
				{
					theDB = CreateDB(strDBName) as Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase;
					if (theDB == null)
					{
						theResult.bSucceedFlag = false;
						theResult.strMessage = "创建数据库连接失败";
						return theResult;
					}

					// Opens a System.Data.OracleClient connection on the provider-free string that
					// CreateDB stored, rather than using the Enterprise Library command path.
					theCon = new System.Data.OracleClient.OracleConnection(theDB.ConnectionString);
					theCon.Open();

					theTran = theCon.BeginTransaction();
					theCmd = theCon.CreateCommand();
					theCmd.Transaction = theTran;

					for (int counter = 0; counter < strSQLArray.Length; counter++)
					{
						// Oracle statements pass through SQLHelper.Extend but, unlike in
						// ExecuteSQL2, are not wrapped in begin/end; the non-Oracle branch runs
						// its statements unchanged.
						strSQL = SQLHelper.Extend(strDBName, strSQLArray[counter].ToString());
						theCmd.CommandText = strSQL;
						theCmd.ExecuteNonQuery();
					}
					theTran.Commit();

					theResult.bSucceedFlag = true;
					// Clearing the transaction after Commit keeps the catch from calling Rollback
					// on a transaction that has already committed.
					theTran = null;
				}
				catch (Exception e)
				{
					if (theTran != null) theTran.Rollback();

					theResult.bSucceedFlag = false;
					theResult.strMessage = "数据保存失败，事物已回滚:" + e.Message;

				}
				finally
				{
					if (theCon != null && theCon.State != ConnectionState.Closed)
					{
						theCon.Close();
					}
				}



			}
			else
			{

				Database theDB = null;
				System.Data.OleDb.OleDbConnection theCon = null;
				System.Data.OleDb.OleDbCommand theCmd = null;
				System.Data.OleDb.OleDbTransaction theTran = null;
				try
				{
					theDB = CreateDB(strDBName);
					if (theDB == null)
					{
						theResult.bSucceedFlag = false;
						theResult.strMessage = "创建数据库连接失败";
						return theResult;
					}
					// OLE DB needs a provider keyword, so a string without one gets
					// ";Provider=SQLOLEDB;" appended: "Server=s;Database=d" becomes
					// "Server=s;Database=d;Provider=SQLOLEDB;".
					if (!theDB.ConnectionString.ToUpper().Contains("PROVIDER="))
					{
						theCon = new System.Data.OleDb.OleDbConnection(theDB.ConnectionString + ";Provider=SQLOLEDB;");
					}
					else
						theCon = new System.Data.OleDb.OleDbConnection(theDB.ConnectionString);
					theCon.Open();

					theTran = theCon.BeginTransaction();
					theCmd = theCon.CreateCommand();
					theCmd.Transaction = theTran;

					for (int counter = 0; counter < strSQLArray.Length; counter++)
					{
						strSQL = strSQLArray[counter].ToString();
						theCmd.CommandText = strSQL;
						theCmd.ExecuteNonQuery();
					}
					theTran.Commit();
					theTran = null;
					theResult.bSucceedFlag = true;
				}
				catch (Exception e)
				{
					if (theTran != null) theTran.Rollback();

					theResult.bSucceedFlag = false;
					// strSQL holds the statement that was running when the exception occurred, or
					// is empty if the failure came before the first statement.
					theResult.strMessage = "数据保存失败，事物已回滚:" + e.Message + "(" + strSQL + ")";

				}
				finally
				{
					if (theCon != null && theCon.State != ConnectionState.Closed)
					{
						theCon.Close();
					}
				}
			}

			// Every path except the early returns after a failed CreateDB reaches this line, so a
			// rolled-back transaction, whose message is never empty, is always logged.
			WritLog(theResult);

			return theResult;
		}
		#endregion
	}
}
