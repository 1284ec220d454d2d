/*
 * Holds one editable code-and-description pair (Show, Description) as a child object, which can be
 * stored in any one of several lookup tables. The table is chosen by a source type that
 * Child_Create or Child_Fetch records, and the insert, update and delete SQL is picked by
 * switching on it. Unsaved objects carry negative ids from a process-wide counter until an insert
 * loads the database identity. Each insert, update or fetch keeps the row's timestamp, and update
 * and delete use it in their WHERE clause for optimistic concurrency. Duplicate detection is done
 * by the caller, which sets HasDuplicates; NoDuplicatesRule then turns that flag into an error on
 * Show.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using System.Collections.Generic;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class ShowDescriptionItem : DisposableBusinessBase<ShowDescriptionItem>, Interfaces.IEditShowDescriptionDialog
    {
        /// <summary>
        /// Stays None until Child_Create or Child_Fetch sets it; each SetCommandText method throws
        /// InvalidOperationException while it is still None, so an object built without either
        /// cannot be saved.
        /// </summary>
        private ShowDescriptionSourceEnum _sourceType = ShowDescriptionSourceEnum.None;

        /// <summary>
        /// Read-only outside the class. It is negative for an object not yet inserted (from
        /// CreateUniqueId) and holds the table's identity value after a fetch or insert.
        /// </summary>
        public long PrimaryId
        {
            get
            {
                return GetProperty(PrimaryIdProperty);
            }
        }
        /// <summary>
        /// Required and limited to 10 characters, the same size as the varchar(10) parameter used
        /// on save; the duplicate rule also reports its error on this property.
        /// </summary>
        public string Show
        {
            get
            {
                return GetProperty(ShowProperty);
            }
            set
            {
                SetProperty(ShowProperty, value);
            }
        }
        /// <summary>
        /// Required and limited to 50 characters, matching the varchar(50) parameter; through the
        /// Dependency rule, a change here also re-runs the rules of Show.
        /// </summary>
        public string Description
        {
            get
            {
                return GetProperty(DescriptionProperty);
            }
            set
            {
                SetProperty(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Only NoDuplicatesRule reads this flag, through the private getter; other code in the
        /// assembly can only write it.
        /// </summary>
        internal bool HasDuplicates
        {
            private get
            {
                return GetProperty(HasDuplicatesProperty);
            }
            set
            {
                // LoadProperty stores the flag without marking the object dirty and without
                // running rules, which is why the rules for Show are checked by hand on the next
                // line.
                LoadProperty(HasDuplicatesProperty, value);
                // Without this call, NoDuplicatesRule would keep its old result until Show itself
                // changed, so setting or clearing the flag would not show up at once.
                BusinessRules.CheckRules(ShowProperty);
            }
        }

        #region Factory Methods

        /// <summary>
        /// Shared by every instance in the process and only ever decremented, so the temporary ids
        /// it hands out go -1, -2, -3 and so on and never repeat while the process runs.
        /// </summary>
        private static long lastNewId = 0;

        private ShowDescriptionItem()
        { /* require use of factory methods */
            // Marks the object as a child, so it is saved as part of its parent rather than on its
            // own.
            MarkAsChild();
        }

        /// <summary>
        /// Turns the HasDuplicates flag into an error result on the property it is attached to
        /// (Show); the rule does no comparison of its own.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule
        {
            public NoDuplicatesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>{ PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ShowDescriptionItem;
                // Returns with no result when the rule runs on some other type, so nothing is
                // reported there.
                if (target == null)
                    return;

                if (target.HasDuplicates)
                {
                    // The error text comes from the translator service in the current business
                    // rules context, looked up by key each time the flag is set.
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Registers the rules. NoDuplicatesRule, Required and POMaxLength on Show all report on
        /// Show, and the Dependency rule re-runs them when Description changes.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Dependency(DescriptionProperty, ShowProperty));
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));

            base.AddBusinessRules();
        }

        /// <summary>
        /// Creates a new unsaved child for the given source table. DataPortal.CreateChild runs
        /// Child_Create, which already loads an id, and the call below loads another one. Starting
        /// from a counter of 0, Child_Create loads -1 and this factory replaces it with -2.
        /// </summary>
        public static ShowDescriptionItem CreateNewObject(ShowDescriptionSourceEnum itemType)
        {
            ShowDescriptionItem itemReturn = DataPortal.CreateChild<ShowDescriptionItem>(itemType);
            itemReturn.CreateUniqueId();
            return itemReturn;
        }

        /// <summary>
        /// The reader must already be positioned on a row whose columns follow the order
        /// Child_Fetch expects; itemType decides which table later saves go to.
        /// </summary>
        internal static ShowDescriptionItem FetchItem(SafeDataReader reader, ShowDescriptionSourceEnum itemType)
        {
            return DataPortal.FetchChild<ShowDescriptionItem>(reader, itemType);
        }

        /// <summary>
        /// RunLocal lets the data portal run this create where it is called, since it needs no
        /// database access.
        /// </summary>
        [RunLocal]
        private void Child_Create(ShowDescriptionSourceEnum itemType)
        {
            _sourceType = itemType;
            CreateUniqueId();
            base.Child_Create();
        }

        /// <summary>
        /// Reads columns by position: 0 is the id, 1 Show, 2 Description, 3 the row timestamp. The
        /// id and timestamp are what the later update and delete need to find the row.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader, ShowDescriptionSourceEnum itemType)
        {
            _sourceType = itemType;
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(ShowProperty, reader.GetString(1));
            LoadProperty(DescriptionProperty, reader.GetString(2));
            _timestamp = (byte[])reader.GetValue(3);
            // Runs every rule on the loaded values, so a stored row that breaks a length or
            // required rule is shown as invalid as soon as it is loaded.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Inserts the row into the table chosen by _sourceType. The SQL's SELECT fills the two
        /// output parameters from the row matching SCOPE_IDENTITY(), the identity created by this
        /// same statement.
        /// </summary>
        private void Child_Insert()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    SetCommandTextChildInsert(command);
                    // Parameter sizes match the POMaxLength limits of 10 and 50, so values that
                    // pass the rules fit the columns.
                    command.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = ReadProperty(ShowProperty);
                    command.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = ReadProperty(DescriptionProperty);
                    command.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                    command.Parameters.Add("NewPrimaryId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;

                    command.ExecuteNonQuery();
                    // Keeps the new timestamp so that a later update or delete of this object
                    // matches the current row.
                    _timestamp = (byte[])command.Parameters["NewTimestamp"].Value;

                    // Replaces the negative temporary id with the identity the database assigned.
                    LoadProperty(PrimaryIdProperty, command.Parameters["NewPrimaryId"].Value);
                }
            }
        }

        /// <summary>
        /// Saves changed Show and Description values. The WHERE clause matches both the id and the
        /// timestamp read earlier, so the row is only changed if nobody has changed it since.
        /// </summary>
        private void Child_Update()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    SetCommandTextChildUpdate(command);
                    command.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
                    command.Parameters.Add("PrimaryId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                    command.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = ReadProperty(ShowProperty);
                    command.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = ReadProperty(DescriptionProperty);
                    command.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    // Zero affected rows means the row was changed or deleted after it was read;
                    // throwing DBConcurrencyException stops the save and leaves _timestamp
                    // unchanged.
                    if (command.ExecuteNonQuery() == 0)
                        throw new System.Data.DBConcurrencyException("RowChangedOrRemoved");
                    // Stores the timestamp re-read by the SELECT, because the UPDATE gives the row
                    // a new one and the next save must match it.
                    _timestamp = (byte[])command.Parameters["NewTimestamp"].Value;
                }
            }
        }

        /// <summary>
        /// Deletes the row only if the id and the timestamp both still match, with the same
        /// zero-rows check as Child_Update.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.Connection.CreateCommand())
                {
                    SetCommandTextChildDeleteSelf(command);
                    command.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
                    command.Parameters.Add("PrimaryId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);

                    if (command.ExecuteNonQuery() == 0)
                        throw new System.Data.DBConcurrencyException("RowChangedOrRemoved");
                }
            }
        }
        #endregion

        /// <summary>
        /// Interlocked.Decrement keeps ids distinct even when objects are created on several
        /// threads at once.
        /// </summary>
        private void CreateUniqueId()
        {
            LoadProperty(PrimaryIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }
        #region SetCommandText




        /// <summary>
        /// Each source type maps to a table of the same name with a &lt;Table&gt;Id identity column
        /// and a TIMESTAMP column. A new enum member needs a case in all three SetCommandText
        /// methods, or saving throws NotImplementedException.
        /// </summary>
        private void SetCommandTextChildInsert(Devart.Data.SqlServer.SqlCommand command)
        {

            switch (_sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new System.InvalidOperationException("SourceNotSet");

                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    // The INSERT and the SELECT run as one batch; the SELECT fills @NewPrimaryId
                    // and @NewTimestamp, which Child_Insert reads back as output parameters.
                    command.CommandText = @"
INSERT INTO [CustomerSelectableInfo] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [CustomerSelectableInfoId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[CustomerSelectableInfo]
WHERE  
	[CustomerSelectableInfoId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText = @"
INSERT INTO [SecondaryMailingSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [SecondaryMailingSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SecondaryMailingSign]
WHERE  
	[SecondaryMailingSignId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText = @"
INSERT INTO [SecondaryCustomerSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [SecondaryCustomerSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SecondaryCustomerSign]
WHERE  
	[SecondaryCustomerSignId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText = @"
INSERT INTO [AdditionalMailingSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [AdditionalMailingSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[AdditionalMailingSign]
WHERE  
	[AdditionalMailingSignId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText = @"
INSERT INTO [PriceGroupSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [PriceGroupSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[PriceGroupSign]
WHERE  
	[PriceGroupSignId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.RejectionReason:
                     command.CommandText = @"
INSERT INTO [RejectionReason] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [RejectionReasonId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[RejectionReason]
WHERE  
	[RejectionReasonId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.Branch:
                     command.CommandText = @"
INSERT INTO [Branch] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [BranchId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[Branch]
WHERE  
	[BranchId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                     command.CommandText = @"
INSERT INTO [CustomerSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [CustomerSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[CustomerSign]
WHERE  
	[CustomerSignId] = SCOPE_IDENTITY()";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                     command.CommandText = @"
INSERT INTO [SupplierSign] (
	[Show],
	[Description]
) VALUES ( 
	/* Show - varchar(10) */ @Show,
	/* Description - varchar(50) */ @Description )
		
SELECT 
	@NewPrimaryId = [SupplierSignId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SupplierSign]
WHERE  
	[SupplierSignId] = SCOPE_IDENTITY()";
                    break;
                default:
                    throw new System.NotImplementedException(string.Format("UnknownSourceType:{0}", _sourceType.ToString()));
            }
        }

        private void SetCommandTextChildUpdate(Devart.Data.SqlServer.SqlCommand command)
        {

            switch (_sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new System.InvalidOperationException("SourceNotSet");

                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    // The SELECT filters by id alone, so it still finds the row when the UPDATE
                    // changed nothing; Child_Update checks the row count before it uses the new
                    // timestamp.
                    command.CommandText = @"
UPDATE 
	[CustomerSelectableInfo]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[CustomerSelectableInfoId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[CustomerSelectableInfo]
WHERE  
	[CustomerSelectableInfoId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText = @"
UPDATE 
	[SecondaryMailingSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[SecondaryMailingSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SecondaryMailingSign]
WHERE  
	[SecondaryMailingSignId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText = @"
UPDATE 
	[SecondaryCustomerSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[SecondaryCustomerSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SecondaryCustomerSign]
WHERE  
	[SecondaryCustomerSignId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText = @"
UPDATE 
	[AdditionalMailingSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[AdditionalMailingSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[AdditionalMailingSign]
WHERE  
	[AdditionalMailingSignId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText = @"
UPDATE 
	[PriceGroupSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[PriceGroupSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[PriceGroupSign]
WHERE  
	[PriceGroupSignId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.RejectionReason:
                    command.CommandText = @"
UPDATE 
	[RejectionReason]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[RejectionReasonId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[RejectionReason]
WHERE  
	[RejectionReasonId] = @PrimaryId";
                    break;

                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText = @"
UPDATE 
	[Branch]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[BranchId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[Branch]
WHERE  
	[BranchId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText = @"
UPDATE 
	[CustomerSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[CustomerSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[CustomerSign]
WHERE  
	[CustomerSignId] = @PrimaryId";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText = @"
UPDATE 
	[SupplierSign]
SET 
	[Show] = @Show
	,[Description] = @Description
WHERE
		[SupplierSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp			
		
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[SupplierSign]
WHERE  
	[SupplierSignId] = @PrimaryId";
                    break;
                default:
                    throw new System.NotImplementedException(string.Format("UnknownSourceType:{0}", _sourceType.ToString()));
            }
        }
        /// <summary>
        /// Picks the DELETE statement for _sourceType; like the update, it needs the stored
        /// timestamp to match the row's current one.
        /// </summary>
        private void SetCommandTextChildDeleteSelf(Devart.Data.SqlServer.SqlCommand command)
        {

            switch (_sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new System.InvalidOperationException("SourceNotSet");

                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    command.CommandText = @"
DELETE
FROM   
	[CustomerSelectableInfo]
WHERE  
		[CustomerSelectableInfoId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText = @"
DELETE
FROM   
	[SecondaryMailingSign]
WHERE  
		[SecondaryMailingSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText = @"
DELETE
FROM   
	[SecondaryCustomerSign]
WHERE  
		[SecondaryCustomerSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText = @"
DELETE
FROM   
	[AdditionalMailingSign]
WHERE  
		[AdditionalMailingSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText = @"
DELETE
FROM   
	[PriceGroupSign]
WHERE  
		[PriceGroupSign].[PriceGroupSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.RejectionReason:
                    command.CommandText = @"
DELETE
FROM   
	[RejectionReason]
WHERE  
		[RejectionReason].[RejectionReasonId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText = @"
DELETE
FROM   
	[Branch]
WHERE  
		[Branch].[BranchId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText = @"
DELETE
FROM   
	[CustomerSign]
WHERE  
		[CustomerSign].[CustomerSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText = @"
DELETE
FROM   
	[SupplierSign]
WHERE  
		[SupplierSign].[SupplierSignId] = @PrimaryId
	AND
		[TIMESTAMP] = @Timestamp";
                    break;
                default:
                    throw new System.NotImplementedException(string.Format("UnknownSourceType:{0}", _sourceType.ToString()));
            }
        }
        #endregion
        /// <summary>
        /// Eight bytes, the size of a SQL Server timestamp value. It is replaced on fetch, insert
        /// and update and is sent with every update and delete.
        /// </summary>
        private byte[] _timestamp = new byte[8];

        /// <summary>
        /// PrimaryId is only ever set through LoadProperty, which is why its public property has no
        /// setter.
        /// </summary>
        private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        /// <summary>
        /// Registered as a managed property so the flag can be loaded and read inside the rule
        /// engine like any other property value.
        /// </summary>
        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
    }
}
