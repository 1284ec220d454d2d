/*
 * Represents one storage area within a storage location as an editable CSLA child object, with
 * name and notice under validation rules, quantity fields for total, in-use and assigned amounts,
 * and persistence through stored procedures on a connection supplied by its StorageLocation
 * parent. Every constructed instance first takes a decreasing negative id from a static counter;
 * fetching overwrites it from the reader, and inserting replaces it with the generated id and row
 * version. Insert and Update write only when the object is dirty and mark it old afterwards.
 * Static methods run stock bookings and the name lookup through the data portal.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Common;
    using Beldelin.PromotionalOffice.Common.Security;
    using Csla;
    using Csla.Core;
    using Csla.Data;
    using Csla.Rules;
    using Csla.Rules.CommonRules;
    using DataLayer;
    using Devart.Data.SqlServer;
    using Helpers;
    using Module.Translator;
    using PromotionalOffice.Common;
    using Properties;
    using PromotionalOffice.Library.Commands.StockManagement;
    using PromotionalOffice.Library.Models.Views;
    using TableEnums;

    /// <summary>
    /// Business object of the storage area table
    /// </summary>
    [Serializable]
    public class StorageArea : DisposableBusinessBase<StorageArea>
    {
        #region Business Properties

        /// <summary>
        /// The amount assigned from this area; the custom rule compares it with the free amount,
        /// and fetching resets it to a zero derived from the total.
        /// </summary>
        private static readonly PropertyInfo<Quantity> AssignedValueProperty = RegisterProperty<Quantity>(p => p.AssignedValue);
        public Quantity AssignedValue
        {
            get { return GetProperty(AssignedValueProperty); }
            set { SetProperty(AssignedValueProperty, value); }
        }

        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        /// <summary>
        /// Shared by all instances in the process and only ever decremented, so the first
        /// constructed area gets -1, the second -2, and so on; fetched areas also use up a value
        /// before their real id replaces it.
        /// </summary>
        private static int lastNewId;
        private int storageAreaId;
        private int storageLocationId;
        /// <summary>
        /// Row version read at fetch or returned by insert, and sent back with each update.
        /// </summary>
        private byte[] timestamp;
        /// <summary>
        /// These quantity fields are plain fields, not registered properties, so their setters
        /// neither mark the object dirty nor run rules.
        /// </summary>
        private Quantity quantityTotal;
        private Quantity amountInUse;
        private Quantity newQuantity;
        private long linkArticlecolorSizeId;
        private long handleLacs;
        private bool isActiv;


        #endregion //Busines Properties

        #region InitialDataStorage

        private void CreateUniqueId()
        {
            // Decrement before assigning, so ids start at -1 and never collide with the positive
            // ids read from the database.
            lastNewId--;
            storageAreaId = lastNewId;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        [DataObjectField(true, true)]
        public int StorageAreaId
        {
            get { return storageAreaId; }
        }

        /// <summary>
        /// NewQuantity
        /// </summary>
        public Quantity NewQuantity
        {
            get
            {
                return newQuantity;
            }
            set
            {
                // Compares references only; a different Quantity object with the same value is
                // still stored.
                if (ReferenceEquals(newQuantity, value))
                {
                    return;
                }

                newQuantity = value;
            }
        }


        /// <summary>
        /// QuantityTotal
        /// </summary>
        public Quantity QuantityTotal
        {
            get
            {
                return quantityTotal;
            }
            set
            {
                if (!object.Equals(quantityTotal, value))
                {
                    quantityTotal = value;
                }
            }
        }

        /// <summary>
        /// AmountInUse
        /// </summary>
        public Quantity AmountInUse
        {
            get
            {
                return amountInUse;
            }
            set
            {
                if (!object.Equals(amountInUse, value))
                {
                    amountInUse = value;
                }
            }
        }

        /// <summary>
        /// AmountFreeToUse
        /// </summary>
        public Quantity AmountFreeToUse
        {
            // Computed on every read from the two fields, e.g. total 10 and in use 4 give 6 free.
            get { return quantityTotal - amountInUse; }
        }

        /// <summary>
        /// LinkArticlecolorSizeId
        /// </summary>
        public long LinkArticlecolorSizeId
        {
            get
            {
                return linkArticlecolorSizeId;
            }
            set
            {
                if (!linkArticlecolorSizeId.Equals(value))
                {
                    linkArticlecolorSizeId = value;
                }
            }
        }

        /// <summary>
        /// HandleLacs
        /// </summary>
        public long HandleLacs
        {
            get
            {
                return handleLacs;
            }
            set
            {
                if (!handleLacs.Equals(value))
                {
                    handleLacs = value;
                }
            }
        }

        /// <summary>
        /// StorageLocationId
        /// </summary>
        public int StorageLocationId
        {
            get { return storageLocationId; }
        }

        /// <summary>
        /// IsActiv
        /// </summary>
        public bool IsActiv
        {
            get
            {
                return isActiv;
            }
            set
            {
                if (!isActiv.Equals(value))
                {
                    isActiv = value;
                }
            }
        }

        #endregion //Business Properties & Methods

        /// <summary>
        /// CSLA uses this as the object's identity; for an area not yet inserted it is the negative
        /// temporary id.
        /// </summary>
        protected override object GetIdValue()
        {
            return storageAreaId;
        }

        /// <summary>
        /// Adds the business rules.
        /// </summary>

        protected override void AddBusinessRules()
        {
            // Name is required and both text properties are capped at 80 characters.
            BusinessRules.AddRule(new Required(NameProperty));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 80));
            BusinessRules.AddRule(new POMaxLength(NoticeProperty, 80));
            // Compares AssignedValue with the free amount; see the rule class below.
            BusinessRules.AddRule(new CheckAssignedValueRule(AssignedValueProperty));
        }

        /// <summary>
        /// Rule
        /// </summary>
        private class CheckAssignedValueRule : BusinessRule
        {
            public CheckAssignedValueRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Listing the primary property as input makes its value part of the rule context.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as StorageArea;
                // A target that is not a StorageArea produces no result, so the rule passes.
                if (target == null)
                    return;

                // An error is raised only when all three hold: an assigned value exists, it
                // exceeds the free amount, and the current user's company rights include the named
                // right. E.g. total 10, in use 4, assigned 7: 7 > 6, so with that right the
                // property gets an error and without it none.
                if (target.AssignedValue != null && target.AssignedValue > target.AmountFreeToUse
                    && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(
                        Beldelin.PromotionalOffice.Common.RightsManagement.CompanyRight.CanSetSecondaryCompanyToSameName))
                {
                    // The message text is looked up at run time through the translator service of
                    // the current rules context.
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var message = translator.GetLanguageString("AssignedToMuch");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        #region Construction & Data Access

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageArea" /> class.
        /// </summary>
        private StorageArea()
        {
            // Runs for new and fetched areas alike, so each construction consumes one temporary
            // id.
            CreateUniqueId();
        }
        /// <summary>
        /// Constructs directly instead of through DataPortal.Create, so DataPortal_Create does not
        /// run and AssignedValue starts unset; the assigned-value rule then has nothing to check.
        /// </summary>
        public static StorageArea NewStorageArea()
        {
            StorageArea storageArea = new StorageArea();
            storageArea.MarkAsChild();
            return storageArea;
        }

        /// <summary>
        /// Creates the business object.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        /// <returns>Emty business object.</returns>
        internal static StorageArea GetStorageArea(SafeDataReader dr)
        {
            // The temporary id from the constructor is overwritten by the id in the reader.
            StorageArea ret = new StorageArea();
            ret.MarkAsChild();
            ret.Fetch(dr);
            return ret;
        }

        /// <summary>
        /// RunLocal keeps creation on the client side; the assigned amount starts as a zero
        /// Quantity.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            AssignedValue = new Quantity(0);
        }

        /// <summary>
        /// Get data from database.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            // MarkOld clears the new and dirty state, so a loaded area is written again only after
            // it is edited.
            MarkOld();
        }

        /// <summary>
        /// Copy data from database to fields.
        /// </summary>
        /// <param name="dr">Datareader parameter of method.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // Assigning Name, AssignedValue and Notice inside this block skips authorization and
            // rule checks during loading; MarkOld in Fetch then clears any dirty state.
            using (BypassPropertyChecks)
            {
                // Columns are read by position, so the procedure's result set must keep this order
                // from 0 to 11.
                storageAreaId = dr.GetInt32(0);
                storageLocationId = dr.GetInt32(1);
                Name = dr.GetString(2);
                timestamp = (byte[])dr[3];
                // Each quantity is built from two adjacent columns: 4 and 5 for the total, 6 and 7
                // for the amount in use.
                quantityTotal = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5);
                amountInUse = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 6, 7);
                linkArticlecolorSizeId = dr.GetInt64(8);
                handleLacs = dr.GetInt64(9);
                isActiv = dr.GetBoolean(10);

                var assigned = quantityTotal;
                // The assigned amount restarts as a zero made by CreateZero on the total; if the
                // total is null, AssignedValue keeps its previous value.
                if (assigned != null) AssignedValue = assigned.CreateZero();
                Notice = dr.GetString(11);
            }
        }

        /// <summary>
        /// Creates a new instance of StorageArea.
        /// </summary>
        /// <param name="cn">SqlConnection.</param>
        /// <param name="parent">StorageLocation instance.</param>
        internal void Insert(SqlConnection cn, StorageLocation parent)
        {
            // Nothing is sent for a clean object; after a successful insert MarkOld sends later
            // saves through Update.
            if (!IsDirty) return;
            ExecuteInsert(cn, parent);
            MarkOld();
        }

        private void ExecuteInsert(SqlConnection cn, StorageLocation parent)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandText = "CSLA_StorageArea_Insert";
                cm.CommandType = CommandType.StoredProcedure;
                AddInsertParameters(cm, parent);
                // If the procedure fails, the exception skips the id and timestamp read-back and
                // MarkOld, so the object keeps its temporary id and its state.
                cm.ExecuteNonQuery();
                // The generated id and row version replace the temporary negative id, so a later
                // update of this area targets the inserted row.
                storageAreaId = (int)cm.Parameters[SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.NewStorageAreaId)].Value;
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.NewTimestamp)].Value;
            }
        }

        private void AddInsertParameters(SqlCommand cm, StorageLocation parent)
        {
            // Only location, name and notice are inserted; quantities are not sent, the generated
            // id and row version are read back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.StorageLocationId), parent.StorageLocationId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.Name), Name);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.Notice), Notice);
            // The output parameter is seeded with the temporary id; the value read back afterwards
            // is the one the procedure sets.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.NewStorageAreaId), storageAreaId).Direction = ParameterDirection.Output;
            SqlParameter newTimestamp = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_InsertParameter.NewTimestamp), timestamp);
            newTimestamp.Direction = ParameterDirection.Output;
            // Typed as a timestamp so the row version can be read back as bytes once the command
            // has run.
            newTimestamp.SqlType = SqlType.Timestamp;
        }

        /// <summary>
        /// Updates this instance of StorageArea.
        /// </summary>
        /// <param name="cn">SqlConnection.</param>
        /// <param name="parent">Parent StorageLocation instance.</param>
        internal void Update(SqlConnection cn, StorageLocation parent)
        {
            // Same dirty check as Insert; a clean area sends no update.
            if (IsDirty)
            {
                ExecuteUpdate(cn, parent);
                MarkOld();
            }
        }

        private void ExecuteUpdate(SqlConnection cn, StorageLocation parent)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandText = "CSLA_StorageArea_Update";
                cm.CommandType = CommandType.StoredProcedure;
                AddUpdateParameters(cm, parent);
                cm.ExecuteNonQuery();
            }
        }

        private void AddUpdateParameters(SqlCommand cm, StorageLocation parent)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_UpdateParameter.StorageLocationId), parent.StorageLocationId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_UpdateParameter.StorageAreaId), storageAreaId);
            // Sends the row version last read or returned by insert; ExecuteUpdate does not read a
            // new one back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_UpdateParameter.Name), Name);
            // Only location, id, timestamp, name and notice are sent; quantities are not written
            // by this update.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageArea_UpdateParameter.Notice), Notice);
        }

        #endregion 

        #region BookMovement

        #region ToClear

        /// <summary>
        /// Moves quantity from assigned to taken for an ordered article.
        /// </summary>
        /// <param name="locationId">StorageLocationId.</param>
        /// <param name="areaId">StorageAreaId.</param>
        /// <param name="linkArticleColorSizeId">LinkArticlColorSizeId instance.</param>
        /// <param name="handleLacs">HandleLacsId.</param>
        public static void ToClear(
            int locationId, int areaId, long linkArticleColorSizeId, long handleLacs)
        {
            try
            {
                // A failure inside the command arrives wrapped in a DataPortalException, and the
                // catch rethrows the business exception it carries.
                DataPortal.Execute(new StockToClearCommand(
                        locationId, areaId, linkArticleColorSizeId, handleLacs));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion //ToClear

        #region ToReserve

        /// <summary>
        /// Verschiebt den zu erwartenden Bestand aus Auftrag- oder Bestellmengen
        /// in den reservierten Bestand.
        /// </summary>
        /// <param name="locationId">StorageLocationId.</param>
        /// <param name="areaId">StoragAreaId.</param>
        /// <param name="linkArticleColorSizeId">LinkArticlColorSizeId.</param>
        /// <param name="handleLacs">LacsId.</param>
        public static void ToReserve(
            int locationId, int areaId, long linkArticleColorSizeId, long handleLacs)
        {
            // Unlike ToClear, this does not unwrap the exception; a DataPortalException reaches
            // the caller as is.
            DataPortal.Execute(new StockToReserveCommand(
                locationId, areaId, linkArticleColorSizeId, handleLacs));
        }
        public static void ToReserveWithAmount(
            int locationId, int areaId, long linkArticleColorSizeId, long handleLacs, Quantity amount, string notice )
        {
            // The reservation runs first; the stock amount changes only for a non-null amount
            // whose Amount is not 0, and a throwing ToReserve skips that change.
            ToReserve(locationId, areaId, linkArticleColorSizeId, handleLacs);

            if (amount != null && amount.Amount != 0)
            {
                StockOverviewList.ChangeStockAmount(linkArticleColorSizeId, areaId, locationId,
                                                    amount, notice);
            }
        }

        #endregion //ToReserve

        #endregion //BookMovement

        public static string GetStorageAreaName(int storageAreaId)
        {
            try
            {
                // Runs the lookup command through the data portal and unwraps failures the same
                // way as ToClear.
                GetStorageAreaNameCommand result = DataPortal.Execute(new GetStorageAreaNameCommand(storageAreaId));
                return result.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public void CorrectQuantitiesForFetch(Quantity quantity)
        {
            using (BypassPropertyChecks)
            {
                // Moves the given quantity out of the amount in use and records it as assigned,
                // without rule checks; e.g. in use 5 and quantity 2 give in use 3, assigned 2, and
                // the free amount rises by 2.
                amountInUse = amountInUse - quantity;
                AssignedValue = quantity;
            }
        }

        public void MarkAsOld()
        {
            // Makes the protected MarkOld callable from outside, clearing the new and dirty state
            // so Insert and Update skip the area until it changes.
            MarkOld();
        }
    }
}
