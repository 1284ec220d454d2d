using Beldelin.PromotionalOffice.Logging;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Debug builds note each command they are about to fill and run.
    /// </summary>
    internal static class SQLLogger
    {
        private static readonly IPOLog Logger = POLogManager.GetLogger(typeof(SQLLogger));

        public static void LogInfo(SqlCommand cmd)
        {
            Logger.DebugFormat("SQL command on {0}", cmd.Connection.Database);
        }
    }
}
