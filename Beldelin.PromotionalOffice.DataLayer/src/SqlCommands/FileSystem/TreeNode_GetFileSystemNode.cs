/*
 * Finds the directory attached to a business entity. TreeNode_GetFileSystemNode returns a
 * directory id, which is then loaded with Directory_GetById on the same connection.
 */
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using System;
using System.Data;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_GetFileSystemNode : SqlCommand
    {
        private SqlParameter primaryReferenceTypeParameter;

        private SqlParameter idParameter;

        /// <summary>
        /// Kept so that the follow-up Directory_GetById command can be created on this command's
        /// connection.
        /// </summary>
        private SqlConnection connection;

        public TreeNode_GetFileSystemNode(SqlConnection connection)
        {
            Connection = connection;
            this.connection = connection;
            CommandText = "TreeNode_GetFileSystemNode";
            CommandType = CommandType.StoredProcedure;

            this.primaryReferenceTypeParameter = Parameters.Add("PrimaryReferenceType", SqlType.Int);
            this.idParameter = Parameters.Add("Id", SqlType.BigInt);
        }

        /// <summary>
        /// Returns null in three cases: the scalar is not a Guid, such as DBNull, or there is no
        /// row at all, or a SqlException is raised anywhere in the try block, including inside the
        /// directory lookup. Because of this, callers cannot tell a missing directory from a
        /// database error.
        /// </summary>
        public IDirectoryInfo Execute(PrimaryReferenceType primaryReferenceType, Int64 businessEntityId)
        {
            this.primaryReferenceTypeParameter.Value = primaryReferenceType;
            this.idParameter.Value = businessEntityId;

            try
            {
                object scalar = this.ExecuteScalar();
                IDirectoryInfo filesystemNode = null;
                if (scalar is Guid)
                {
                    Guid directoryId = (Guid)scalar;
                    using (Directory_GetById directoryGetById = new Directory_GetById(this.connection))
                    {
                        filesystemNode = directoryGetById.Execute(directoryId);
                    }
                }

                return filesystemNode;
            }
            catch (SqlException)
            {
                return null;
            }
        }
    }
}
