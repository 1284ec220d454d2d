/*
 * Wraps the stored procedure FileSystem_File_CreatePartialFile. The caller sets FileId and
 * CreatorId, then calls Execute. Execute runs the procedure as a non-query and returns the
 * affected-row count the provider reports.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class CreatePartialFile : SqlCommand
    {
        private readonly SqlParameter fileId;
        private readonly SqlParameter creatorId;
        private readonly SqlParameter newCreatedAt;
        private readonly SqlParameter newTimestamp;

        public CreatePartialFile(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "FileSystem_File_CreatePartialFile";
            CommandType = CommandType.StoredProcedure;

            fileId = Parameters.Add("FileId", SqlType.UniqueIdentifier);
            creatorId = Parameters.Add("CreatorId", SqlType.Int);
            newCreatedAt = Parameters.Add("NewCreatedAt", SqlType.DateTime);
            newCreatedAt.Direction = ParameterDirection.Output;
            newTimestamp = Parameters.Add("NewTimestamp", SqlType.Timestamp);
            newTimestamp.Direction = ParameterDirection.Output;

            // The timestamp output gets an 8-byte buffer before execution, the size of a SQL
            // Server timestamp value.
            newTimestamp.Value = new Byte[8];
            // These defaults give both getters a value before any setter runs. Reading CreatorId
            // or FileId on a fresh command unboxes 0 and Guid.Empty instead of failing on a null
            // Value.
            creatorId.Value = 0L;
            FileId = Guid.Empty;
        }

        public Int64 CreatorId
        {
            get { return (Int64)creatorId.Value; }
            set { creatorId.Value = value; }
        }

        public Guid FileId
        {
            get { return (Guid)fileId.Value; }
            set { fileId.Value = value; }
        }

        public int Execute()
        {
            return ExecuteNonQuery();
        }
    }
}
