// The body shared by the System.Data.OracleClient and System.Data.OleDb stand-ins (OracleClient.cs, OleDb.cs):
// a connection, its commands and transactions on the stand-in server (mariadb.sh) through MySqlConnector, with only the members DBWriter calls.
using System;
using System.Data;
using MySqlConnector;

namespace Stubs
{
    public class StandInConnection<TCommand, TTransaction>
        where TCommand : StandInCommand, new()
        where TTransaction : StandInTransaction, new()
    {
        private readonly MySqlConnection m_Conn;

        public StandInConnection(string strConnectionString)
        {
            m_Conn = new MySqlConnection(strConnectionString);
        }

        public ConnectionState State
        {
            get { return m_Conn.State; }
        }

        public void Open()
        {
            m_Conn.Open();
        }

        public void Close()
        {
            m_Conn.Close();
        }

        public TTransaction BeginTransaction()
        {
            TTransaction theTran = new TTransaction();
            theTran.m_Tran = m_Conn.BeginTransaction();
            return theTran;
        }

        public TCommand CreateCommand()
        {
            TCommand theCmd = new TCommand();
            theCmd.m_Cmd = m_Conn.CreateCommand();
            return theCmd;
        }
    }

    public class StandInCommand : IDisposable
    {
        internal MySqlCommand m_Cmd;

        /// <summary>
        /// This property is set-only here, and assigning null throws when m_Tran is read. The real
        /// command classes have a getter and accept null to clear the transaction.
        /// </summary>
        public StandInTransaction Transaction
        {
            set { m_Cmd.Transaction = value.m_Tran; }
        }

        public string CommandText
        {
            get { return m_Cmd.CommandText; }
            set { m_Cmd.CommandText = value; }
        }

        public MySqlParameterCollection Parameters
        {
            get { return m_Cmd.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return m_Cmd.ExecuteNonQuery();
        }

        public void Dispose()
        {
            m_Cmd.Dispose();
        }
    }

    public class StandInTransaction
    {
        internal MySqlTransaction m_Tran;

        public void Commit()
        {
            m_Tran.Commit();
        }

        public void Rollback()
        {
            m_Tran.Rollback();
        }
    }
}
