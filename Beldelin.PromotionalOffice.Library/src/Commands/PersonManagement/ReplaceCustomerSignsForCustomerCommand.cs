/*
 * Replaces one customer sign by another for a list of customers by rewriting their
 * LinkCustomerCustomerSign rows. A single batch first removes links those customers already have
 * to the target sign, which the rewrite would otherwise duplicate. It then switches their links
 * from the source sign to the target. Unlike the indent commands, Execute has no in-process branch
 * and always calls DataPortal.Execute.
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
    public class ReplaceCustomerSignsForCustomerCommand : CommandBase<ReplaceCustomerSignsForCustomerCommand>
    {
        private readonly long _sourceCustomerSignId;
        private readonly long _targetCustomerSignId;

        private readonly List<long> _customerIdList;

        private ReplaceCustomerSignsForCustomerCommand(List<long> customerIdList, long sourceCustomerSignId, long targetCustomerSignId)
        {
            _customerIdList = customerIdList;
            _sourceCustomerSignId = sourceCustomerSignId;
            _targetCustomerSignId = targetCustomerSignId;
        }

        protected override void DataPortal_Execute()
        {
            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // The comma-joined ids replace both @customerIdString markers before the
                    // command runs, so they are literal SQL text rather than parameters. Ids 4 and
                    // 9 give IN (4,9), while an empty list gives IN (), which is a syntax error in
                    // SQL Server.
                    cmd.CommandText = @"
-- Schon vorhandene verlinkungen, die beim update entstehen würden entfernen
DELETE FROM [LinkCustomerCustomerSign] 
WHERE 
	[LinkCustomerCustomerSign].[CustomerSignId] = @newCustomerSignId AND 
	[LinkCustomerCustomerSign].[CustomerId] IN (@customerIdString)

-- Verlinkungen updaten
UPDATE [LinkCustomerCustomerSign]
SET
	[CustomerSignId] = @newCustomerSignId
WHERE
	[LinkCustomerCustomerSign].[CustomerSignId] = @oldCustomerSignId AND
	[LinkCustomerCustomerSign].[CustomerId] IN (@customerIdString)".Replace("@customerIdString", _customerIdList.JoinStrings(","));

                    // Equal source and target ids make the DELETE drop the links that the UPDATE
                    // would have kept, so those customers lose that sign.
                    cmd.Parameters.Add("oldCustomerSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = _sourceCustomerSignId;
                    cmd.Parameters.Add("newCustomerSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = _targetCustomerSignId;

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

        public static void Execute(List<long> customerIdList, long sourceCustomerSignId, long targetCustomerSignId)
        {
            DataPortal.Execute(new ReplaceCustomerSignsForCustomerCommand(customerIdList, sourceCustomerSignId, targetCustomerSignId));
        }
    }
}
