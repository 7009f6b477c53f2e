// Stand-in for Enterprise Library's Data block (Microsoft.Practices.EnterpriseLibrary.Data), which no registry here serves:
// only the members DBReader and DBWriter call, doing their work through MySqlConnector on the stand-in server (mariadb.sh).
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// 数据库：保存连接字符串，在替身服务器上执行命令
    /// </summary>
    public abstract class Database
    {
        private readonly string m_strConnectionString;

        protected Database(string strConnectionString)
        {
            m_strConnectionString = strConnectionString;
        }

        public string ConnectionString
        {
            get { return m_strConnectionString; }
        }

        public DbConnection CreateConnection()
        {
            return new MySqlConnection(m_strConnectionString);
        }

        public DbCommand GetSqlStringCommand(string strQuery)
        {
            return new MySqlCommand(strQuery);
        }

        public DbDataAdapter GetDataAdapter()
        {
            return new MySqlDataAdapter();
        }

        /// <summary>
        /// 执行命令返回数据集：使用命令自己的连接，没有时新建一个
        /// </summary>
        public DataSet ExecuteDataSet(DbCommand theCmd)
        {
            DataSet ds = new DataSet();
            using (DbConnection theConn = theCmd.Connection == null ? CreateConnection() : null)
            {
                if (theConn != null)
                    theCmd.Connection = theConn;

                DbDataAdapter da = GetDataAdapter();
                da.SelectCommand = theCmd;
                da.Fill(ds);
            }
            return ds;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string strCommandText)
        {
            DbCommand theCmd = GetSqlStringCommand(strCommandText);
            theCmd.CommandType = commandType;
            return ExecuteDataSet(theCmd);
        }

        public object ExecuteScalar(CommandType commandType, string strCommandText)
        {
            using (DbConnection theConn = CreateConnection())
            {
                theConn.Open();
                DbCommand theCmd = theConn.CreateCommand();
                theCmd.CommandType = commandType;
                theCmd.CommandText = strCommandText;
                return theCmd.ExecuteScalar();
            }
        }

        public void AddInParameter(DbCommand theCmd, string strName, DbType dbType, object value)
        {
            AddParameter(theCmd, strName, dbType, ParameterDirection.Input, 0, value);
        }

        public void AddOutParameter(DbCommand theCmd, string strName, DbType dbType, int iSize)
        {
            AddParameter(theCmd, strName, dbType, ParameterDirection.Output, iSize, DBNull.Value);
        }

        public object GetParameterValue(DbCommand theCmd, string strName)
        {
            return theCmd.Parameters[strName].Value;
        }

        private static void AddParameter(DbCommand theCmd, string strName, DbType dbType, ParameterDirection direction, int iSize, object value)
        {
            DbParameter theParam = theCmd.CreateParameter();
            theParam.ParameterName = strName;
            theParam.DbType = dbType;
            theParam.Direction = direction;
            theParam.Size = iSize;
            theParam.Value = value;
            theCmd.Parameters.Add(theParam);
        }
    }

    /// <summary>
    /// 按名字创建配置文件（connectionStrings）中的数据库
    /// </summary>
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string strName)
        {
            ConnectionStringSettings theSettings = ConfigurationManager.ConnectionStrings[strName];
            if (theSettings == null)
                throw new ConfigurationErrorsException("配置文件中没有数据库连接 " + strName);

            // Every configured name becomes a SqlDatabase here, whatever the entry's providerName,
            // unlike Enterprise Library, which picks the Database type from the providerName of
            // the connection string entry.
            return new Sql.SqlDatabase(theSettings.ConnectionString);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string strConnectionString) : base(strConnectionString)
        {
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Oracle
{
    public class OracleDatabase : Database
    {
        public OracleDatabase(string strConnectionString) : base(strConnectionString)
        {
        }
    }
}
