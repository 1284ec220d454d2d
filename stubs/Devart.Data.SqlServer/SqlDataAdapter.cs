// Replacement for Devart's SQL Server provider written for this project: fills DataSets from a
// SqlCommand.
using System.Data.Common;

namespace Devart.Data.SqlServer
{
    public class SqlDataAdapter : DbDataAdapter
    {
        public new SqlCommand SelectCommand
        {
            get { return (SqlCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
