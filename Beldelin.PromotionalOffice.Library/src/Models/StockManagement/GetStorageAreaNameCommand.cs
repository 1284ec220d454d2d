/*
 * Looks up the name of one storage area by its id with a parameterized SQL query run through the
 * CSLA data portal, and exposes that name as Result. Result is never null: it starts empty, a null
 * assignment becomes empty, and it stays empty when no row matches.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Text;
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
    using Beldelin.PromotionalOffice.DataLayer;
    using System.Data;

    [Serializable]
    internal class GetStorageAreaNameCommand : POCommandBase<GetStorageAreaNameCommand>
    {
        private readonly long storageAreaId;
        private string result = String.Empty;

        public GetStorageAreaNameCommand(long storageAreaId)
        {
            this.storageAreaId = storageAreaId;
        }

        public string Result
        {
            get
            {
                return this.result;
            }

            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                this.result = value;
            }
        }

        protected override void DataPortal_Execute()
        {
            // The connection manager, command and reader are each disposed by their using blocks,
            // whether the query finishes or throws.
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandText = "SELECT [Name] FROM [StorageArea] WHERE [StorageAreaId] = @StorageAreaId";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("StorageAreaId", this.storageAreaId);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // If several rows match, the loop keeps the last name read; a DBNull name
                        // comes back from SafeDataReader as an empty string.
                        while (dr.Read())
                        {
                            this.Result = dr.GetString(0);
                        }
                    }
                }
            }
        }
    }
}
