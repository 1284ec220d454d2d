/*
 * Sets the general status id of one Tender or one Indent to 2, but only while that record is not
 * closed. The constructor stores the kind and the id. DataPortal_Execute chooses the UPDATE text
 * by kind and runs it with the id as a parameter.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
	class MarkAsPrintedCommand : POCommandBase<MarkAsPrintedCommand>
    {
        private readonly PrimaryReferenceType typeToMarkAsPrinted;
        private readonly long primaryId;

        public MarkAsPrintedCommand(PrimaryReferenceType typeToMarkAsPrinted, long primaryId)
        {
            this.typeToMarkAsPrinted = typeToMarkAsPrinted;
            this.primaryId = primaryId;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    switch (typeToMarkAsPrinted)
                    {
                        case PrimaryReferenceType.Tender:
                            // Because of the IsClosed = 0 condition, a closed record is left
                            // unchanged, and no error is raised when no row matches.
                            cmd.CommandText = "UPDATE [Tender] SET [TenderGeneralStatusId] = 2 where [TenderId] = @primaryId AND [Tender].[IsClosed] = 0";
                            break;
                        case PrimaryReferenceType.Indent:
                            cmd.CommandText = "UPDATE [Indent] SET [IndentGeneralStatusId] = 2 WHERE [IndentId] = @primaryId AND [Indent].[IsClosed] = 0";
                            break;
                        default:
                            // Any other kind throws before the statement is executed.
                            throw new NotImplementedException(string.Format("Undefined to Mark as Printed: {0}", typeToMarkAsPrinted));
                    }
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.AddWithValue("@primaryId", primaryId);
                    cmd.ExecuteNonQuery();
                }

            }
        }
    }
}
