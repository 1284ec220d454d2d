/*
 * Stores a signed license document for one database through the CSLA data portal. SaveLicense
 * converts the document to bytes in the constructor, and DataPortal_Execute replaces whatever
 * license rows exist with one new row that holds those bytes and the current local time as created
 * and changed dates.
 */
namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System;
    using System.Xml;

    using Csla;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;

    using Devart.Data.SqlServer;

    [Serializable]
    internal class SaveLicenseCommand : CommandBase<SaveLicenseCommand>
    {
        /// <summary>
        /// The document is held as bytes rather than as an XmlDocument, and these bytes are written
        /// as the LicenseData value.
        /// </summary>
        private readonly byte[] _xmlDocument;

        private static readonly PropertyInfo<Guid> PromotionalOfficeDatabaseIdProperty = RegisterProperty<Guid>(typeof(SaveLicenseCommand), new PropertyInfo<Guid>("PromotionalOfficeDatabaseId"));

        public Guid PromotionalOfficeDatabaseId
        {
            get { return ReadProperty(PromotionalOfficeDatabaseIdProperty); }
            set { LoadProperty(PromotionalOfficeDatabaseIdProperty, value); }
        }

        private SaveLicenseCommand(Guid promotionalOfficeDatabaseId, XmlDocument xmlDocument)
        {
            Guard.IsNotNull(xmlDocument, "xmlDocument");
            this.PromotionalOfficeDatabaseId = promotionalOfficeDatabaseId;
            this._xmlDocument = xmlDocument.ConvertToByteArray();
        }

        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager(new PromotionalOfficeRepositoryContext(PromotionalOfficeDatabaseId)))
            using (var command = connectionManager.CreateCommand())
            {
                // The delete and the insert run in one command text, which leaves only the new row
                // after success; LoadLicenseCommand relies on this by reading a single row.
                command.CommandText =
                    @"
DELETE FROM PromotionalOfficeLicense;
INSERT INTO [dbo].[PromotionalOfficeLicense] ([LicenseData], [DateCreated] ,[DateChanged]) VALUES (@licenseData ,@dateCreated ,@dateChanged)";

                // The parameter is declared as VarBinary with size 8000.
                command.Parameters.Add("@licenseData", SqlType.VarBinary, 8000).Value = this._xmlDocument;
                // The two timestamps come from separate DateTime.Now calls in local time, so they
                // can differ by a few ticks.
                command.Parameters.Add("@dateCreated", SqlType.DateTime).Value = DateTime.Now;
                command.Parameters.Add("@dateChanged", SqlType.DateTime).Value = DateTime.Now;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs synchronously through the data portal; nothing is returned, so success means only
        /// that no exception was thrown.
        /// </summary>
        internal static void SaveLicense(Guid promotionalOfficeDatabaseId, XmlDocument xmlDocument)
        {
            Guard.IsNotNull(xmlDocument);
            var command = new SaveLicenseCommand(promotionalOfficeDatabaseId, xmlDocument);
            DataPortal.Execute(command);
        }
    }
}
