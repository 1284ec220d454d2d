/*
 * Moves the LinkCustomerBranch rows of a list of customers from a source branch to a target branch
 * in one SQL batch. The batch first deletes those customers' existing links to the target branch,
 * so the following UPDATE cannot leave a customer linked to that branch twice. It then rewrites
 * their links to the source branch as links to the target. Execute always goes through the CSLA
 * data portal.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Serialization;
using Microsoft.Practices.ObjectBuilder2;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    public class ReplaceBrachesForCustomerCommand : CommandBase<ReplaceBrachesForCustomerCommand>
    {
        private readonly long _sourceBranchId;
        private readonly long _targetBranchId;

        private readonly List<long> _customerIdList;

        private ReplaceBrachesForCustomerCommand(List<long> customerIdList, long sourceBranchId, long targetBranchId)
        {
            _customerIdList = customerIdList;
            _sourceBranchId = sourceBranchId;
            _targetBranchId = targetBranchId;
        }

        protected override void DataPortal_Execute()
        {
            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // The customer ids are joined with commas and spliced into both IN lists as
                    // text, so 3, 5 and 8 become IN (3,5,8). An empty list leaves IN (), which SQL
                    // Server rejects.
                    cmd.CommandText = @"
DELETE FROM [LinkCustomerBranch] 
WHERE 
	[LinkCustomerBranch].[BranchId] = @newBranchId AND 
	[LinkCustomerBranch].[CustomerId] IN (@customerIdString)

-- Verlinkungen updaten
UPDATE [LinkCustomerBranch]
SET
	[BranchId] = @newBranchId
WHERE
	[LinkCustomerBranch].[BranchId] = @oldBranchId AND
	[LinkCustomerBranch].[CustomerId] IN (@customerIdString)".Replace("@customerIdString", _customerIdList.JoinStrings(","));

                    // If source and target are equal, the DELETE removes the very links the UPDATE
                    // would touch, so those customers end up without that branch.
                    cmd.Parameters.Add("oldBranchId", Devart.Data.SqlServer.SqlType.BigInt).Value = _sourceBranchId;
                    cmd.Parameters.Add("newBranchId", Devart.Data.SqlServer.SqlType.BigInt).Value = _targetBranchId;

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }

        public static void Execute(List<long> customerIdList, long sourceBranchId, long targetBranchId)
        {
            DataPortal.Execute(new ReplaceBrachesForCustomerCommand(customerIdList, sourceBranchId, targetBranchId));
        }
    }
}
