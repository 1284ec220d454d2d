/*
 * Asks the Directory_Exists procedure whether a directory id is present. The caller sets
 * DirectoryId, executes the command through the inherited methods, then reads the bit output
 * parameter.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class Directory_Exists : SqlCommand
    {
        private readonly SqlParameter directoryId;
        private readonly SqlParameter directoryExists;

        public Directory_Exists(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "Directory_Exists";
            CommandType = CommandType.StoredProcedure;

            directoryId = Parameters.Add("DirectoryId", SqlType.UniqueIdentifier);

            directoryExists = Parameters.Add("DirectoryExists", SqlType.Bit);
            directoryExists.Direction = ParameterDirection.Output;
        }

        public Guid DirectoryId
        {
            get { return (Guid)directoryId.Value; }
            set { directoryId.Value = value; }
        }

        public bool DirectoryExists
        {
            // Valid only after execution; before that the output Value is unset and the cast to
            // bool fails.
            get { return (bool)directoryExists.Value; }
        }
    }
}
