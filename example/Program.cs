/*
 * Runs a demo against the connection named "Main". It recreates a table, inserts two rows through
 * %1/%2 placeholder arguments, reads them back ordered by id, and then queries a table that does
 * not exist. Each step reports success or failure through the returned DBResult's flag and
 * message.
 */
using System;
using System.Data;
using DBManager;

namespace Example
{
    /// <summary>
    /// 示例：建表、写两行、读出并打印，再查询一个不存在的表
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Dropping the table first lets repeated runs start from an empty table instead of
            // failing on create.
            DBWriter.ExecuteSQL("Main", "drop table if exists example_person");
            DBResult rs = DBWriter.ExecuteSQL("Main", "create table example_person (id int, name varchar(50))");
            Console.WriteLine("create table: " + rs.bSucceedFlag + " " + rs.strMessage);

            DBWriter.ExecuteSQL("Main", "insert into example_person (id, name) values (%1, '%2')", 1, "张三");
            DBWriter.ExecuteSQL("Main", "insert into example_person (id, name) values (%1, '%2')", 2, "李四");

            rs = DBReader.GetDataTable("Main", "select id, name from example_person order by id");
            Console.WriteLine("rows: " + rs.iRowCount);
            foreach (DataRow row in rs.dtTable.Rows)
            {
                Console.WriteLine(row["id"] + " " + row["name"]);
            }

            // Shows the failure path: the flag and message are printed, so the result of a bad
            // query can be seen.
            rs = DBReader.GetDataTable("Main", "select * from no_such_table");
            Console.WriteLine("query on a missing table: " + rs.bSucceedFlag + " " + rs.strMessage);
        }
    }
}
