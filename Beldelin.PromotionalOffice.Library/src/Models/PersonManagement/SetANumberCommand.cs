/*
 * Writes one value into the PromotionalContentANumber column of a single supplier row, as a
 * command that runs through the data portal.
 */
using System;
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    internal class SetANumberCommand : CommandBase<SetANumberCommand>
    {
        private readonly long supId;
        private readonly string aNumber;

        public SetANumberCommand(long supplierId, string aNumber)
        {
            this.supId = supplierId;
            this.aNumber = aNumber;
        }

        protected override void DataPortal_Execute()
        {
            using (var cmgr = Database.GetConnectionManager())
            {
                using (var cmdexec = cmgr.CreateCommand())
                {
                    cmdexec.CommandText = @"UPDATE Supplier SET [PromotionalContentANumber] = @ANumber WHERE SupplierId = @SupId";
                    cmdexec.CommandType = CommandType.Text;

                    cmdexec.Parameters.AddWithValue("@ANumber", aNumber);
                    cmdexec.Parameters.AddWithValue("@SupId", supId);

                    // Throws unless exactly one row was updated. An unknown supplier id fails, and
                    // so does an id that matches several rows.
                    if (cmdexec.ExecuteNonQuery() != 1) { throw new Exception("Error while Import"); }
                }
            }
        }
    }
}
