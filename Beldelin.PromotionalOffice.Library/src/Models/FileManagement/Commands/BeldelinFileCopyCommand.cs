/*
 * Copies the file-system entries attached to one primary reference to another by calling the
 * CSLA_BeldelinFileSystem_Copy stored procedure. The constructor captures the source and target
 * type and id pairs, and DataPortal_Execute passes them unchanged to the procedure in a single
 * call.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.Helpers;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using SqlType = Devart.Data.SqlServer.SqlType;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement.Commands
{
    [Serializable]
    class BeldelinFileCopyCommand : POCommandBase<BeldelinFileCopyCommand>
    {
        private readonly PrimaryReferenceType sourceType;
        private readonly long sourceId;
        private readonly PrimaryReferenceType targetType;
        private readonly long targetId;

        public BeldelinFileCopyCommand(PrimaryReferenceType sourceType, long sourceId, PrimaryReferenceType targetType, long targetId)
        {
            this.sourceType = sourceType;
            this.sourceId = sourceId;
            this.targetType = targetType;
            this.targetId = targetId;
        }

        #region Data Access

        protected override void DataPortal_Execute()
        {
            // If either id is negative, nothing is copied and no connection is opened. Zero ids
            // still reach the procedure.
            if (sourceId < 0 || targetId < 0)
            {
                return;
            }
            using (var ctx = Database.GetConnectionManager())
            {
                // Despite its variable name, this command runs the copy procedure.
                using (var cmdDelete = ctx.Connection.CreateCommand())
                {
                    cmdDelete.CommandType = System.Data.CommandType.StoredProcedure;
                    // The procedure name comes from the StoredProcedures enum member's name.
                    cmdDelete.CommandText = StoredProcedures.CSLA_BeldelinFileSystem_Copy.ToString();


                    // Parameter names are built from the procedure's parameter enum through
                    // SQLParams.CreateParamString. The reference types are sent as their int
                    // values.
                    cmdDelete.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_BeldelinFileSystem_CopyParameter.fromType), (int)sourceType);
                    cmdDelete.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_BeldelinFileSystem_CopyParameter.fromId), sourceId);
                    cmdDelete.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_BeldelinFileSystem_CopyParameter.toType), (int)targetType);
                    cmdDelete.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_BeldelinFileSystem_CopyParameter.toId), targetId);

                    cmdDelete.ExecuteNonQuery();
                }
            }
        }

        #endregion Data Access
    }
}
