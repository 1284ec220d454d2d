using System.Data;
using System.Data.Common;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Helpers for creating Devart commands and reading values from data records.
    /// </summary>
    public static class DataLayerExtensions
    {
        /// <summary>
        /// Creates a new SqlCommand in StoredProcedure Mode.
        /// </summary>
        /// <param name="connection">The connection on which the command is created.</param>
        /// <param name="commandName">The commands name.</param>
        /// <returns></returns>
        public static SqlCommand CreateCommand(this SqlConnection connection, string commandName)
        {
            var command = connection.CreateCommand();
            command.CommandText = commandName;
            // CommandText is sent as a stored procedure name, so it must be a procedure name and
            // not SQL text.
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        /// <summary>
        /// Gets the specified value from a IDataRecord if it isNotDBNull. Otherwise returns the default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row">The row.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(this IDataRecord row, string fieldName)
        {
            // GetOrdinal throws for an unknown field name, so a misspelt name fails instead of
            // returning the default.
            var ordinal = row.GetOrdinal(fieldName);
            return row.GetValueOrDefault<T>(ordinal);
        }

        /// <summary>
        /// Gets the specified value from a IDataRecord if it isNotDBNull. Otherwise returns the default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row">The row.</param>
        /// <param name="ordinal">The ordinal.</param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(this IDataRecord row, int ordinal)
        {
            // DBNull gives default(T), for example null for string or 0 for int. Any other value
            // is unboxed directly, so T must match the column type: an int column read as long
            // throws InvalidCastException.
            return (T)(row.IsDBNull(ordinal) ? default(T) : row.GetValue(ordinal));
        }


        /// <summary>
        /// Safe implementation to see  <see cref="DbCommand.ExecuteReader(System.Data.CommandBehavior)"/>  with defaul behavior set for the reader.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public static SafeDataReader ExecuteSafeReader(this SqlCommand command)
        {
            // SafeDataReader returns default values instead of throwing when its typed getters
            // meet DBNull.
            return new SafeDataReader(command.ExecuteReader());
        }


        /// <summary>
        /// Safe implementation to see  <see cref="DbCommand.ExecuteReader(System.Data.CommandBehavior)"/>
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="commandBehavior">The command behavior.</param>
        /// <returns></returns>
        public static SafeDataReader ExecuteSafeReader(this SqlCommand command, CommandBehavior commandBehavior)
        {
            return new SafeDataReader(command.ExecuteReader(commandBehavior));
        }

        /// <summary>
        /// Creates a new SqlCommand in StoredProcedure Mode.
        /// </summary>
        /// <param name="connection">The connection on which the command is created.</param>
        /// <param name="commandName">The commands name.</param>
        /// <returns></returns>
        public static SqlCommand GetStoredProcedureCommand(this SqlConnection connection, string commandName)
        {
            // Same result as CreateCommand(connection, name). Both give a stored procedure
            // command.
            var command = connection.CreateCommand();
            command.CommandText = commandName;
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }
    }
}
