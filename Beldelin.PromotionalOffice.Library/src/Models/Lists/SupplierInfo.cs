/*
 * Read-only snapshot of one supplier built from a single data record. The constructor reads the
 * id, creditor number, name and import source by column position, and the properties return them
 * unchanged. A null reader throws ArgumentNullException.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    /// <summary>Stellt die Informationen eines Lieferanten dar</summary>
    [Serializable]
    public class SupplierInfo : ReadOnlyBase<SupplierInfo>
    {
        private long supplierId = 0;
        private string creditorNumber = string.Empty;
        private string supplierName = string.Empty;
        private string externId = string.Empty;
        private ImportInformation importSourceId = null;

        /// <summary>Erstellt eine neue SupplierInfo</summary>
        internal SupplierInfo(IDataRecord reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Columns are read by ordinal: 0 is the id, 1 the creditor number (an Int64 turned
            // into a string), and 2 the name. Columns 3 and 4 go to ImportInformation.Fetch, with
            // column 4 passed first. An id of long.MaxValue throws InvalidOperationException,
            // which SupplierList.DataPortal_Fetch catches to skip that row.
            supplierId = reader.GetInt64(0);
            if (supplierId == long.MaxValue)
            {
                throw new InvalidOperationException("Was für ein Blödsinn.");
            }
            creditorNumber = reader.GetInt64(1).ToString();
            supplierName = reader.GetString(2);
            importSourceId = ImportInformation.Fetch(reader.GetInt32(4), reader.GetString(3));
        }

        /// <summary>Liefert die Datenbank-ID des Lieferanten</summary>
        public long SupplierId
        {
            get { return supplierId; }
        }

        /// <summary>Liefert die Kreditorennummer des Lieferanten</summary>
        public string CreditorNumber
        {
            get { return creditorNumber; }
        }

        /// <summary>Liefert den Lieferanten-Namen</summary>
        public string SupplierName
        {
            get { return supplierName; }
        }

        /// <summary>Liefert den Import-Provider</summary>
        public ImportInformation ImportSource
        {
            get { return importSourceId; }
        }

        protected override object GetIdValue()
        {
            return supplierId;
        }
    }
}
