/*
 * Records a supplier's import source and external id in the database through a CSLA command
 * object. SetImportData builds the command and passes it to DataPortal.Execute, which runs
 * DataPortal_Execute. That method calls the stored procedure CSLA_Supplier_SetImportData with the
 * three captured fields. SetImportSource takes the source as a string and hands the work to a
 * separate command instead.
 */
using System;
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.Commands;
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    class SetSupplierImportDataCommand : CommandBase<SetSupplierImportDataCommand>
    {
        #region Factory Methods

        private long supplierId;
        private int importSource;
        private string externId;

        private SetSupplierImportDataCommand() { }

        /// <summary>
        /// Only externId is checked explicitly. The source object is reduced to its integer Id, so
        /// just that number travels with the serializable command.
        /// </summary>
        private SetSupplierImportDataCommand(long supplierId, IImportSource importSource, string externId)
        {
            if (externId == null) throw new ArgumentNullException("externId");
            this.supplierId = supplierId;
            this.importSource = importSource.Id;
            this.externId = externId;
        }

        public static void SetImportData(
            long supplierId,
            IImportSource importSource,
            string externId)
        {
            var cmd = new SetSupplierImportDataCommand(supplierId, importSource, externId);
            // Execute runs DataPortal_Execute, on the server side if the data portal is configured
            // remotely; nothing is returned to the caller.
            DataPortal.Execute(cmd);
        }

        protected override void DataPortal_Execute()
        {
            // Both the connection manager and the command are disposed when the procedure
            // finishes, including when ExecuteNonQuery throws.
            using (var mgr = Database.GetConnectionManager())
            using (var cm = mgr.Connection.CreateCommand())
            {
                cm.CommandText = "CSLA_Supplier_SetImportData";
                cm.CommandType = CommandType.StoredProcedure;

                cm.Parameters.AddWithValue("@SupplierId", supplierId);
                cm.Parameters.AddWithValue("@ImportSourceId", importSource);
                cm.Parameters.AddWithValue("@ExternId", externId);

                cm.ExecuteNonQuery();
            }
        }
        #endregion

        
        public static void SetImportSource(long supplierId, string importSource, string externalId)
        {
            SetImportSourceCommand.ChangeSupplierImportSource(supplierId, importSource, externalId);
        }
    }
}
