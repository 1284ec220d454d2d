/*
 * Represents one link between an owning record and a source record of one of several lookup kinds,
 * stored as a row in a kind-specific link table. The factory methods create or load a child
 * through the CSLA data portal and record the kind in _sourceType, which later selects the SQL.
 * When the object graph is saved, Child_Insert or Child_DeleteSelf opens a connection and asks a
 * SetCommandText method for the statement that matches _sourceType. It then binds the parent
 * list's TargetId and this item's key.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class ShowDescriptionAssignedItem : DisposableBusinessBase<ShowDescriptionAssignedItem>, IAssignEditLookUpControlId
    {
        /// <summary>
        /// Marking the item as a child in the constructor makes every instance, whether created or
        /// fetched, a child whose persistence runs through its parent rather than its own Save.
        /// </summary>
        private ShowDescriptionAssignedItem()
        { MarkAsChild(); }

        /// <summary>
        /// The public name Id maps to the property registered as Key. Setting it through
        /// SetProperty marks the object dirty, and the value becomes the sourceId bound on insert
        /// and delete.
        /// </summary>
        public long Id
        {
            get { return GetProperty(KeyProperty); }
            set { SetProperty(KeyProperty, value); }
        }

        private static readonly PropertyInfo<long> KeyProperty = RegisterProperty<long>(typeof(ShowDescriptionAssignedItem), new PropertyInfo<long>("Key"));

        /// <summary>
        /// Creates a new, unsaved item whose source kind is fixed here. Passing None still yields
        /// an object, which throws only when it is inserted or deleted.
        /// </summary>
        public static ShowDescriptionAssignedItem CreateNewObject(ShowDescriptionSourceEnum itemType)
        {
            return DataPortal.CreateChild<ShowDescriptionAssignedItem>(itemType);
        }

        /// <summary>
        /// Loads one item from the reader's current row. The caller supplies the kind because
        /// Child_Fetch does not read it from the row.
        /// </summary>
        internal static ShowDescriptionAssignedItem FetchItem(SafeDataReader reader, ShowDescriptionSourceEnum sourceType)
        {
            return DataPortal.FetchChild<ShowDescriptionAssignedItem>(reader, sourceType);
        }

        /// <summary>
        /// Selects the link table for both statements. It is a plain field with no dirty tracking
        /// and is set only in Child_Create and Child_Fetch.
        /// </summary>
        private ShowDescriptionSourceEnum _sourceType;

        /// <summary>
        /// RunLocal lets creation run on the calling side without a data portal round trip, since
        /// it only stores the kind before the base create step.
        /// </summary>
        [RunLocal]
        private void Child_Create(ShowDescriptionSourceEnum itemType)
        {
            _sourceType = itemType;
            base.Child_Create();
        }

        private void Child_Fetch(SafeDataReader reader, ShowDescriptionSourceEnum itemType)
        {
            _sourceType = itemType;
            // LoadProperty sets the key without marking the object dirty. Only column 1 is read,
            // and GetInt64 expects a 64-bit value there; column 0 is not read here.
            LoadProperty(KeyProperty, reader.GetInt64(1));
        }

        private void Child_Insert()
        {
            // TargetId of the owning list supplies the owning record's id. An item outside that
            // list type fails with ParentNotFound before any connection is opened.
            var parent = Parent as ShowDescriptionAssignedList;
            if (parent == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }

            using (ConnectionManager<SqlConnection> ctx = Database.GetConnectionManager())
            {
                // The command is disposed before the connection manager, and both are released
                // even if ExecuteNonQuery throws.
                using (var command = ctx.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;

                    SetCommandTextChildInsert(command);

                    // The statements for every kind use these same two parameter names, so one
                    // binding serves all kinds.
                    command.Parameters.AddWithValue("targetId", parent.TargetId);
                    command.Parameters.AddWithValue("sourceId", ReadProperty(KeyProperty));

                    // The affected-row count is ignored, so an insert skipped by an existence
                    // check completes without error.
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Removes only the link row matching the parent's TargetId and this key; the source record
        /// is left untouched. If no row matches, nothing is deleted and no error is raised.
        /// </summary>
        private void Child_DeleteSelf()
        {
            var parent = Parent as ShowDescriptionAssignedList;
            if (parent == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }

            using (ConnectionManager<SqlConnection> ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;

                    SetCommandTextChildDeleteSelf(command);

                    command.Parameters.AddWithValue("targetId", parent.TargetId);
                    command.Parameters.AddWithValue("sourceId", ReadProperty(KeyProperty));

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Each kind maps to its own link table. TargetId fills the first column, which is a
        /// customer, contact person or supplier id depending on the table, and the key fills the
        /// second.
        /// </summary>
        private void SetCommandTextChildInsert(SqlCommand command)
        {
            switch (_sourceType)
            {
                // None means no kind was chosen, so the failure surfaces at save time rather than
                // at creation.
                case ShowDescriptionSourceEnum.None:
                    throw new InvalidOperationException("SourceNotSet");
                // IF EXISTS turns the insert into a no-op when the source row is absent.
                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    command.CommandText =
                        @"
IF EXISTS (SELECT * FROM [CustomerSelectableInfo] WHERE [CustomerSelectableInfo].[CustomerSelectableInfoId] = @sourceId)
BEGIN 
	INSERT INTO [LinkCustomerSelectableInfo] (
		[CustomerId],
		[CustomerSelectableInfoId]
	) VALUES ( 
		/* CustomerId - bigint */ @targetId,
		/* CustomerSelectableInfoId - bigint */ @sourceId )
