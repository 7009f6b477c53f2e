// Stand-in for System.Data.OleDb, whose served package works only on Windows: OleDbConnection drops the Provider= part
// of its connection string and opens the stand-in server (mariadb.sh) through Stubs.StandIn*; OleDbParameter only holds its values.
using System.Data.Common;

namespace System.Data.OleDb
{
    public class OleDbConnection : Stubs.StandInConnection<OleDbCommand, OleDbTransaction>
    {
        public OleDbConnection(string strConnectionString) : base(DropProvider(strConnectionString))
        {
        }

        private static string DropProvider(string strConnectionString)
        {
            DbConnectionStringBuilder theBuilder = new DbConnectionStringBuilder();
            theBuilder.ConnectionString = strConnectionString;
            theBuilder.Remove("Provider");
            return theBuilder.ConnectionString;
        }
    }

    public class OleDbCommand : Stubs.StandInCommand
    {
    }

    public class OleDbTransaction : Stubs.StandInTransaction
    {
    }

    public enum OleDbType
    {
        Empty = 0
    }

    public sealed class OleDbParameter : DbParameter
    {
        /// <summary>
        /// The type argument is ignored here, whereas the real OleDbParameter sets its OleDbType
        /// from it.
        /// </summary>
        public OleDbParameter(string strName, OleDbType dbType)
        {
            ParameterName = strName;
        }

        public OleDbParameter(string strName, object value)
        {
            ParameterName = strName;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.AnsiString;
        }
    }
}
