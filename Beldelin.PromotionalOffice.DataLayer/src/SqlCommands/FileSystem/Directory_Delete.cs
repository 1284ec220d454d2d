/*
 * Prepares the Directory_Delete stored procedure with a single DirectoryId parameter. There is no
 * Execute wrapper, so the caller sets DirectoryId and runs the command through the inherited
 * SqlCommand execute methods.
 */
using System;
using Devart.Data.SqlServer;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    /// <summary>
    /// Deletes a directory
    /// </summary>
    public class Directory_Delete : SqlCommand
    {
        private readonly SqlParameter directoryId;

        public Directory_Delete(SqlConnection connection)
        {
            this.Connection = connection;
            CommandText = "Directory_Delete";
            CommandType = CommandType.StoredProcedure;
            this.directoryId = Parameters.Add("DirectoryId", SqlType.UniqueIdentifier);
        }

        public Guid DirectoryId
        {
            // Reading this before a value is set unboxes a null Value and throws, so set it first.
            get { return (Guid)directoryId.Value; }
            set { directoryId.Value = value; }
        }
    }
}