END";
                    break;
                // Unlike the guarded cases, this insert runs without checking that the source
                // exists, as do the AdditionalMailingSign and PriceGroupSign cases.
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText =
                        @"
INSERT INTO [LinkContactPersonToSecondaryMailingSign] (
	[ContactPersonId],
	[SecondaryMailingSignId]
) VALUES ( 
	/* ContactPersonId - bigint */ @targetId,
	/* SecondaryMailingSignId - bigint */ @sourceId )";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText =
                        @"
IF EXISTS (SELECT * FROM [SecondaryCustomerSign] WHERE [SecondaryCustomerSign].[SecondaryCustomerSignId] = @sourceId)
BEGIN 
	INSERT INTO [LinkSecondaryCustomerSign] (
		[CustomerId],
		[SecondaryCustomerSignId]
	) VALUES ( 
		/* CustomerId - bigint */ @targetId,
		/* SecondaryCustomerSignId - bigint */ @sourceId )
END";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText =
                        @"
INSERT INTO [LinkContactPersonToAdditionalMailingSign] (
	[ContactPersonId],
	[AdditionalMailingSignId]
) VALUES ( 
	/* ContactPersonId - bigint */ @targetId,
	/* AdditionalMailingSignId - bigint */ @sourceId )";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText =
                        @"
INSERT INTO [Customer_PriceGroupSign] (
	[CustomerId],
	[PriceGroupSignId]
) VALUES ( 
	/* CustomerId - bigint */ @targetId,
	/* PriceGroupSignId - bigint */ @sourceId )";
                    break;
                // Example: with kind Branch, TargetId 17 and Id 5, the row (17, 5) is added to
                // LinkCustomerBranch only if Branch 5 exists; otherwise nothing is written.
                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText =
                        @"
IF EXISTS (SELECT * FROM [Branch] WHERE [Branch].[BranchId] = @sourceId)
BEGIN 
	INSERT INTO [LinkCustomerBranch] (
		[CustomerId],
		[BranchId]
	) VALUES ( 
		/* CustomerId - bigint */ @targetId,
		/* BranchId - bigint */ @sourceId )
END";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText =
                        @"
IF EXISTS (SELECT * FROM [CustomerSign] WHERE [CustomerSign].[CustomerSignId] = @sourceId)
BEGIN 
	INSERT INTO [LinkCustomerCustomerSign] (
		[CustomerId],
		[CustomerSignId]
	) VALUES ( 
		/* CustomerId - bigint */ @targetId,
		/* CustomerSignId - bigint */ @sourceId )
END";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText =
                        @"
IF EXISTS (SELECT * FROM [SupplierSign] WHERE [SupplierSign].[SupplierSignId] = @sourceId)
BEGIN 
	INSERT INTO [LinkSupplierSupplierSign] (
		[SupplierId],
		[SupplierSignId]
	) VALUES ( 
		/* SupplierId - bigint */ @targetId,
		/* SupplierSignId - bigint */ @sourceId )
END";
                    break;
                // Any enum value without a case here fails with its name in the message.
                default:
                    throw new NotImplementedException($"UnknownSourceType:{_sourceType.ToString()}");
            }
        }

        /// <summary>
        /// Uses the same link tables and column pairs as the insert switch, so a row inserted for a
        /// kind is found again by its delete. A kind added to one switch needs a matching case in
        /// the other.
        /// </summary>
        private void SetCommandTextChildDeleteSelf(SqlCommand command)
        {
            switch (_sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new InvalidOperationException("SourceNotSet");
                // Deletes carry no existence check, because deleting an absent link simply affects
                // no rows.
                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkCustomerSelectableInfo]
WHERE
		[CustomerId] = @targetId
	AND
		[CustomerSelectableInfoId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkContactPersonToSecondaryMailingSign]
WHERE
		[ContactPersonId] = @targetId
	AND
		[SecondaryMailingSignId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkSecondaryCustomerSign]
WHERE
		[CustomerId] = @targetId
	AND
		[SecondaryCustomerSignId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkContactPersonToAdditionalMailingSign]
WHERE
		[ContactPersonId] = @targetId
	AND
		[AdditionalMailingSignId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[Customer_PriceGroupSign]
WHERE
		[CustomerId] = @targetId
	AND
		[PriceGroupSignId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkCustomerBranch]
WHERE
		[CustomerId] = @targetId
	AND
		[BranchId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkCustomerCustomerSign]
WHERE
		[CustomerId] = @targetId
	AND
		[CustomerSignId] = @sourceId";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText =
                        @"
DELETE FROM 
	[LinkSupplierSupplierSign]
WHERE
		[SupplierId] = @targetId
	AND
		[SupplierSignId] = @sourceId";
                    break;
                // An unhandled kind fails here as it does on insert, before any SQL runs.
                default:
                    throw new NotImplementedException($"UnknownSourceType:{_sourceType.ToString()}");
            }
        }
    }
}
