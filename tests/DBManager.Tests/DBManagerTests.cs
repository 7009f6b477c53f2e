/*
 * Exercises DBReader, DBWriter and SQLHelper end to end against a live MySQL-protocol server,
 * reached through the connection names Plain, Ora, OraFirst and Secret. Each test builds its own
 * tables with Run, then checks DBResult fields such as bSucceedFlag, strMessage, iRowCount,
 * dtTable and obj. Errors are expected back as a failed DBResult carrying a message rather than as
 * exceptions, so Failed matches fragments of strMessage. Writes made through Ora are read back
 * through Plain, so both names must reach the same database. All tests share one server, and the
 * assembly attribute turns off parallel runs so that tables and connection counts are not
 * disturbed mid-test.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBManager.Tests
{
    /// <summary>
    /// DBReader、DBWriter、SQLHelper 在替身服务器上的测试
    /// Plain：SQL Server 分支；Ora：Oracle 分支；OraFirst：首次调用即为事务的 Oracle 数据库；Secret：加密的连接字符串
    /// </summary>
    public class DBManagerTests
    {
        private const string Plain = "Plain";
        private const string Ora = "Ora";

        /// <summary>
        /// Setup helper: a failing statement fails the test with DBWriter's own message, so a setup
        /// error shows as the cause instead of as a later mismatch.
        /// </summary>
        private static void Run(string strDBName, string strSQL)
        {
            DBResult rs = DBWriter.ExecuteSQL(strDBName, strSQL);
            Assert.True(rs.bSucceedFlag, rs.strMessage);
        }

        /// <summary>
        /// Matches by fragment because strMessage wraps the cause with extra text, such as the SQL
        /// in parentheses.
        /// </summary>
        private static void Failed(DBResult rs, string strMessage)
        {
            Assert.False(rs.bSucceedFlag);
            Assert.Contains(strMessage, rs.strMessage);
        }

        /// <summary>
        /// Reads one value over Plain; tests use it to check what calls on other connection names
        /// wrote.
        /// </summary>
        private static object Value(string strSQL)
        {
            return DBReader.GetDataValue(Plain, strSQL).obj;
        }

        [Fact]
        public void ConnectStringByName()
        {
            // Secret is stored encrypted, and GetConnectString must return the decrypted form, the
            // same from reader and writer.
            string strDecrypted = "Data Source=127.0.0.1;Port=3306;Initial Catalog=dbmanager;User ID=root;Password=";
            string strOra = "Provider=OraOLEDB.Oracle;Data Source=127.0.0.1;Initial Catalog=dbmanager;User ID=root;Password=";
            Assert.Equal(strDecrypted, DBReader.GetConnectString("Secret"));
            Assert.Equal(strDecrypted, DBWriter.GetConnectString("Secret"));
            Assert.Equal(strOra, DBReader.GetConnectString(Ora));
            Assert.Equal(strOra, DBWriter.GetConnectString(Ora));
            // Proves the decrypted string actually opens a connection, not just that it compares
            // equal.
            Assert.Equal(7, Convert.ToInt32(DBReader.GetDataValue("Secret", "select 7").obj));
        }

        [Fact]
        public void IsOracleDatabaseOnceInUse()
        {
            // Ora serves a read and a write, with a Plain write after them, before
            // IsOracleDatabase is asked, so detection must hold after other connections have been
            // used.
            Assert.True(DBReader.GetDataValue(Ora, "select 1").bSucceedFlag);
            // On Ora the writer wraps the text in begin … end;, so null; runs as an empty block.
            Run(Ora, "null;");
            Run(Plain, "do 1");
            Assert.True(DBReader.IsOracleDatabase(Ora));
            Assert.True(DBWriter.IsOracleDatabase(Ora));
            Assert.False(DBWriter.IsOracleDatabase(Plain));
        }

        [Fact]
        public void RowsIntoDataTable()
        {
            Run(Plain, "create or replace table t_rows (id int, name varchar(20))");
            Run(Plain, "insert into t_rows values (1, 'a'), (2, 'b'), (3, 'c'), (4, 'd'), (5, 'e'), (6, 'f')");

            // %n is replaced by the n-th argument; ids 1 to 5 match, and order by id puts 'a'
            // first whatever order the arguments come in.
            DBResult rs = DBReader.GetDataTable(Plain, "select name from t_rows where id in (%1, %2, %3, %4, %5) order by id", 5, 4, 3, 2, 1);
            Assert.Equal(5, rs.iRowCount);
            Assert.Equal("a", rs.dtTable.Rows[0]["name"]);

            // The object[] form substitutes the same way: id > 4 leaves e and f, and name <> 'e'
            // leaves only f.
            rs = DBReader.GetDataTable(Plain, "select name from t_rows where id > %1 and name <> '%2'", new object[] { 4, "e" });
            Assert.Equal(1, rs.iRowCount);
            Assert.Equal("f", rs.dtTable.Rows[0]["name"]);

            Assert.Equal(6, DBReader.GetDataTableForLargeData(Plain, "select name from t_rows").iRowCount);
        }

        [Fact]
        public void OneValueAndFirstRow()
        {
            Run(Plain, "create or replace table t_value (id int, name varchar(20))");
            Run(Plain, "insert into t_value values (1, 'a'), (2, 'b')");

            Assert.Equal("b", DBReader.GetDataValue(Plain, "select name from t_value where id = %1", 2).obj);
            // GetTopLeft gives the first column of the first row, which is 'a' when ordered by id.
            Assert.Equal("a", DBReader.GetTopLeft(Plain, "select name, id from t_value order by id"));

            // GetTopRow returns object, hence the cast; with id desc, row 2 ('b') comes first.
            DataRow row = (DataRow)DBReader.GetTopRow(Plain, "select id, name from t_value order by id desc");
            Assert.Equal("b", row["name"]);
            // No matching row gives null, not a failed call.
            Assert.Null(DBReader.GetTopRow(Plain, "select id from t_value where id = %1", 9));
        }

        [Fact]
        public void Statements()
        {
            Run(Plain, "create or replace table t_exec (id int, name varchar(20))");
            Assert.True(DBWriter.ExecuteSQL(Plain, "insert into t_exec values (%1, '%2')", 1, "a").bSucceedFlag);
            // %* expands the ArrayList into a comma-separated list of quoted items, so the int 2
            // also arrives as '2'.
            Assert.True(DBWriter.ExecuteSQL(Plain, "insert into t_exec values (%*)", new ArrayList { 2, "b" }).bSucceedFlag);
            Assert.True(DBWriter.ExecuteLongSQL(Plain, "update t_exec set name = 'c' where id = 2", 5).bSucceedFlag);
            Assert.Equal("a,c", Value("select group_concat(name order by id) from t_exec"));

            // Apostrophes in values go through all three argument forms and come back unchanged,
            // so substitution must escape them.
            Assert.True(DBWriter.ExecuteSQL(Plain, "insert into t_exec values (%1, '%2')", 3, "O'Brien").bSucceedFlag);
            Assert.True(DBWriter.ExecuteSQL(Plain, "insert into t_exec values (%*)", new ArrayList { 4, "d'e" }).bSucceedFlag);
            Assert.True(DBWriter.ExecuteSQL(Plain, "insert into t_exec values (%1, '%2')", new object[] { 5, "f'g" }).bSucceedFlag);
            Assert.Equal("O'Brien,d'e,f'g", Value("select group_concat(name order by id) from t_exec where id > 2"));

            // Two rows each sleeping 2 seconds cannot finish under a limit of 1, so ExecuteLongSQL
            // must report failure instead of throwing.
            Assert.False(DBWriter.ExecuteLongSQL(Plain, "select sleep(2) from (select 1 union select 2) t", 1).bSucceedFlag);
        }

        [Fact]
        public void BinaryData()
        {
            byte[] one = { 0, 1, 2, 255 };
            // 70000 bytes is more than a plain blob column's 65535-byte limit, which is why the
            // columns are longblob; the fixed seed makes the content repeatable.
            byte[] two = new byte[70000];
            new Random(1).NextBytes(two);
            Run(Plain, "create or replace table t_blob (id int, a longblob, b longblob)");

            // @n marks where the n-th byte array goes; a single array and an ArrayList of arrays
            // are both accepted.
            Assert.True(DBWriter.ExecuteSQLForLargeData(Plain, "insert into t_blob (id, a) values (1, @1)", one).bSucceedFlag);
            Assert.True(DBWriter.ExecuteSQLForLargeData(Plain, "insert into t_blob (id, a, b) values (2, @1, @2)", new ArrayList { one, two }).bSucceedFlag);

            // The round trip must return the exact bytes, including 0 and 255.
            Assert.Equal(one, (byte[])Value("select a from t_blob where id = 1"));
            DataRow row = (DataRow)DBReader.GetTopRow(Plain, "select a, b from t_blob where id = 2");
            Assert.Equal(one, (byte[])row["a"]);
            Assert.Equal(two, (byte[])row["b"]);
        }

        [Fact]
        public void QueryWithBinaryParameter()
        {
            Run(Plain, "create or replace table t_key (id int, k blob)");
            Run(Plain, "insert into t_key values (1, x'0102'), (2, x'0304')");

            // x'0304' equals {3, 4}, so only row 2 matches the binary parameter.
            DBResult rs = DBWriter.getDataTableForLargeData(Plain, "select id from t_key where k = @1", new byte[] { 3, 4 });
            Assert.Equal(1, rs.iRowCount);
            Assert.Equal(2, Convert.ToInt32(rs.dtTable.Rows[0]["id"]));
        }

        [Fact]
        public void StoredProcedures()
        {
            // The procedures use Oracle-style syntax (varchar2, out, :=, dual); Run fails the test
            // if the server rejects it.
            Run(Plain, "create or replace procedure p_echo(p_in varchar2, p_out out varchar2) as begin p_out := p_in || '!'; select p_in as v from dual; end;");
            Run(Plain, "create or replace procedure p_none as begin select 'none' as v from dual; end;");
            Run(Plain, "create or replace procedure p_one(p_a varchar2) as begin select p_a as v from dual; end;");
            Run(Plain, "create or replace procedure p_two(p_a varchar2, p_b varchar2) as begin select p_a || p_b as v from dual; end;");
            Run(Plain, "create or replace procedure p_out_only(p_out out varchar2) as begin p_out := 'only'; end;");

            // The out value lands in OutParams[0] through ref, while the procedure's select comes
            // back as dtTable: 'hi' in, 'hi!' out.
            DbParameter[] OutParams = { new MySqlParameter { ParameterName = "p_out", DbType = DbType.String, Size = 50, Direction = ParameterDirection.Output } };
            DBResult rs = DBWriter.ExecuteProcedure(Plain, "p_echo", new DbParameter[] { new MySqlParameter("p_in", "hi") }, ref OutParams);
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal("hi!", OutParams[0].Value);
            Assert.Equal("hi", rs.dtTable.Rows[0]["v"]);

            // p_skip, which p_echo has no parameter for, sits ahead of p_in and the call still
            // succeeds, giving 'ho!'.
            DbParameter[] InParams = { new MySqlParameter { ParameterName = "p_skip", DbType = DbType.Object }, new MySqlParameter("p_in", "ho") };
            rs = DBWriter.ExecuteProcedure(Plain, "p_echo", InParams, ref OutParams);
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal("ho!", OutParams[0].Value);
            // Null input parameters are accepted when the procedure has only an out parameter.
            rs = DBWriter.ExecuteProcedure(Plain, "p_out_only", null, ref OutParams);
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal("only", OutParams[0].Value);

            // The overloads without OutParams return the procedure's result set; p_one takes a
            // single parameter and p_two an array.
            Assert.Equal("none", DBWriter.ExecuteProcedure(Plain, "p_none").dtTable.Rows[0]["v"]);
            Assert.Equal("a", DBWriter.ExecuteProcedure(Plain, "p_one", new MySqlParameter("p_a", "a")).dtTable.Rows[0]["v"]);
            InParams = new DbParameter[] { new MySqlParameter("p_a", "a"), new MySqlParameter("p_b", "b") };
            Assert.Equal("ab", DBWriter.ExecuteProcedure(Plain, "p_two", InParams).dtTable.Rows[0]["v"]);
        }

        [Fact]
        public void ProcedureSQLOnOracle()
        {
            Run(Plain, "create or replace table t_pair (a varchar(10), b varchar(10))");
            Run(Plain, "create or replace procedure p_pair(p_a varchar2, p_b varchar2) as begin insert into t_pair values (p_a, p_b); end;");

            // On Ora the procedure call is built as SQL text from plain values; b'c stored intact
            // shows the apostrophe is escaped.
            DBResult rs = DBWriter.ExecuteProcedureSQL(Ora, "p_pair", new object[] { "a", "b'c" });
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal("b'c", Value("select b from t_pair where a = 'a'"));
        }

        [Fact]
        public void FillTable()
        {
            DataTable dt = new DataTable();
            // FillTable fills the caller's table through ref; the union of %1 and %2 gives two
            // rows.
            DBResult rs = DBWriter.FillTable(Plain, "select %1 as n union all select %2", 1, 2, ref dt);
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal(2, dt.Rows.Count);
        }

        [Theory]
        [InlineData(Plain)]
        [InlineData(Ora)]
        public void TransactionKeepsAllOrNone(string strDBName)
        {
            // The table is made on Plain even for the Ora case because both names reach it; the
            // delete clears rows left by the other theory case.
            Run(Plain, "create or replace table t_tran (id int primary key)");
            Assert.True(DBWriter.ExecuteLongSQL(strDBName, "delete from t_tran", 5).bSucceedFlag);
            Assert.Equal(strDBName == Ora, DBWriter.IsOracleDatabase(strDBName));

            DBResult rs = DBWriter.ExecuteTransaction(strDBName, new object[] { "insert into t_tran values (1)", "insert into t_tran values (2)" });
            Assert.True(rs.bSucceedFlag, rs.strMessage);

            // The second insert repeats primary key 1, so the whole batch must roll back: row 3
            // must not remain, leaving a count of 2.
            Failed(DBWriter.ExecuteTransaction(strDBName, new object[] { "insert into t_tran values (3)", "insert into t_tran values (1)" }), "事物已回滚");
            Assert.Equal(2, Convert.ToInt32(Value("select count(*) from t_tran")));
        }

        [Fact]
        public void TransactionAsTheFirstCallOnOracle()
        {
            Run(Plain, "create or replace table t_first (a varchar(10), b int)");
            Run(Plain, "insert into t_first values (null, 0)");

            // OraFirst's first call is a transaction, yet it must still be handled as Oracle: a =
            // '' becomes a is null, matches the null row and sets b to 1.
            DBResult rs = DBWriter.ExecuteTransaction("OraFirst", new object[] { "update t_first set b = 1 where a = ''" });
            Assert.True(rs.bSucceedFlag, rs.strMessage);
            Assert.Equal(1, Convert.ToInt32(Value("select b from t_first")));
        }

        [Fact]
        public void ExtendReplacesParameters()
        {
            // The fixed date pins the yyyy-MM-dd HH:mm:ss text that Extend writes.
            DateTime theDate = new DateTime(2026, 1, 2, 3, 4, 5);
            object[] px = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j" };
            // %10 must take the tenth argument 'j', not %1 followed by '0'.
            Assert.Equal("a,j,b", SQLHelper.Extend(Plain, "%1,%10,%2", px));
            Assert.Equal("d = '2026-01-02 03:04:05'", SQLHelper.Extend(Plain, "d = '%1'", new object[] { theDate }));
            // %* quotes every item, numbers and dates included, separated by ', '.
            Assert.Equal("in ('1', 'b', '2026-01-02 03:04:05')", SQLHelper.Extend(Plain, "in (%*)", new ArrayList { 1, "b", theDate }));
        }

        [Fact]
        public void CheckNullOnlyOnOracle()
        {
            // Ora is used once first, as in IsOracleDatabaseOnceInUse, before CheckNull is asked
            // about it.
            Assert.True(DBReader.GetDataValue(Ora, "select 1").bSucceedFlag);
            string strSQL = "select '' as e from t where a = '' and b <> '' and c != ''";
            // '' after =, <> or != becomes is null or is not null, with a space on each side; the
            // '' in the select list follows no comparison and stays.
            Assert.Equal("select '' as e from t where a  is null  and b  is not null  and c  is not null ", SQLHelper.CheckNull(Ora, strSQL));
            // On Plain the text comes back unchanged.
            Assert.Equal(strSQL, SQLHelper.CheckNull(Plain, strSQL));
            // On Ora, Extend doubles the apostrophe, turning 'b inside quotes into '''b'.
            Assert.Equal("select 1 from t where a = '''b'", SQLHelper.Extend(Ora, "select 1 from t where a = '%1'", "'b"));
        }

        [Fact]
        public void OracleStatementsRunInABlock()
        {
            Run(Plain, "create or replace table t_block (id int)");
            // The block wrapping is what lets control flow such as if run; the failing case below
            // shows the wrapped text in the message.
            Run(Ora, "if 1 = 1 then insert into t_block values (1); end if;");
            Assert.Equal(1, Convert.ToInt32(Value("select count(*) from t_block")));

            Failed(DBWriter.ExecuteSQL(Ora, "insert into no_such_table values (1);"), "(SQL：begin insert into no_such_table values (1); end;)");
        }

        [Fact]
        public void FailuresComeBackInTheResult()
        {
            // An unknown name and an empty name both fail at connection creation and come back in
            // the result.
            foreach (string strDBName in new[] { "NoSuchDatabase", "" })
            {
                Failed(DBReader.GetDataTable(strDBName, "select 1"), "创建数据库连接失败");
                Failed(DBWriter.ExecuteSQL(strDBName, "select 1"), "创建数据库连接失败");
            }
            Failed(DBReader.GetDataTable(Plain, "selec 1"), "(SQL：selec 1)");
            Failed(DBWriter.ExecuteSQL(Plain, "selec 2"), "(SQL：selec 2)");

            // Failures are also written to DBManager.log next to the test binaries, together with
            // the configuration error and the failing SQL.
            string strLog = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DBManager.log"));
            Assert.Contains("创建数据库连接失败:配置文件中没有数据库连接 NoSuchDatabase", strLog);
            Assert.Contains("(SQL：selec 1)", strLog);
        }

        [Fact]
        public void FailuresReleaseTheirConnection()
        {
            // THREADS_CONNECTED counts the server's open connections before and after the failing
            // calls.
            string strSQL = "select variable_value from information_schema.global_status where variable_name = 'THREADS_CONNECTED'";
            int iBefore = Convert.ToInt32(Value(strSQL));
            for (int i = 0; i < 5; i++)
            {
                Failed(DBWriter.ExecuteSQL(Plain, "selec 3"), "(SQL：selec 3)");
                Failed(DBReader.GetDataTable(Plain, "selec 4"), "(SQL：selec 4)");
            }
            // Ten failing calls may raise the count by at most one; a failure that kept its
            // connection open would push it higher.
            Assert.InRange(Convert.ToInt32(Value(strSQL)), 0, iBefore + 1);
        }
    }
}
