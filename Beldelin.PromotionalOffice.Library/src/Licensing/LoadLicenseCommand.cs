/*
 * Reads the stored license for one database through the CSLA data portal. LoadLicense creates the
 * command with the database id, and the data portal runs DataPortal_Execute, which reads the
 * license bytes, deserializes them into a PromotionalOfficeLicense and records whether the XML
 * signature validates. Result then carries the license back to the caller.
 */
namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System;
    using System.Data;
    using System.Xml;
    using System.Xml.Serialization;

    using Csla;
    using Csla.Data;

    using Beldelin.PromotionalOffice.Common.Licensing;
    using Beldelin.PromotionalOffice.DataLayer;

    [Serializable]
    internal class LoadLicenseCommand : CommandBase<LoadLicenseCommand>
    {
        /// <summary>
        /// LoadProperty in the private setter sets the value without running rules or authorization
        /// checks, and ReadProperty reads it without authorization checks.
        /// </summary>
        private static readonly PropertyInfo<Guid> PromotionalOfficeDatabaeIdProperty = RegisterProperty<Guid>(typeof(LoadLicenseCommand), new PropertyInfo<Guid>("PromotionalOfficeDatabaseId"));

        public Guid PromotionalOfficeDatabaseId
        {
            get { return this.ReadProperty(PromotionalOfficeDatabaeIdProperty); }
            private set { LoadProperty(PromotionalOfficeDatabaeIdProperty, value); }
        }

        private static readonly PropertyInfo<PromotionalOfficeLicense> LicensePropertyProperty = RegisterProperty<PromotionalOfficeLicense>(typeof(LoadLicenseCommand), new PropertyInfo<PromotionalOfficeLicense>("Result"));

        public PromotionalOfficeLicense Result
        {
            get { return this.ReadProperty(LicensePropertyProperty); }
            private set { LoadProperty(LicensePropertyProperty, value); }
        }

        /// <summary>
        /// Both constructors are private, so instances come only from LoadLicense.
        /// </summary>
        private LoadLicenseCommand()
        {
            // COI's create through methods
        }

        /// <summary>
        /// The finally block disposes the reader, the command and the connection manager in reverse
        /// order of creation, even when no row is found or deserialization throws.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager = null;
            Devart.Data.SqlServer.SqlCommand command = null;
            SafeDataReader safeDataReader = null;

            try
            {
                connectionManager = Database.GetConnectionManager(new PromotionalOfficeRepositoryContext(PromotionalOfficeDatabaseId));
                command = connectionManager.CreateCommand();
                command.CommandText = "SELECT LicenseData from PromotionalOfficeLicense";
                // Only the first row is read; SaveLicenseCommand deletes all rows before
                // inserting, which keeps a single row.
                safeDataReader = command.ExecuteSafeReader(CommandBehavior.SingleRow);
                if (!safeDataReader.Read())
                {
                    throw new PromotionalOfficeLicenseException("Licensenotfound");
                }

                // The column value is cast straight to a byte array and parsed into an
                // XmlDocument.
                var binaryLicense = (byte[])safeDataReader.GetValue(0);
                var validator = new LicenseValidator(Beldelin.PromotionalOffice.Common.Licensing.DefaultCertificateStoreSource.Current);
                var licenseDocument = new XmlDocument();
                licenseDocument.Load(binaryLicense);


                var xmlSerializer = new XmlSerializer(typeof(PromotionalOfficeLicense));
                // Deserialization runs before signature validation, so malformed XML throws before
                // ValidSignature is set.
                this.Result = (PromotionalOfficeLicense)xmlSerializer.Deserialize(new XmlNodeReader(licenseDocument));
                // A failed signature check does not throw; it only leaves ValidSignature false.
                this.Result.ValidSignature = validator.Validate(licenseDocument);
            }
            finally
            {
                if (safeDataReader != null)
                {
                    safeDataReader.Dispose();
                }

                if (command != null)
                {
                    command.Dispose();
                }

                if (connectionManager != null)
                {
                    connectionManager.Dispose();
                }
            }
        }

        private LoadLicenseCommand(Guid promotionalOfficeDatabaseId)
        {
            this.PromotionalOfficeDatabaseId = promotionalOfficeDatabaseId;
        }

        /// <summary>
        /// The data portal wraps server-side failures in DataPortalException; rethrowing
        /// BusinessException lets callers see the original exception, such as the license-not-found
        /// one.
        /// </summary>
        internal static PromotionalOfficeLicense LoadLicense(Guid promotionalOfficeDatabaseId)
        {
            try
            {
                var command = DataPortal.Execute(new LoadLicenseCommand(promotionalOfficeDatabaseId));
                return command.Result;
            }
            catch (DataPortalException dataPortalException)
            {
                throw dataPortalException.BusinessException;
            }
        }
    }
}
