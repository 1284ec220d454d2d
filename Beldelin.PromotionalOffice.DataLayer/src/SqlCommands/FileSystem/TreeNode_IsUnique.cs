/*
 * Wraps TreeNode_IsUnique, which checks a name under a parent node and reports the result in a bit
 * output parameter. Callers set the inputs through the properties and run the command themselves.
 */
using System;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_IsUnique : SqlCommand
    {
        private SqlParameter treeNodeId;

        private SqlParameter nodeName;

        private SqlParameter isUnique;

        public TreeNode_IsUnique(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_IsUnique";
            CommandType = CommandType.StoredProcedure;

            this.treeNodeId = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
            this.nodeName = Parameters.Add("NodeName", SqlType.NVarChar, 255);

            this.isUnique = Parameters.Add("IsUnique", SqlType.Bit);
            this.isUnique.Direction = ParameterDirection.Output;
            this.isUnique.Value = 0;
        }

        public Guid ParentTreeNodeId
        {
            get { return (Guid)this.treeNodeId.Value; }
            set { this.treeNodeId.Value = value; ; }
        }

        public string FolderName
        {
            get { return (string)this.nodeName.Value; }
            set { this.nodeName.Value = value; }
        }

        /// <summary>
        /// This value means something only after the command has run. Until then, the parameter
        /// holds the integer 0 set in the constructor, which the bool unboxing does not accept.
        /// </summary>
        public bool IsUnique
        {
            get { return (bool)this.isUnique.Value; }
        }
    }
}
