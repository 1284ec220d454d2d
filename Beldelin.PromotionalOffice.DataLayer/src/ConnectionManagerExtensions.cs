using System;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Shortcuts for building Devart commands on the connection held by a CSLA connection manager.
    /// </summary>
    public static class ConnectionManagerExtensions
    {
        /// <summary>
        /// Creates the generic command
        /// </summary>
        /// <param name="connectionManager">The connection manager.</param>
        /// <returns></returns>
        public static SqlCommand CreateCommand(this ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            return connectionManager.Connection.CreateCommand();
        }

        /// <summary>
        /// Creates the generic command
        /// </summary>
        /// <typeparam name="T">Defines the specifiy type of command</typeparam>
        /// <param name="con">The con.</param>
        /// <returns></returns>
        public static T CreateCommand<T>(this ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
            where T : SqlCommand
        {
            // T needs a public constructor that takes the connection, or Activator.CreateInstance
            // throws at run time.
            return (T)Activator.CreateInstance(typeof(T), con.Connection);
        }
    }
}
