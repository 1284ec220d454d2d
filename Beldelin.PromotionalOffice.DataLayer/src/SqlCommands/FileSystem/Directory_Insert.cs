/*
 * Creates a directory row through the Directory_Insert procedure. Execute copies the caller's id,
 * parent id, name, description and creator into input parameters and runs the procedure as a
 * non-query. It then hands back the creation time and timestamp that the procedure writes to its
 * output parameters. The caller supplies the new node's Guid, because this command generates none.
 */
using System;
using System.Data;
using Csla;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class Directory_Insert : SqlCommand
    {
        private readonly SqlParameter folderIdParameter;
        private readonly SqlParameter parentFolderIdParameter;
        private readonly SqlParameter folderNameParameter;
        private readonly SqlParameter newCreatedAtParameter;
        private readonly SqlParameter newTimestampParameter;
        private readonly SqlParameter creatorIdParameter;
        private readonly SqlParameter descriptionParameter;

        public Directory_Insert(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "Directory_Insert";
            CommandType = CommandType.StoredProcedure;

            folderIdParameter = Parameters.Add("FolderId", SqlType.UniqueIdentifier);
            parentFolderIdParameter = Parameters.Add("ParentFolderId", SqlType.UniqueIdentifier);
            // The sizes cap the declared lengths: 255 characters for the name, the same as in
            // Directory_Update, and 1024 for the description.
            folderNameParameter = Parameters.Add("FolderName", SqlType.NVarChar, 255);
            newCreatedAtParameter = Parameters.Add("NewCreatedAt", SqlType.DateTime);
            newTimestampParameter = Parameters.Add("NewTimestamp", SqlType.Timestamp);
            creatorIdParameter = Parameters.Add("CreatorId", SqlType.BigInt);
            descriptionParameter = Parameters.Add("Description", SqlType.NVarChar, 1024);

            newCreatedAtParameter.Direction = ParameterDirection.Output;
            newTimestampParameter.Direction = ParameterDirection.Output;
        }

        public void Execute(Guid treeNodeId, Guid parentTreeNodeId, string name, string description, Int64 creatorId, out DateTime newCreatedAt, out byte[] newTimestamp)
        {
            folderIdParameter.Value = treeNodeId;
            descriptionParameter.Value = description;
            creatorIdParameter.Value = creatorId;
            parentFolderIdParameter.Value = parentTreeNodeId;
            folderNameParameter.Value = name;

            ExecuteNonQuery();

            // Outputs are read only after ExecuteNonQuery returns. If the procedure leaves either
            // one unset, these casts throw instead of returning defaults.
            newCreatedAt = (DateTime)newCreatedAtParameter.Value;
            newTimestamp = (byte[])newTimestampParameter.Value;
        }
    }
}
