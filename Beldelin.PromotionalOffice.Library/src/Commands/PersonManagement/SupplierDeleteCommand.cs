/*
 * Resets the base flag, extern id and import source on suppliers whose ids are in a given list and
 * whose creditor number is 0, and reports how many rows changed. Callers use the static Execute.
 * It returns 0 for an empty list without touching the database. Otherwise it sends the command
 * through the data portal and reads affectedRows from the returned instance.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Csla;
using Microsoft.Practices.ObjectBuilder2;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    class SupplierDeleteCommand : CommandBase<SupplierDeleteCommand>
    {
        private readonly List<long> supplierIds;
        /// <summary>
        /// Set from ExecuteNonQuery and read only by Execute.
        /// </summary>
        private long affectedRows;

        public SupplierDeleteCommand(List<long> supplierIds)
        {
            this.supplierIds = supplierIds;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"
UPDATE [Supplier] 
SET 
	[IsBase] = 0,
	[ExternId] = N'',
	[ImportSourceId] = 0 
WHERE 
		[Supplier].[SupplierId] IN (@SupplierId)
	AND 
		[Supplier].[CreditorNumber] = 0";
                    // The ids are joined with commas and pasted into the IN clause as text,
                    // because one parameter cannot hold a list; for example [3, 8] gives "IN
                    // (3,8)".
                    var supplierIdsString = supplierIds.JoinStrings(",");
                    cmd.CommandText = cmd.CommandText.Replace("@SupplierId", supplierIdsString);

                    try
                    {
                        this.affectedRows = cmd.ExecuteNonQuery();
                    }
                    catch (Csla.Server.DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }

        public static long Execute(List<long> supplierIds)
        {
            // An empty list would produce "IN ()", which is not valid SQL, so it is answered here
            // with 0.
            if (supplierIds.Count == 0)
            {
                return 0;
            }
            SupplierDeleteCommand cmd = new SupplierDeleteCommand(supplierIds);
            // The data portal returns the executed command, so the count must be read from this
            // returned instance.
            cmd = DataPortal.Execute(cmd);
            return cmd.affectedRows;
        }
    }
}
