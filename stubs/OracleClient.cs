// Stand-in for System.Data.OracleClient, which .NET does not serve: it opens the stand-in server (mariadb.sh) through Stubs.StandIn*.
namespace System.Data.OracleClient
{
    public class OracleConnection : Stubs.StandInConnection<OracleCommand, OracleTransaction>
    {
        public OracleConnection(string strConnectionString) : base(strConnectionString)
        {
        }
    }

    public class OracleCommand : Stubs.StandInCommand
    {
    }

    public class OracleTransaction : Stubs.StandInTransaction
    {
    }
}
