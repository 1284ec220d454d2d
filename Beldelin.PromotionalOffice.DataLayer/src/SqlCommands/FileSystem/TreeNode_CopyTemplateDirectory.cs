/*
 * Runs TreeNode_CopyTemplateDirectory for a business entity, given by reference type and id, and
 * returns the new tree node id from an output parameter.
 */
using Devart.Data.SqlServer;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_CopyTemplateDirectory : SqlCommand
    {
        private SqlParameter businessEntityType;

        private SqlParameter businessEntityId;

        private SqlParameter newTreeNodeId;

        public TreeNode_CopyTemplateDirectory(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_CopyTemplateDirectory";
            CommandType = CommandType.StoredProcedure;

            businessEntityType = Parameters.Add("BusinessEntityType", SqlType.Int);
            businessEntityId = Parameters.Add("BusinessEntityId", SqlType.BigInt);

            newTreeNodeId = Parameters.Add("NewTreeNodeId", SqlType.UniqueIdentifier);
            newTreeNodeId.Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// The output parameter is filled only once ExecuteNonQuery has run, so it is read
        /// afterwards. If the procedure leaves it null, the Guid cast throws.
        /// </summary>
        public Guid Execute(Common.PrimaryReferenceType primaryReferenceType, long businessEntityId)
        {
            this.businessEntityId.Value = businessEntityId;
            this.businessEntityType.Value = primaryReferenceType;

            ExecuteNonQuery();
            return (Guid)this.newTreeNodeId.Value;
        }
    }
}
