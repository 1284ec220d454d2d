/*
 * Registers a new file node through TreeNode_CreatePartialFileEntry and reports the creation time
 * that the database assigned. The constructor builds the nine parameters once, eight inputs and
 * one DateTime output. Execute fills the inputs, runs the procedure and then reads the output
 * back, so the same instance can be run again for another file.
 */
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_CreatePartialFileEntry : SqlCommand
    {
        private SqlParameter treeNodeIdParameter;

        private SqlParameter parentTreeNodeIdParameter;

        private SqlParameter nameParameter;

        private SqlParameter descriptionParameter;

        private SqlParameter creatorId;

        private SqlParameter fileTypeIdParameter;

        private SqlParameter fileSizeParameter;

        private SqlParameter fileExtensionParameter;

        private SqlParameter newCreatedAtParameter;

        public TreeNode_CreatePartialFileEntry(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_CreatePartialFileEntry";
            CommandType = CommandType.StoredProcedure;

            treeNodeIdParameter = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
            parentTreeNodeIdParameter = Parameters.Add("ParentTreeNodeId", SqlType.UniqueIdentifier);
            // The declared sizes bound the text inputs: the name is up to 255 characters, the
            // description up to 1024 and the extension up to 50.
            nameParameter = Parameters.Add("Name", SqlType.NVarChar, 255);
            descriptionParameter = Parameters.Add("Description", SqlType.NVarChar, 1024);
            this.creatorId = Parameters.Add("CreatorId", SqlType.BigInt);
            fileTypeIdParameter = Parameters.Add("FileTypeId", SqlType.Int);
            fileSizeParameter = Parameters.Add("FileSize", SqlType.BigInt);
            fileExtensionParameter = Parameters.Add("FileExtension", SqlType.NVarChar, 50);

            // Return parameters
            newCreatedAtParameter = Parameters.Add("NewCreatedAt", SqlType.DateTime);
            newCreatedAtParameter.Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Name, description and extension must not be null, but an empty string passes through
        /// unchanged. The file type enum is sent as its integer value.
        /// </summary>
        public void Execute(Guid treeNodeId, Guid parentTreeNodeId, string name, string description, long creatorId,
            FileType fileType, long fileSize, string fileExtension, out DateTime newCreatedAt)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            if (fileExtension == null)
            {
                throw new ArgumentNullException("fileExtension");
            }

            treeNodeIdParameter.Value = treeNodeId;
            parentTreeNodeIdParameter.Value = parentTreeNodeId;
            nameParameter.Value = name;
            descriptionParameter.Value = description;
            this.creatorId.Value = creatorId;
            fileTypeIdParameter.Value = (int)fileType;
            fileSizeParameter.Value = fileSize;
            fileExtensionParameter.Value = fileExtension;

            ExecuteNonQuery();

            // This is read only after ExecuteNonQuery, because output values are filled when the
            // procedure runs. A null output makes the cast throw.
            newCreatedAt = (DateTime)newCreatedAtParameter.Value;
        }
    }
}
