/*
 * Renames a directory through the Directory_Update procedure. The caller sets DirectoryId,
 * DirectoryName and the Timestamp it last read, for example from Directory_GetById. It then runs
 * the command with the inherited execute methods and reads NewTimestamp and NewUpdatedAt from the
 * output parameters.
 */
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.CodeDom.Compiler;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class Directory_Update : SqlCommand
    {
        private readonly SqlParameter directoryId;
        private readonly SqlParameter name;
        private readonly SqlParameter timestamp;
        private readonly SqlParameter newTimestamp;
        private readonly SqlParameter newUpdatedAt;

        public Directory_Update(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "Directory_Update";
            CommandType = CommandType.StoredProcedure;

            directoryId = Parameters.Add("DirectoryId", SqlType.UniqueIdentifier);
            name = Parameters.Add("Name", SqlType.NVarChar, 255);
            // The incoming timestamp is sent to the procedure along with the new name, so callers
            // must carry the value from their last read.
            timestamp = Parameters.Add("Timestamp", SqlType.Timestamp);

            newTimestamp = Parameters.Add("NewTimestamp", SqlType.Timestamp);
            newTimestamp.Direction = ParameterDirection.Output;

            newUpdatedAt = Parameters.Add("NewUpdatedAt", SqlType.DateTime);
            newUpdatedAt.Direction = ParameterDirection.Output;

        }

        public Guid DirectoryId
        {
            get { return (Guid)this.directoryId.Value; }
            set { this.directoryId.Value = value; }
        }

        public string DirectoryName
        {
            get { return (string)name.Value; }
            set { name.Value = value; }
        }

        public byte[] Timestamp
        {
            get { return (byte[])this.timestamp.Value; }
            set { this.timestamp.Value = value; }
        }

        public byte[] NewTimestamp
        {
            // Read this only after execution. Before that, Value is unset: this property returns
            // null and the NewUpdatedAt cast throws.
            get { return (byte[])this.newTimestamp.Value; }
        }

        public Csla.SmartDate NewUpdatedAt
        {
            // Wraps the output DateTime in a new SmartDate on every read.
            get { return new Csla.SmartDate((DateTime)this.newUpdatedAt.Value); }
        }
    }
}
