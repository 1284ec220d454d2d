/*
 * Looks up supplier ids for supplier names through the CSLA data portal, filling the caller's
 * dictionary, which is keyed by name. Execute rethrows the business exception wrapped in a
 * DataPortalException. DataPortal_Execute sends all names in one call to a stored procedure and
 * copies each returned id into the matching entry. Names without a match keep their incoming
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// GetSupplierIdsCommand
    /// </summary>
    [Serializable]
    internal class GetSupplierIdsCommand : POCommandBase<GetSupplierIdsCommand>
    {
        private GetSupplierIdsCommand(Dictionary<string, long?> supplierNameList)
        {
            Result = supplierNameList;
        }

        public static Dictionary<string, long?> Execute(Dictionary<string, long?> supplierNameList)
        {
            try
            {
                var result = DataPortal.Execute<GetSupplierIdsCommand>(new GetSupplierIdsCommand(supplierNameList));
                return result.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public Dictionary<string, long?> Result { get; set; }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "CSLA_Supplier_SelectSupplierIds";
                    var sb = new StringBuilder();
                    // All names are joined into one string of single-quoted, comma-separated
                    // values, with quotes inside a name doubled; e.g. the keys A and O'B give
                    // 'A','O''B'. An empty dictionary sends an empty string.
                    foreach (var keyPair in Result)
                    {
                        if (sb.Length == 0)
                        {
                            sb.AppendFormat("'{0}'", keyPair.Key.Replace("\'", "\'\'"));
                        }
                        else
                        {
                            sb.AppendFormat(",'{0}'", keyPair.Key.Replace("\'", "\'\'"));
                        }
                    }
                    
                    cmd.Parameters.Add("SupplierNames", SqlType.VarChar).Value = sb.ToString();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // The procedure's first column is matched against the name keys, and
                            // its second column holds the id.
                            string supplierNumber = dr.GetString(0);
                            long supplierId = dr.GetInt64(1);
                            // Ids of 0 and names that are not keys are skipped; a name returned
                            // more than once ends up with the last id read.
                            if (Result.ContainsKey(supplierNumber) && supplierId != 0)
                            {
                                Result[supplierNumber] = supplierId;
                            }
                        }
                    }
                }
            }
        }
    }
}
