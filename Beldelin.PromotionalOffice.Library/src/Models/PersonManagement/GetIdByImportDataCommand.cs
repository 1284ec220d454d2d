/*
 * Looks up the local id of a supplier, customer or article that was imported from a given import
 * source under a given external id. Search rejects a null source, builds the command, and runs it
 * through the CSLA data portal. The constructor loads an ImportInformation whose ImportSourceId
 * and ExternId become the two query parameters. DataPortal_Execute picks the SQL by ImportDataType
 * and stores the first column of the first matching row, or -1 when nothing matches, in the
 * property that Search then returns.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    internal class GetIdByImportDataCommand : CommandBase<GetIdByImportDataCommand>
    {
        #region Private Values

        private static PropertyInfo<ImportInformation> ImportSourceProperty = RegisterProperty(typeof(GetIdByImportDataCommand), new PropertyInfo<ImportInformation>("ImportSource"));

        private static PropertyInfo<String> ExterndIdProperty = RegisterProperty(typeof(GetIdByImportDataCommand), new PropertyInfo<String>("ExterndId"));

        /// <summary>
        /// Holds the looked-up id for every ImportDataType, not only suppliers; it is exposed
        /// through SupplierId.
        /// </summary>
        private static PropertyInfo<Int64> BusinessObjectIdProperty = RegisterProperty(typeof(GetIdByImportDataCommand), new PropertyInfo<Int64>("BusinessObjectId"));

        private static PropertyInfo<ImportDataTypes> ImportDataTypeProperty = RegisterProperty(typeof(GetIdByImportDataCommand), new PropertyInfo<ImportDataTypes>("ImportDataType"));
        #endregion

        #region Cosntructors

        /// <summary>
        /// Runs on the caller's side, so the ImportInformation fetch happens before the data portal
        /// call; Search has already rejected a null importSource, which is dereferenced here.
        /// </summary>
        private GetIdByImportDataCommand(IImportSource importSource, String externId, ImportDataTypes importDataType)
        {
            ImportSource = ImportInformation.Fetch(importSource.Id, externId);
            ImportDataType = importDataType;
        }

        #endregion

        #region Properties

        protected ImportDataTypes ImportDataType
        {
            get { return ReadProperty(ImportDataTypeProperty); }
            set { LoadProperty(ImportDataTypeProperty, value); }
        }

        protected ImportInformation ImportSource
        {
            get { return ReadProperty(ImportSourceProperty); }
            set { LoadProperty(ImportSourceProperty, value); }
        }

        protected Int64 SupplierId
        {
            get { return ReadProperty(BusinessObjectIdProperty); }
            set { LoadProperty(BusinessObjectIdProperty, value); }
        }

        #endregion

        #region DataPortal

        /// <summary>
        /// Needs ImportSource and ImportDataType set by the constructor; it fills SupplierId as its
        /// only output.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (var con = Database.GetConnectionManager())
            using (var cmd = con.Connection.CreateCommand())
            {
                cmd.CommandText = GetQuery();
                cmd.CommandType = CommandType.Text;
                // Both parameters come from the fetched ImportInformation rather than from the raw
                // Search arguments.
                cmd.Parameters.Add("@ImportSourceId", Devart.Data.SqlServer.SqlType.Int).Value = ImportSource.ImportSourceId;
                cmd.Parameters.Add("@ExternId", Devart.Data.SqlServer.SqlType.NVarChar, 75).Value = ImportSource.ExternId;


                using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    // Only the first row is read, so if several rows share the source and external
                    // id, whichever row the database returns first wins.
                    if (dr.Read())
                    {
                        SupplierId = dr.GetInt64(0);
                    }
                    else
                    {
                        // -1 is the not-found result that Search hands back to its caller.
                        SupplierId = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Each query selects one id column filtered by the same two parameters, so the parameter
        /// binding in DataPortal_Execute serves all three. Any other ImportDataTypes value throws
        /// before the database is queried.
        /// </summary>
        private string GetQuery()
        {
            switch (ImportDataType)
            {
                case ImportDataTypes.Supplier:
                    return "Select SupplierId from Supplier where ImportSourceId = @ImportSourceId AND ExternId = @ExternId";
                case ImportDataTypes.Customer:
                    return "Select CustomerId from Customer where ImportSourceId = @ImportSourceId AND ExternId = @ExternId";
                case ImportDataTypes.Product:
                    return "Select ArticleId from Article where ImportSourceId = @ImportSourceId AND ExternId = @ExternId";
                default:
                    throw new InvalidOperationException();
            }
        }



        #endregion

        #region Static Method

        /// <summary>
        /// Example: Search(source, "A-17", ImportDataTypes.Customer) returns the CustomerId whose
        /// row has that source and external id, or -1.
        /// </summary>
        public static Int64 Search(IImportSource importSource, String externId,ImportDataTypes importDataType)
        {
            if (importSource == null)
            {
                throw new InvalidOperationException("ImportSource and ExternId must be set to valid values.");
            }
            // The result is read from the command object that DataPortal.Execute returns, not from
            // the instance passed in.
            var cmd = DataPortal.Execute(new GetIdByImportDataCommand(importSource, externId,importDataType));
            return cmd.SupplierId;
        }
        #endregion
    }
}
