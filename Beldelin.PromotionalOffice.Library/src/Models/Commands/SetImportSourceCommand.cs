/*
 * Assigns or clears the import source and external id of one article, customer or supplier row. A
 * public static method picks the entity type and builds the command, and the constructor validates
 * the inputs and resolves the source name to an ImportInformation. The CSLA data portal then runs
 * DataPortal_Execute, which gets its SQL from CreateQuery, binds the row id, source id and
 * external id, and stores the update count for the static method to return. Unless the values are
 * being cleared, the SQL first rejects an external id that another row of the same table already
 * uses with the same source.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Commands
{
    using System;
    using System.Data;
    using System.Linq;
    using Csla;
    using Beldelin.PromotionalOffice.DataLayer;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Beldelin.PromotionalOffice.Library.Import;
    using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
    using Beldelin.PromotionalOffice.Library.Properties;
    using SqlCommand = Devart.Data.SqlServer.SqlCommand;
    using SqlConnection = Devart.Data.SqlServer.SqlConnection;
    using SqlDbType = Devart.Data.SqlServer.SqlType;

    [Serializable]
    public class SetImportSourceCommand : CommandBase<SetImportSourceCommand>
    {
        /// <summary>
        /// Each property is registered with its owner type and a string name rather than a lambda;
        /// the accessors use ReadProperty and LoadProperty, which bypass CSLA authorization checks.
        /// </summary>
        private static PropertyInfo<ImportDataTypes> ImportTypeProperty = RegisterProperty(typeof(SetImportSourceCommand), new PropertyInfo<ImportDataTypes>("ImportType"));

        private static PropertyInfo<long> IdProperty = RegisterProperty(typeof(SetImportSourceCommand), new PropertyInfo<long>("Id"));

        private static PropertyInfo<int> RowsAffectedProperty = RegisterProperty(typeof(SetImportSourceCommand), new PropertyInfo<int>("RowsAffected"));

        private static PropertyInfo<ImportInformation> ImportSourceProperty = RegisterProperty(typeof(SetImportSourceCommand), new PropertyInfo<ImportInformation>("ImportSource"));

		#region constructors

        private SetImportSourceCommand() { /* Require use of factory method */ }

        private SetImportSourceCommand(ImportDataTypes importableData, long articleId, string importSource, string externalId)
        {
            // The XOR is true when exactly one value is empty: source "A" with an empty external
            // id throws, while both empty is allowed and means clear.
            var uninitializedParameter = string.IsNullOrEmpty(importSource) ^ string.IsNullOrEmpty(externalId);

            if (uninitializedParameter)
            {
                throw new InvalidOperationException("Invalid values, you need to define both values or none.");
            }

            ImportType = importableData;
            Id = articleId;

            // The source name is resolved to its id here, on the calling side, before the command
            // reaches the data portal.
            var sourceId = ImportSourceEdit.GetImportSource(importSource).Id;

            ImportSource = ImportInformation.Fetch(sourceId, externalId);
		}
		#endregion

		#region properties

		public long Id
        {
            get { return ReadProperty(IdProperty); }
            private set { LoadProperty(IdProperty, value); }
        }

	    public ImportInformation ImportSource
	    {
	        get { return ReadProperty(ImportSourceProperty); }
	        private set { LoadProperty(ImportSourceProperty, value); }
	    }

        private ImportDataTypes ImportType {
			get { return ReadProperty(ImportTypeProperty); }
			set { LoadProperty(ImportTypeProperty, value); }
		}

		private int RowsAffected {
            get { return ReadProperty(RowsAffectedProperty); }
            set { LoadProperty(RowsAffectedProperty, value); }
        }
		#endregion

		#region Methods

		protected override void DataPortal_Execute()
		{
		    using (var cmd = Database.GetConnectionManager())
		    {
		        using (var command = cmd.CreateCommand())
		        {
		            command.CommandText = CreateQuery();

		            // The SQL text uses @id, @importSource and @externId in both the duplicate
		            // check and the UPDATE, so each parameter is bound once and serves both.
		            command.Parameters.Add("@id", SqlDbType.BigInt).Value = Id;
		            command.Parameters.Add("@importSource", SqlDbType.Int).Value = ImportSource.ImportSourceId;
		            command.Parameters.Add("@externId", SqlDbType.NVarChar, 75).Value = ImportSource.ExternId;

		            // The count comes from the UPDATE, so 0 means no row has the given id.
		            RowsAffected = command.ExecuteNonQuery();
		        }
		    }
		}

	    /// <summary>
	    /// Clearing means source id 0 with an empty external id; in that case no duplicate check is
	    /// built, since any number of rows may carry the cleared pair.
	    /// </summary>
	    private bool ShouldClearImportSourceData()
	    {
	        return (ImportSource.ImportSourceId == 0 && string.IsNullOrEmpty(ImportSource.ExternId));
	    }

	    private string CreateQuery() {
			string commaDelimitedColumns = string.Empty;

			// An ImportType outside these three cases leaves the query text empty.
			switch (ImportType) {
				case ImportDataTypes.Product:
					// When another article (with a different ArticleId) already has this source
					// and external id, RAISERROR with severity 17 reports an error to the caller
					// and the ELSE branch's UPDATE is skipped.
					var ifExists = ShouldClearImportSourceData() ? "" : 
                    @"IF EXISTS(SELECT * from Article where ImportSourceId = @importSource and ExternId=@externId AND ArticleId != @id )	
                                RAISERROR(N'Duplicate ExternalId',17,1)";
					
					// ELSE is inserted only when the check exists: with it, the text reads IF
					// EXISTS(...) RAISERROR(...) ELSE UPDATE ...; without it, the text is just the
					// UPDATE.
					commaDelimitedColumns = ifExists + (ifExists.Length > 0 ? " ELSE" : "") + @"
                            UPDATE Article set ImportSourceId = @importSource, ExternId = @externId where ArticleId = @id";
					break;
				case ImportDataTypes.Customer:
					ifExists = ShouldClearImportSourceData() ? "" : 
                    @"IF EXISTS(SELECT * from Customer where ImportSourceId = @importSource and ExternId=@externId AND CustomerId != @id)	
	                            RAISERROR(N'Duplicate ExternalId',17,1)";

					commaDelimitedColumns = ifExists + (ifExists.Length > 0 ? " ELSE " : "") + @"UPDATE Customer set ImportSourceId = @importSource, ExternId = @externId where CustomerId = @id";
					break;
				case ImportDataTypes.Supplier:
					ifExists = ShouldClearImportSourceData() ? "" :
                    @"IF EXISTS(SELECT * from Supplier where ImportSourceId = @importSource and ExternId=@externId AND SupplierId != @id) 	
	                            RAISERROR(N'Duplicate ExternalId',17,1)";

					commaDelimitedColumns = ifExists + (ifExists.Length > 0 ? " ELSE " : "") + @"UPDATE Supplier set ImportSourceId = @importSource, ExternId = @externId where SupplierId = @id";
					break;
			}
			return commaDelimitedColumns;
		}
		#endregion

        #region Static Methods

        public static int ChangeArticleImportSource(long articleId, string importSource, string externalId)
        {
            return ChangeImportSource(ImportDataTypes.Product, articleId, importSource, externalId);
        }

        /// <summary>
        /// DataPortal.Execute returns the command after it has run, which may be a different
        /// instance from the one passed in, so RowsAffected is read from the result.
        /// </summary>
        private static int ChangeImportSource(ImportDataTypes importableData, long articleId, string importSource, string externalId)
        {
            var result = DataPortal.Execute(new SetImportSourceCommand(importableData, articleId, importSource, externalId));

            return result.RowsAffected;
        }

        public static int ChangeSupplierImportSource(long supplierId, string importSource, string externalId)
        {
            return ChangeImportSource(ImportDataTypes.Supplier, supplierId, importSource, externalId);
        }

        public static int ChangeCustomerImportSource(long customerId, string importSource, string externalId)
        {
            return ChangeImportSource(ImportDataTypes.Customer, customerId, importSource, externalId);
        }

        #endregion
    }
}
