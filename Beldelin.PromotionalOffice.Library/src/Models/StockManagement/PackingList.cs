/*
 * Models a packing list as a CSLA root business object that is created, loaded, saved and closed
 * through the data portal. Loading runs a command whose header row FetchObject maps by column
 * ordinal. FetchChildren then walks four more result sets in a fixed order: positions,
 * betterments, storage-area positions and expenses. PostFetch fixes quantities and attaches
 * storage areas. Inserting sends the header fields, reads back a new id and row timestamp, and
 * publishes a created event; updating sends only the closed, canceled and printed flags and
 * LieferscheinId, together with the timestamp. CreateForBettermentOrder builds an unsaved list
 * with one position from an indent position, and the Mark methods push closed and canceled state
 * down to child rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PostSharp.Aspects;
using System.Reflection;
using System.Security;
using System.Linq;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// Serializable is needed because the CSLA data portal serializes the object when it moves
    /// between client and server.
    /// </summary>
    [Serializable]
    [ReportType(ReportType.PackingList)]
    public class PackingList : PORootBase<PackingList>
    {
        //packinglist
        private static readonly PropertyInfo<string> CustomerTaxIdProperty = RegisterProperty<string>(p => p.CustomerTaxId);
        /// <summary>
        /// Copied from the indent by CreateForBettermentOrder, read from column 22 on fetch and
        /// written only on insert; PrepareUpdate does not send it, so edits after the first save
        /// are not stored by this class.
        /// </summary>
        public string CustomerTaxId
        {
            get { return GetProperty(CustomerTaxIdProperty); } set { SetProperty(CustomerTaxIdProperty, value); }
        }

        #region Association Properties

        //packinglistexpenselist
        private static readonly PropertyInfo<PackingListExpenseList> ExpenseListProperty = RegisterProperty<PackingListExpenseList>(p => p.PackingListExpenseList, RelationshipTypes.PrivateField);
        /// <summary>
        /// Gets the Expense List
        /// </summary>
        public PackingListExpenseList PackingListExpenseList
        {
            get
            {
                // FieldExists is false until something has been loaded, so the first read creates
                // an empty list with CreateNew and stores it via LoadProperty; callers never get
                // null, and FetchChildren later replaces it with the loaded list.
                if (!FieldManager.FieldExists(ExpenseListProperty))
                    LoadProperty(ExpenseListProperty, PackingListExpenseList.CreateNew());
                return GetProperty(ExpenseListProperty);
            }
        }
        #endregion

        #region DataBase Table: PackingList

        /// <summary>
        /// Only FetchObject assigns this, from column 1, and PrepareInsert does not send it, so an
        /// instance that was just created and inserted keeps 0 here until it is fetched again.
        /// </summary>
        private static readonly PropertyInfo<long> PackingListNumberProperty = RegisterProperty<long>(p => p.PackingListNumber);
        public long PackingListNumber
        {
            get { return GetProperty(PackingListNumberProperty); } private set { SetProperty(PackingListNumberProperty, value); }
        }

        /// <summary>
        /// Eindeutiger Schlüssel des Anlieferscheins
        /// </summary>
        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        /// <summary>
        /// Set from the indent by CreateForBettermentOrder and sent only on insert.
        /// </summary>
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); } internal set { SetProperty(IndentIdProperty, value); }
        }
        /// <summary>
        /// Bezug
        /// </summary>
        /// <remarks>
        /// DataBase Column: OwnText<br />
        /// DataType: nvarchar(255)<br />
        /// Nullable: True
        /// </remarks>
        private static readonly PropertyInfo<string> OwnTextProperty = RegisterProperty<string>(p => p.OwnText);
        public string OwnText
        {
            get { return GetProperty(OwnTextProperty); } set { SetProperty(OwnTextProperty, value); }
        }

        /// <summary>
        /// Lagerort
        /// </summary>
        /// <remarks>
        /// DataBase Column: StorageLocationId<br />
        /// DataType: int<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        /// <summary>
        /// Together with a position's LinkArticleColorSizeId and HandleLacs, this id selects the
        /// storage areas that PostFetch and CreateForBettermentOrder load for each position.
        /// </summary>
        internal int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); } set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Lagerort (Name)
        /// </summary>
        /// <remarks>
        /// DataBase Column: StorageLocationNameBackup<br />
        /// DataType: nvarchar(80)<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<string> StorageLocationNameBackupProperty = RegisterProperty<string>(p => p.StorageLocationNameBackup);
        /// <summary>
        /// CreateForBettermentOrder fills this from the storage location selection list and leaves
        /// it untouched when the location id is not found there; it is sent only on insert.
        /// </summary>
        public string StorageLocationNameBackup
        {
            get { return GetProperty(StorageLocationNameBackupProperty); } set { SetProperty(StorageLocationNameBackupProperty, value); }
        }


        /// <summary>
        /// Ersteller dieses Liefervorgangs
        /// </summary>
        /// <remarks>
        /// DataBase Column: CreatorId<br />
        /// DataType: bigint<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<long> CreatorIdProperty = RegisterProperty<long>(p => p.CreatorId);
        /// <summary>
        /// CreateForBettermentOrder fills the creator id and both names from the current
        /// principal's user; all three are sent only on insert.
        /// </summary>
        internal long CreatorId
        {
            get { return GetProperty(CreatorIdProperty); } set { SetProperty(CreatorIdProperty, value); }
        }

        /// <summary>
        /// Vorname des Erstellers
        /// </summary>
        /// <remarks>
        /// DataBase Column: CreatorFirstName<br />
        /// DataType: nvarchar(80)<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<string> CreatorFirstNameProperty = RegisterProperty<string>(p => p.CreatorFirstName);
        internal string CreatorFirstName
        {
            get { return GetProperty(CreatorFirstNameProperty); } set { SetProperty(CreatorFirstNameProperty, value); }
        }

        /// <summary>
        /// Nachname des Erstellers
        /// </summary>
        /// <remarks>
        /// DataBase Column: CreatorLastName<br />
        /// DataType: nvarchar(80)<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<string> CreatorLastNameProperty = RegisterProperty<string>(p => p.CreatorLastName);
        internal string CreatorLastName
        {
            get { return GetProperty(CreatorLastNameProperty); } set { SetProperty(CreatorLastNameProperty, value); }
        }

        /// <summary>
        /// Name der Person, die im Lager die Waren angenommen hat 
        /// </summary>
        /// <remarks>
        /// DataBase Column: PackerName<br />
        /// DataType: nvarchar(255)<br />
        /// Nullable: True<br/>
        /// </remarks>
        private static readonly PropertyInfo<string> PackerNameProperty = RegisterProperty<string>(p => p.PackerName);
        /// <summary>
        /// Sent on insert as it stands; PrepareUpdate never writes it.
        /// </summary>
        internal string PackerName
        {
            get { return GetProperty(PackerNameProperty); } set { SetProperty(PackerNameProperty, value); }
        }
        /// <summary>
        /// Wurde schonmal gedruckt
        /// </summary>
        /// <remarks>
        /// DataBase Column: WasPrinted<br />
        /// DataType: bit<br />
        /// Nullable: True
        /// </remarks>
        private static readonly PropertyInfo<bool> HasBeenPrintedProperty = RegisterProperty<bool>(p => p.HasBeenPrinted);
        /// <summary>
        /// One of the few values PrepareUpdate sends, so a print flag set after the first save is
        /// stored.
        /// </summary>
        public bool HasBeenPrinted
        {
            get { return GetProperty(HasBeenPrintedProperty); } set { SetProperty(HasBeenPrintedProperty, value); }
        }

        /// <summary>
        /// Read from column 6 and never sent by insert or update; the private setter keeps it
        /// load-only.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        public SmartDate UpdateTime
        {
            get{return GetProperty(UpdateTimeProperty);}
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        /// <summary>
        /// Liefervorgang, dem der Lieferschein zugeordnet wurde
        /// </summary>
        /// <remarks>
        /// DataBase Column: LieferscheinId<br />
        /// DataType: bigint<br />
        /// Nullable: False
        /// </remarks>
        private static readonly PropertyInfo<long> LieferscheinIdProperty = RegisterProperty<long>(p => p.LieferscheinId);
        /// <summary>
        /// Sent on both insert and update, so it can still be changed on a saved list.
        /// </summary>
        internal long LieferscheinId
        {
            get { return GetProperty(LieferscheinIdProperty); } set { SetProperty(LieferscheinIdProperty, value); }
        }

        /// <summary>
        /// Unique Key of the Customer
        /// </summary>
        private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        /// <summary>
        /// Initfields resets this to 0 before each create and each fetch preparation; FetchObject
        /// then overwrites it from the row.
        /// </summary>
        internal long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); } set { SetProperty(CustomerIdProperty, value); }
        }

        /// <summary>
        /// Decription of the Customer
        /// </summary>
        private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
        internal string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); } set { SetProperty(CustomerNameProperty, value); }
        }
        /// <summary>
        /// GetByOrderId looks a list up by this value; it is sent on insert only.
        /// </summary>
        private static readonly PropertyInfo<long> OrderIdProperty = RegisterProperty<long>(p => p.OrderId);
        internal long OrderId
        {
            get { return GetProperty(OrderIdProperty); } set { SetProperty(OrderIdProperty, value); }
        }

        /// <summary>
        /// Datum der Anlegung
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertInternalProperty = RegisterProperty<SmartDate>(p => p.DateInsertInternal);
        /// <summary>
        /// Only filled from column 3 of a fetched row and exposed read-only as DateInsert.
        /// </summary>
        private SmartDate DateInsertInternal
        {
            get { return GetProperty(DateInsertInternalProperty); } set { SetProperty(DateInsertInternalProperty, value); }
        }

        /// <summary>
        /// Gewünschtes Lieferdatum
        /// </summary>
        private static readonly PropertyInfo<PODate> WishDeliveryDateInternalProperty = RegisterProperty<PODate>(p => p.WishDeliveryDateInternal);
        /// <summary>
        /// Kept as a PODate so that PrepareInsert can pass its DBValue; WishDeliveryDate converts
        /// it to and from DateTime?.
        /// </summary>
        private PODate WishDeliveryDateInternal
        {
            get { return GetProperty(WishDeliveryDateInternalProperty); } set { SetProperty(WishDeliveryDateInternalProperty, value); }
        }


        /// <summary>
        /// Der Lieferschein ist geschlossen.
        /// </summary>
        private static readonly PropertyInfo<bool> IsClosedInternalProperty = RegisterProperty<bool>(p => p.IsClosedInternal);
        /// <summary>
        /// Raw closed flag. Assigning it directly, as FetchObject does, changes only the header;
        /// the IsClosed setter is the path that also updates storage-area positions.
        /// </summary>
        private bool IsClosedInternal
        {
            get { return GetProperty(IsClosedInternalProperty); } set { SetProperty(IsClosedInternalProperty, value); }
        }

        /// <summary>
        /// The packing list is canceled
        /// </summary>
        private static readonly PropertyInfo<bool> IsCanceledProperty = RegisterProperty<bool>(p => p.IsCanceled);
        /// <summary>
        /// Only FetchObject and MarkForCanceling set it; together with IsClosedInternal it makes
        /// PostFetch call SetQuantityFixed on every position.
        /// </summary>
        public bool IsCanceled
        {
            get { return GetProperty(IsCanceledProperty); }
            private set { SetProperty(IsCanceledProperty, value); }
        }

        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);
        /// <summary>
        /// JobReference
        /// </summary>
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); } set { SetProperty(JobReferenceProperty, value); }
        }

        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);
        /// <summary>
        /// DeliveryNotice
        /// </summary>
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); } set { SetProperty(DeliveryNoticeProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);
        /// <summary>
        /// ContactNotice
        /// </summary>
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); } set { SetProperty(ContactNoticeProperty, value); }
        }

        /// <summary>
        /// Copied from the indent by CreateForBettermentOrder and sent only on insert.
        /// </summary>
        protected static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);
        public Guid NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); } set { SetProperty(NumberRangeIdProperty, value); }
        }
        #endregion

        /// <summary>
        /// Starts as an 8-byte buffer, the size of a SQL Server timestamp; FetchObject, PostInsert
        /// and PostUpdate replace it with the value the database returns, and PrepareUpdate sends
        /// it back.
        /// </summary>
        private byte[] _timestamp = new byte[8];

        #region Child Lists

        /// <summary>
        /// Positions live in a plain field rather than a registered property, so this class folds
        /// them into IsDirty and IsValid itself and saves them explicitly in UpdateChildren;
        /// FetchChildren replaces the empty starting list with the loaded one.
        /// </summary>
        private PackingListPositionList _packingListPositions = PackingListPositionList.GetNewList();

        #endregion

        /// <summary>
        /// Private so that instances come only from the data portal, through CreateNew and the Get
        /// methods.
        /// </summary>
        private PackingList()
        {
        }

        #region Derived/Available Properties

        /// <summary>
        /// Exposes the insert date as a DateTime through SmartDate.Date.
        /// </summary>
        public DateTime DateInsert { get { return DateInsertInternal.Date; } }

        /// <summary>
        /// The packing list is closed
        /// 
        /// </summary>
        public bool IsClosed
        {
            get { return IsClosedInternal; }
            // Setting the flag also writes the same value into every storage-area position of
            // every position, so header and child rows stay in step; ChangeIsClosedValues is the
            // caller of this setter.
            private set
            {
                IsClosedInternal = value;
                foreach (var pp in PackingListPositions)
                    foreach (var sdpp in pp.StorageAreaPackingListPositions)
                        sdpp.IsClosed = value;
            }
        }

        /// <summary>
        /// Gewünschtes Lieferdatum
        /// </summary>
        /// <remarks>
        /// DataBase Column: WishDeliveryDate<br />
        /// DataType: datetime<br />
        /// Nullable: True
        /// </remarks>
        internal DateTime? WishDeliveryDate
        {
            // Converts through explicit casts between PODate and DateTime?, so callers deal in
            // DateTime? while the stored value stays a PODate.
            get { return (DateTime?)WishDeliveryDateInternal; }
            set { WishDeliveryDateInternal = (PODate)value; }
        }

        #endregion

        /// <summary>
        /// The positions are outside the field manager, so base.IsDirty alone would miss an edited
        /// position.
        /// </summary>
        public override bool IsDirty { get { return (base.IsDirty || _packingListPositions.IsDirty); } }
        /// <summary>
        /// The list is valid only when the header, every position and the expense list are valid
        /// and at least one position exists; a new list with no positions reports false even though
        /// no rule is broken.
        /// </summary>
        public override bool IsValid { get { return (base.IsValid && _packingListPositions.IsValid && _packingListPositions.Count != 0 && PackingListExpenseList.IsValid); } }

        public PackingListPositionList PackingListPositions
        {
            get { return _packingListPositions; }
        }

        /// <summary>
        /// Read from column 21 of a fetched row and sent on insert as one string through the
        /// private string property below; Initfields starts it as an empty list.
        /// </summary>
        public List<long> AutomaticalyDoneStockReceiptCollectionIds { get; set; }

        private string AutomaticalyDoneStockReceiptCollectionIdsString
        {
            get
            {
                // Copies the ids into an ArrayList because StringHelper.CreateFromArray takes one;
                // the list must not be null here, since ArrayList.AddRange throws on null and
                // PrepareInsert reads this property.
                var arr = new ArrayList();
                arr.AddRange(AutomaticalyDoneStockReceiptCollectionIds);
                return StringHelper.CreateFromArray(arr);
            }
            set
            {
                // A null or empty column leaves the current list as it is, which after Initfields
                // is an empty list.
                if (string.IsNullOrEmpty(value))
                    return;
                else
                {
                    // GetArray splits the string into inner ArrayLists; the first item of each
                    // becomes one id through Convert.ToInt64, and the list is replaced rather than
                    // appended to.
                    var list = StringHelper.GetArray(value, 1);
                    AutomaticalyDoneStockReceiptCollectionIds = new List<long>();
                    foreach (ArrayList innerList in list)
                    {
                        var id = Convert.ToInt64(innerList[0]);
                        AutomaticalyDoneStockReceiptCollectionIds.Add(id);
                    }
                }
            }
        }

        public bool WillBeBookedAutomatical { get; set; }

        /// <summary>
        /// Starts empty in Initfields; InsertExpensesFromPossibleExpensesList adds the items
        /// flagged AddNow from here to PackingListExpenseList.
        /// </summary>
        public PackingListExpenseList PossiblePackingListExpenseList { get; private set; }

        #region Create methods

        /// <summary>
        /// Initfields runs first, so every new instance has the id list and the possible-expense
        /// list before the base create runs.
        /// </summary>
        protected override void DataPortal_Create()
        {
            Initfields();
            base.DataPortal_Create();
        }

        /// <summary>
        /// Shared by create and all three fetch preparations, so every instance starts with
        /// non-null lists and CustomerId 0 before any row is read.
        /// </summary>
        private void Initfields()
        {
            PossiblePackingListExpenseList = new PackingListExpenseList();
            AutomaticalyDoneStockReceiptCollectionIds = new List<long>();
            CustomerId = 0;
        }

        #endregion

        #region PrepareSQL Methods

        /// <summary>
        /// Initfields resets the list fields before the row is mapped; the primary id goes in as a
        /// bigint parameter.
        /// </summary>
        protected override void PrepareFetch(SqlCommand cm, GetByIdCriteria criteria)
        {
            Initfields();
            SQLPackingList.GetById.PrepareSqlCommand(cm);
            cm.Parameters.Add("PackingListId", SqlType.BigInt).Value = criteria.PrimaryId;
        }

        /// <summary>
        /// Maps the header by column ordinal, so the order here must match the columns the fetch
        /// command returns; BypassPropertyChecks lets the private and internal setters run without
        /// authorization or rule checks while loading.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(0);
                PackingListNumber = dr.GetInt64(1);
                IndentId = dr.GetInt64(2);
                DateInsertInternal = dr.GetSmartDate(3);
                IsClosedInternal = dr.GetBoolean(4);
                OwnText = dr.GetString(5);
                UpdateTime = dr.GetSmartDate(6);
                WishDeliveryDateInternal = dr.GetPODate(7);
                StorageLocationId = dr.GetInt32(8);
                StorageLocationNameBackup = dr.GetString(9);
                CustomerId = dr.GetInt64(10);
                CustomerName = dr.GetString(11);
                CreatorId = dr.GetInt64(12);
                CreatorFirstName = dr.GetString(13);
                CreatorLastName = dr.GetString(14);
                PackerName = dr.GetString(15);
                // The row version arrives as a raw byte array and is kept for the TIMESTAMP
                // parameter of the next update.
                _timestamp = (byte[])dr[16];
                HasBeenPrinted = dr.GetBoolean(17);
                LieferscheinId = dr.GetInt64(18);
                OrderId = dr.GetInt64(19);
                IsCanceled = dr.GetBoolean(20);
                // Goes through the string property, so the stored text is parsed into
                // AutomaticalyDoneStockReceiptCollectionIds.
                AutomaticalyDoneStockReceiptCollectionIdsString = dr.GetString(21);
                CustomerTaxId = dr.GetString(22);
                JobReference = dr.GetString(23);
                DeliveryNotice = dr.GetString(24);
                ContactNotice = dr.GetString(25);
                NumberRangeId = dr.GetGuid(26);
            }
        }

        /// <summary>
        /// Each NextResult advances the reader to the next result set, so these blocks must stay in
        /// this order or rows would be mapped into the wrong lists.
        /// </summary>
        protected override void FetchChildren(SafeDataReader dr)
        {
            dr.NextResult();
            _packingListPositions = PackingListPositionList.GetList(dr);
            // Root ids are computed from positions alone, before betterments and storage-area
            // positions are attached.
            CreateRootIds();
            dr.NextResult();
            var betterments = PackingListBettermentList.GetList(dr);
            foreach (var betterment in betterments)
            {
                // Each betterment goes under the position that GetItem finds for its
                // ParentPositionId; a betterment with no matching position is dropped.
                var parentPosition = PackingListPositions.GetItem(betterment.ParentPositionId);
                if (parentPosition != null)
                    parentPosition.PackingListBetterments.Add(betterment);
            }
            dr.NextResult();
            var storageAreaPositions = StorageAreaPackingListPositionList.GetList(dr);
            foreach (var storageAreaPosition in storageAreaPositions)
            {
                var position = _packingListPositions.GetItem(storageAreaPosition.PackingListPositionId);
                if (position != null)
                {
                    position.StorageAreaPackingListPositions.Add(storageAreaPosition);
                    // The position's rules are evaluated again with the newly attached
                    // storage-area position in place.
                    position.CheckValidationRules();
                }
            }
            dr.NextResult();
            // The last result set becomes the expense list; the getter creates an empty list first
            // if none exists, and the result of its GetList is stored with LoadProperty.
            LoadProperty(ExpenseListProperty, this.PackingListExpenseList.GetList(dr));
        }

        /// <summary>
        /// Sets RootId on each position whose IndentPositionBaseId chain leads to another position
        /// in this list. Example: IndentPositionIds 10 (base 0), 20 (base 10) and 30 (base 20) give
        /// the map {10: null, 20: 10, 30: 20}. Both 20 and 30 resolve to root 10, so both get the
        /// PrimaryId of the position with IndentPositionId 10, while that first position's RootId
        /// is left unchanged.
        /// </summary>
        public void CreateRootIds()
        {
            var parentIds = new Dictionary<long, long?>();
            foreach (var position in PackingListPositions)
            {
                // A base id of 0 is stored as null, meaning no parent; Dictionary.Add throws if
                // two positions share an IndentPositionId.
                parentIds.Add(position.IndentPositionId,
                    position.IndentPositionBaseId != 0 ? position.IndentPositionBaseId : null);
            }

            var rootIds = new Dictionary<long, long?>();
            foreach (var pair in parentIds)
            {
                // Only positions with a base are resolved; if any id in the chain is missing from
                // the map, GetRootId yields null and the position keeps its current RootId.
                if (pair.Value.HasValue)
                    rootIds.Add(pair.Key, GetRootId(parentIds, pair.Value.Value));
                else
                    rootIds.Add(pair.Key, null);
            }

            foreach (var position in PackingListPositions)
            {
                if (rootIds.ContainsKey(position.IndentPositionId))
                {
                    var rootId = rootIds[position.IndentPositionId];
                    if (rootId.HasValue)
                    {
                        // GetRootId only ever returns keys of parentIds, so the root id is always
                        // the IndentPositionId of a position in this list.
                        var rootPosition = _packingListPositions.GetItemByIndentPositionId(rootId.Value);
                        position.RootId = rootPosition.PrimaryId;
                    }
                }
            }
        }

        /// <summary>
        /// Follows base ids upward through parentIds. It returns the first id that has no
        /// base, or null as soon as an id is not a key in the map.
        /// </summary>
        private static long? GetRootId(Dictionary<long, long?> parentIds, long id)
        {
            foreach (var pair in parentIds)
            {
                if (pair.Key == id)
                {
                    // Example: with {10: null, 20: 10}, a call for 20 finds key 20, follows its
                    // value to 10, finds key 10 with no value and returns 10.
                    if (pair.Value.HasValue)
                        return GetRootId(parentIds, pair.Value.Value);
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// After loading, fixes quantities on a closed or canceled list and gives each position
        /// that is not a production article its storage areas, adjusted for quantities already
        /// assigned. It also sets the display language of all betterments.
        /// </summary>
        protected override void PostFetch()
        {
            foreach (var position in PackingListPositions)
            {
                // The header flags are checked inside the loop, so on a closed or canceled list
                // every position, production article or not, gets SetQuantityFixed.
                if (IsClosedInternal || IsCanceled)
                    position.SetQuantityFixed();
                if (!position.IsProductionArticle)
                {
                    // Production-article positions skip this block; the others get the storage
                    // areas at this list's location for their article and HandleLacs.
                    position.SetStorageAreaList(StorageAreaList.GetListWithArticle(StorageLocationId, position.LinkArticleColorSizeId, position.HandleLacs));
                    foreach (var storageArea in position.StorageAreaList)
                    {
                        // Looks for this list's storage-area position with the same position,
                        // location and area; when one is found, its quantity is handed to
                        // CorrectQuantitiesForFetch, and areas without one are left as loaded.
                        var storageAreaPosition = position.StorageAreaPackingListPositions.GetItem(position.PrimaryId, storageArea.StorageLocationId, storageArea.StorageAreaId);
                        if (storageAreaPosition != null)
                            storageArea.CorrectQuantitiesForFetch(storageAreaPosition.Quantity);
                    }
                    // Rules run again once the storage areas are in place.
                    position.CheckValidationRules();
                }
            }

            // A single settings read serves all betterments: the DefaultCompanyLanguage value from
            // DefaultValues becomes each betterment's ShowLanguage.
            var settings = POSettings.GetSettingObject(false);
            var language = settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            foreach (var position in _packingListPositions)
            {
                foreach (var betterment in position.PackingListBetterments)
                {
                    betterment.ShowLanguage = language;
                }
            }
        }

        /// <summary>
        /// Deletes by primary id only; no timestamp is passed.
        /// </summary>
        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLPackingList.Delete.PrepareSqlCommand(cm);
            cm.Parameters.Add("PackingListId", SqlType.BigInt).Value = criteria.PrimaryId;
        }

        /// <summary>
        /// Sends all header fields except PackingListNumber, the insert date, UpdateTime and the
        /// closed and canceled flags; the new id and row timestamp come back through output
        /// parameters that PostInsert reads.
        /// </summary>
        protected override void PrepareInsert(SqlCommand cm)
        {
            SQLPackingList.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                // Reading inside BypassPropertyChecks skips property authorization on the internal
                // fields being read.
                cm.Parameters.Add("OwnText", SqlType.VarChar).Value = OwnText;
                cm.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = WishDeliveryDateInternal.DBValue;
                cm.Parameters.Add("StorageLocationId", SqlType.Int).Value = StorageLocationId;
                cm.Parameters.Add("StorageLocationNameBackup", SqlType.VarChar, 80).Value = StorageLocationNameBackup;
                cm.Parameters.Add("CreatorId", SqlType.BigInt).Value = CreatorId;
                cm.Parameters.Add("CreatorFirstName", SqlType.VarChar, 80).Value = CreatorFirstName;
                cm.Parameters.Add("CreatorLastName", SqlType.VarChar, 80).Value = CreatorLastName;
                cm.Parameters.Add("PackerName", SqlType.VarChar).Value = PackerName;
                cm.Parameters.Add("hasBeenPrinted", SqlType.Bit).Value = HasBeenPrinted;
                cm.Parameters.Add("LieferscheinId", SqlType.BigInt).Value = LieferscheinId;
                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = CustomerId;
                cm.Parameters.Add("CustomerName", SqlType.VarChar, 80).Value = CustomerName;
                cm.Parameters.Add("IndentId", SqlType.BigInt).Value = IndentId;
                cm.Parameters.Add("OrderId", SqlType.BigInt).Value = OrderId;
                // The id list travels as one string built by StringHelper.CreateFromArray, so the
                // list must be non-null at this point.
                cm.Parameters.Add("AutomaticalyDoneStockReceiptCollectionIds", SqlType.VarChar).Value = AutomaticalyDoneStockReceiptCollectionIdsString;
                cm.Parameters.Add("CustomerTaxId", SqlType.VarChar, 30).Value = CustomerTaxId;
                cm.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;
                cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
            }
            // Both outputs are seeded with the current values; their real values are only
            // available after execution, in PostInsert.
            SqlParameter sp;
            sp = cm.Parameters.Add("NewPackingListId", SqlType.BigInt);
            sp.Value = PrimaryId;
            sp.Direction = System.Data.ParameterDirection.Output;
            sp = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
            sp.Value = _timestamp;
            sp.Direction = System.Data.ParameterDirection.Output;
        }

        /// <summary>
        /// Takes the database-assigned id and timestamp from the output parameters, then publishes
        /// a PackingListCreatedEvent; the id has to be read first because the event carries
        /// PrimaryId.
        /// </summary>
        protected override void PostInsert(SqlConnection con, SqlCommand cm)
        {
            PrimaryId = (long)cm.Parameters["NewPackingListId"].Value;
            _timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;

            var serviceBusEvent = ServiceBusEventFactory.CreateEvent<PackingListCreatedEvent>();
            serviceBusEvent.PriId = PrimaryId;
            ServiceBusHelper.Publish(serviceBusEvent);
        }



        /// <summary>
        /// Only the id, the stored timestamp and four values are sent: closed, LieferscheinId,
        /// printed and canceled. As far as this command goes, every other header field stays as it
        /// was inserted.
        /// </summary>
        protected override void PrepareUpdate(SqlCommand cm)
        {
            SQLPackingList.Update.PrepareSqlCommand(cm);
            cm.Parameters.Add("PackingListId", SqlType.BigInt).Value = PrimaryId;
            // The timestamp from the last fetch or save goes in, and PostUpdate stores the
            // returned NewTIMESTAMP, so a later save of the same instance sends the current value.
            cm.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = _timestamp;
            cm.Parameters.Add("IsClosed", SqlType.Bit).Value = IsClosedInternal;
            cm.Parameters.Add("LieferscheinId", SqlType.BigInt).Value = LieferscheinId;
            cm.Parameters.Add("hasBeenPrinted", SqlType.Bit).Value = HasBeenPrinted;
            cm.Parameters.Add("IsCanceled", SqlType.Bit).Value = IsCanceled;
            SqlParameter sp;
            sp = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
            sp.Value = _timestamp;
            sp.Direction = System.Data.ParameterDirection.Output;
        }

        protected override void PostUpdate(SqlCommand cm)
        {
            _timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;
        }

        /// <summary>
        /// Positions are saved explicitly with the open connection and this list as parent, because
        /// they are not in the field manager. FieldManager.UpdateChildren then saves the children
        /// held through registered properties, such as the expense list loaded with LoadProperty.
        /// </summary>
        protected override void UpdateChildren(SqlConnection cn)
        {
            _packingListPositions.Update(cn, this);
            FieldManager.UpdateChildren(this);
        }

        #endregion

        #region Factory Methods


        /// <summary>
        /// Loads a list by its number; a DataPortalException is unwrapped so the caller sees the
        /// original BusinessException, for example the DataNotFoundException from ExecuteFetch.
        /// </summary>
        public static PackingList GetByPackingListNumber(long packingListNumber)
        {
            try
            {
                return DataPortal.Fetch<PackingList>(new GetByPackingListNumberCriteria(packingListNumber));
            }
            catch (DataPortalException dpe)
            {
                throw dpe.BusinessException;
            }
        }
        /// <summary>
        /// Its type makes the data portal route the fetch to the DataPortal_Fetch overload that
        /// takes it; Serializable because criteria travel through the portal.
        /// </summary>
        [Serializable]
        protected class GetByPackingListNumberCriteria : POCriteriaBase
        {
            public GetByPackingListNumberCriteria(long packingListNumber)
            {
                PackingListNumber = packingListNumber;
            }

            public long PackingListNumber { get; private set; }
        }

        /// <summary>
        /// Runs the fetch on a connection from Database.GetConnectionManager; MarkOld then flags
        /// the object as existing and unchanged, so a later save updates instead of inserting.
        /// </summary>
        protected void DataPortal_Fetch(GetByPackingListNumberCriteria criteria)
        {
            using (var ctw = Database.GetConnectionManager())
            {
                ExecuteFetch(ctw.Connection, criteria);
                MarkOld();
            }
        }

        private void ExecuteFetch(SqlConnection connection, GetByPackingListNumberCriteria criteria)
        {
            using (var dcmd = connection.CreateCommand())
            {
                PrepareFetch(dcmd, criteria);
                using (var dr = new SafeDataReader(dcmd.ExecuteReader()))
                {

                    // No header row means nothing matched; the exception message carries the
                    // requested number.
                    if (!dr.Read())
                        throw new DataNotFoundException(string.Format("PackingListNotFoundWithNumber({0})", criteria.PackingListNumber));
                    Fetch(dr);
                }
            }
        }
        /// <summary>
        /// Initfields runs first; the number is turned into an id in SQL text and handed to
        /// CSLA_PackingList_GetDetailsById, which returns the detail result sets for that id.
        /// </summary>
        private void PrepareFetch(SqlCommand sqlCommand, GetByPackingListNumberCriteria criteria)
        {
            Initfields();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            // If no row has the number, @packinglistId stays NULL and the procedure is called with
            // NULL; when no header row comes back, ExecuteFetch throws DataNotFoundException.
            sqlCommand.CommandText = @"
DECLARE @packinglistId BIGINT
SELECT @packinglistId = [PackingList].[PackingListId] FROM [PackingList] WHERE [PackingList].[PackingListNumber] = @PackingListNumber

EXEC [CSLA_PackingList_GetDetailsById] @PackingListId = @packinglistId";
            var param = sqlCommand.Parameters.Add("PackingListNumber", SqlType.BigInt);
            param.Value = criteria.PackingListNumber;
        }

        /// <summary>
        /// Criteria for GetByOrderId; it is private, so only this class can request that fetch.
        /// </summary>
        [Serializable]
        private class GetByOrderIdCriteria : POCriteriaBase
        {
            public long OrderId { get; private set; }

            public GetByOrderIdCriteria(long orderId)
            {
                OrderId = orderId;
            }
        }

        /// <summary>
        /// Same sequence as the by-number fetch: open a connection, read, then MarkOld.
        /// </summary>
        private void DataPortal_Fetch(GetByOrderIdCriteria criteria)
        {
            using (var ctw = Database.GetConnectionManager())
            {
                ExecuteFetch(ctw.Connection, criteria);
                MarkOld();
            }
        }

        /// <summary>
        /// Throws DataNotFoundException naming the order id when the command returns no header row.
        /// </summary>
        private void ExecuteFetch(SqlConnection connection, GetByOrderIdCriteria criteria)
        {
            using (var dcmd = connection.CreateCommand())
            {
                PrepareFetch(dcmd, criteria);
                using (var dr = new SafeDataReader(dcmd.ExecuteReader()))
                {
                    if (!dr.Read())
                        throw new DataNotFoundException(string.Format("PackingListNotFoundForOrder({0})", criteria.OrderId));
                    Fetch(dr);
                }
            }
        }

        /// <summary>
        /// Resets fields with Initfields, then prepares the GetByOrderId command with the order id
        /// as a bigint.
        /// </summary>
        private void PrepareFetch(SqlCommand sqlCommand, GetByOrderIdCriteria criteria)
        {
            Initfields();
            SQLPackingList.GetByOrderId.PrepareSqlCommand(sqlCommand);
            sqlCommand.Parameters.Add("OrderId", SqlType.BigInt).Value = criteria.OrderId;
        }

        /// <summary>
        /// Builds an unsaved list for one indent position. Header values come from the indent and
        /// the current user, and one position copies the indent position with its reserved
        /// quantity. The first bettermentsInclusive betterments are copied and HandleLacs is
        /// resolved; storage areas are then loaded and may be assigned the quantity.
        /// </summary>
        public static PackingList CreateForBettermentOrder(Indent indent, IndentPosition indentPosition,
            int bettermentsInclusive)
        {
            var newPackingList = CreateNew();
            newPackingList.OwnText = indent.OwnText;
            newPackingList.WishDeliveryDate = indent.WishDeliveryDate;
            newPackingList.StorageLocationId = indent.StorageLocationId;
            // If the location id is not in the selection list, StorageLocationNameBackup keeps the
            // value CreateNew gave it.
            var item = StorageLocationSelectionList.GetList().GetItem(indent.StorageLocationId);
            if (item != null)
                newPackingList.StorageLocationNameBackup = item.StorageLocationName;
            // The current principal's user becomes the creator; its company rights later decide
            // how storage areas are assigned.
            var currentUser = PromotionalOfficePrincipalBase.User;
            newPackingList.CreatorId = currentUser.Id;
            newPackingList.CreatorLastName = currentUser.LastName;
            newPackingList.CreatorFirstName = currentUser.FirstName;
            newPackingList.CustomerId = indent.CustomerId;
            newPackingList.CustomerName = indent.CustomerName;
            newPackingList.IndentId = indent.IndentId;
            newPackingList.CustomerTaxId = indent.CustomerTaxId;
            newPackingList.JobReference = indent.JobReference;
            newPackingList.DeliveryNotice = indent.DeliveryNotice;
            newPackingList.ContactNotice = indent.ContactNotice;
            newPackingList.NumberRangeId = indent.NumberRangeId;


            // The indent manager's data for this position supplies ArticleQuantityReservated,
            // which becomes the position's quantity below.
            var managerdaten = indent.Manager.GetPostionData(indentPosition.IndentPositionId);
            var packingListPosition = PackingListPosition.NewObject();
            // The position is added to the list before its fields are filled; it is the only
            // position this method creates.
            newPackingList.PackingListPositions.Add(packingListPosition);
            packingListPosition.Absolute = indentPosition.Absolute;
            packingListPosition.AgentColorName = indentPosition.AgentColorName;
            packingListPosition.AgentSizeName = indentPosition.AgentSizeName;
            packingListPosition.ArticleId = indentPosition.ArticleId;
            packingListPosition.ArticleNumber = indentPosition.ArticleNumber;
            packingListPosition.BuyingPriceList = indentPosition.BuyingPriceList;
            packingListPosition.BuyingPricePosition = indentPosition.BuyingPricePosition;
            packingListPosition.ColorId = indentPosition.ColorId;
            packingListPosition.DirectDispatch = indentPosition.DirectDispatch;
            packingListPosition.DiscountArticle = indentPosition.DiscountArticle;
            packingListPosition.EarlyDeliveryDate = indentPosition.EarlyDeliveryDate;
            packingListPosition.HaveSubArticle = indentPosition.HaveSubArticle;
            packingListPosition.IndentPositionId = indentPosition.PrimaryId;
            packingListPosition.LatestDeliveryDate = indentPosition.LatestDeliveryDate;
            packingListPosition.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            packingListPosition.MarginValue = indentPosition.MarginValue;
            packingListPosition.MyArticleNumber = indentPosition.MyArticleNumber;
            packingListPosition.ParentPositionId = indentPosition.ParentPositionId;
            packingListPosition.PrintPosition = indentPosition.PrintPosition;
            packingListPosition.PrintPositionOnlyPrice = indentPosition.PrintPositionOnlyPrice;
            packingListPosition.PurchaseOrderBaseQuantity = indentPosition.PurchaseOrderBaseQuantity;
            packingListPosition.BuyingPriceBaseQuantity = indentPosition.BuyingPriceBaseQuantity;
            packingListPosition.SellingPriceBaseQuantity = indentPosition.SellingPriceBaseQuantity;
            packingListPosition.Relay = indentPosition.Relay;
            packingListPosition.RelayComplete = indentPosition.RelayComplete;
            packingListPosition.SalePercent = indentPosition.SalePercent;
            packingListPosition.SaleTaxId = indentPosition.SaleTaxId;
            packingListPosition.SaleTaxIsActiv = indentPosition.SaleTaxIsActiv;
            packingListPosition.SellingPriceDiscountType = indentPosition.SellingPriceDiscountType;
            packingListPosition.SellingPriceDiscountValue = indentPosition.SellingPriceDiscountValue;
            packingListPosition.SellingPriceList = indentPosition.SellingPriceList;
            packingListPosition.SellingPricePosition = indentPosition.SellingPricePosition;
            packingListPosition.ShowBetterment = indentPosition.ShowBetterment;
            packingListPosition.SizeId = indentPosition.SizeId;
            packingListPosition.SortNumber = indentPosition.SortNumber;
            packingListPosition.SupplierCurrencyId = indentPosition.SupplierCurrencyId;
            packingListPosition.SupplierCurrencyFactor = indentPosition.SupplierCurrencyFactor;
            packingListPosition.SupplierCurrencyDialogSign = indentPosition.SupplierCurrencyDialogSign;
            packingListPosition.SupplierId = indentPosition.SupplierId;
            packingListPosition.SupplierName = indentPosition.SupplierName;
            packingListPosition.SupplierNameAffex = indentPosition.SupplierNameAffex;
            packingListPosition.WeightUnitFactor = indentPosition.WeightUnitFactor;
            packingListPosition.WeightUnitId = indentPosition.WeightUnitId;
            packingListPosition.WeightUnitShow = indentPosition.WeightUnitShow;
            packingListPosition.WeightValue = indentPosition.WeightValue;
            // The quantity is the reserved quantity and is fixed right away, the same call
            // PostFetch makes for closed or canceled lists.
            packingListPosition.SetQuantity(managerdaten.ArticleQuantityReservated);
            packingListPosition.SetQuantityFixed();
            //Customer TextFields
            packingListPosition.CustomerTextArticleName = indentPosition.CustomerTextArticleName;
            packingListPosition.CustomerTextArticleDescription = indentPosition.CustomerTextArticleDescription;
            packingListPosition.CustomerTextInternText = indentPosition.CustomerTextInternText;
            packingListPosition.CustomerTextTenderPositionText = indentPosition.CustomerTextTenderPositionText;
            packingListPosition.CustomerTextPackingListInvoiceText = indentPosition.CustomerTextPackingListInvoiceText;
            packingListPosition.CustomerTextIndentConfirmationText = indentPosition.CustomerTextIndentConfirmationText;
            packingListPosition.CustomerTextLanguage = indentPosition.CustomerTextLanguage;
            // Supplier TextFields
            packingListPosition.SupplierTextArticleName = indentPosition.SupplierTextArticleName;
            packingListPosition.SupplierTextArticleDescription = indentPosition.SupplierTextArticleDescription;
            packingListPosition.SupplierTextInternText = indentPosition.SupplierTextInternText;
            packingListPosition.SupplierTextPurchaseOrderText = indentPosition.SupplierTextPurchaseOrderText;
            packingListPosition.SupplierTextLanguage = indentPosition.SupplierTextLanguage;
            // Own TextFields
            packingListPosition.OwnTextArticleName = indentPosition.OwnTextArticleName;
            packingListPosition.OwnTextArticleDescription = indentPosition.OwnTextArticleDescription;
            packingListPosition.OwnTextPurchaseOrderText = indentPosition.OwnTextPurchaseOrderText;
            packingListPosition.OwnTextInternText = indentPosition.OwnTextInternText;
            packingListPosition.OwnTextTenderPositionText = indentPosition.OwnTextTenderPositionText;
            packingListPosition.OwnTextPackingListInvoiceText = indentPosition.OwnTextPackingListInvoiceText;
            packingListPosition.OwnTextIndentConfirmationText = indentPosition.OwnTextIndentConfirmationText;
            packingListPosition.OwnTextLanguage = indentPosition.OwnTextLanguage;
            // CreateLists runs only after every field has been copied.
            packingListPosition.CreateLists();


            // Four parallel lists with one entry per copied betterment, in the same order; each is
            // joined by StringHelper.CreateFromArray for IndentCheckAndSetCommand.
            var indentBettermentListArticleColorIds = new ArrayList();
            var indentBettermentListPositionIds = new ArrayList();
            var indentBettermentListDetailsIds = new ArrayList();
            var indentBettermentListBettermentPositionId = new ArrayList();

            // bettermentsInclusive counts leading betterments of the indent position: 2 copies
            // those at index 0 and 1, and 0 copies none.
            for (var i = 0; i < bettermentsInclusive; i++)
            {
                var indentBetterment = indentPosition.IndentBetterments[i];

                var packingListBetterment = packingListPosition.PackingListBetterments.AddNew();
                // Content is copied from the indent betterment; the fourth list records the indent
                // betterment's own PrimaryId, while the other three take values from the copy.
                packingListBetterment.CopyContent(indentBetterment, packingListBetterment);
                packingListBetterment.CreateLists();

                indentBettermentListArticleColorIds.Add(packingListBetterment.LinkArticleColorSizeId);
                indentBettermentListPositionIds.Add(packingListBetterment.BettermentPositionId);
                indentBettermentListDetailsIds.Add(packingListBetterment.BettermentDetailsId);
                indentBettermentListBettermentPositionId.Add(indentBetterment.PrimaryId);
            }
            // With no betterment copied, the position gets HaveBetterment false and HandleLacs 0,
            // and no command is run.
            if (packingListPosition.PackingListBetterments.Count == 0)
            {
                packingListPosition.HaveBetterment = false;
                packingListPosition.HandleLacs = 0;
            }
            else
            {
                packingListPosition.HaveBetterment = true;
                // The command receives the indent position id, the reference type
                // PackingListPosition, the four joined id lists and true; its NewHandleLacs
                // becomes the position's HandleLacs.
                var handleLacsCommand = DataPortal.Execute(
                    new IndentCheckAndSetCommand
                        (
                        indentPosition.IndentPositionId,
                        PrimaryReferenceType.PackingListPosition,
                        StringHelper.CreateFromArray(indentBettermentListArticleColorIds),
                        StringHelper.CreateFromArray(indentBettermentListPositionIds),
                        StringHelper.CreateFromArray(indentBettermentListDetailsIds),
                        StringHelper.CreateFromArray(indentBettermentListBettermentPositionId),
                        true
                    ));
                packingListPosition.HandleLacs = handleLacsCommand.NewHandleLacs;
            }
            // Storage areas are looked up only after HandleLacs is known, since it is part of the
            // query.
            packingListPosition.SetStorageAreaList(StorageAreaList.GetListWithArticle(indent.StorageLocationId, packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs));

            // Die ersten Positionen wählen bzw. Keine verwenden
            if (!currentUser.CompanyRights.CanUse(CompanyRight.UseAdvancedStockForceAreaManually))
            {
                // For users without the UseAdvancedStockForceAreaManually right, an empty area
                // list triggers GetAreaOrCreateAutoAreaCommand for the article, HandleLacs and
                // location, and the list is reloaded; the whole quantity then goes to the first
                // area.
                if (packingListPosition.StorageAreaList.Count < 1)
                {
                    GetAreaOrCreateAutoAreaCommand.Execute(packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs, newPackingList.StorageLocationId);
                    packingListPosition.SetStorageAreaList(StorageAreaList.GetListWithArticle(indent.StorageLocationId, packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs));
                }
                packingListPosition.StorageAreaList[0].AssignedValue = packingListPosition.Quantity;
            }
            else if (packingListPosition.StorageAreaList.Count == 1)
            {
                // Users with that right get an automatic assignment only when exactly one area
                // exists. Example: with quantity 50 and areas A and B, nothing is assigned for
                // them, while a user without the right would have 50 assigned to A.
                packingListPosition.StorageAreaList[0].AssignedValue = packingListPosition.Quantity;
            }
            // The returned list is new and unsaved; the caller has to save it.
            return newPackingList;
        }

        /// <summary>
        /// Lieferschein anlegen
        /// </summary>
        public static PackingList CreateNew()
        {
            // DataPortal.Create ends in DataPortal_Create, which runs Initfields.
            return DataPortal.Create<PackingList>();
        }
        /// <summary>
        /// Cancel an existing packing list
        /// An existing packing list that will be canceled
        /// no book out will be done and no calculation
        /// to book out will be done
        /// </summary>
        public static void CancelPackingList(long packingListId)
        {
            // Permission is checked through IsAllowedToDo with AccessType.Cancelation; without it
            // a SecurityException is thrown before any command runs.
            if (!IsAllowedToDo(AccessType.Cancelation))
                throw new SecurityException("User not authorized to cancel a Packinglist");
            // Works on the id only; no PackingList instance is loaded or changed here.
            PackingListCancelCommand.Execute(packingListId);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Lookup by order id; a DataPortalException is unwrapped as in GetByPackingListNumber.
        /// </summary>
        internal static PackingList GetByOrderId(long orderId)
        {
            try
            {
                return DataPortal.Fetch<PackingList>(new GetByOrderIdCriteria(orderId));
            }
            catch (DataPortalException dpe)
            {
                throw dpe.BusinessException;
            }
        }

        /// <summary>
        /// Adds every item flagged AddNow; the items are not removed from
        /// PossiblePackingListExpenseList.
        /// </summary>
        public void InsertExpensesFromPossibleExpensesList()
        {
            foreach (var item in PossiblePackingListExpenseList)
            {
                if (item.AddNow)
                    PackingListExpenseList.Add(item);
            }
        }


        #endregion

        /// <summary>
        /// Cancels in memory: sets IsCanceled, flags every expense item as canceled, then closes
        /// the list. Nothing is stored until the object is saved, when PrepareUpdate sends both
        /// flags.
        /// </summary>
        public void MarkForCanceling()
        {
            IsCanceled = true;
            foreach (var item in PackingListExpenseList)
            {
                item.IsCanceled = true;
            }
            MarkForClosing();
        }

        /// <summary>
        /// Closes the header and all storage-area positions; the change is stored on the next save.
        /// </summary>
        public void MarkForClosing()
        {
            ChangeIsClosedValues(true);
        }

        /// <summary>
        /// Goes through the IsClosed setter, so the header flag and every storage-area position get
        /// the value.
        /// </summary>
        private void ChangeIsClosedValues(bool isClosed)
        {
            IsClosed = isClosed;
            foreach (var pack in _packingListPositions)
            {
                foreach (var subPack in pack.StorageAreaPackingListPositions)
                {
                    subPack.IsClosed = isClosed;
                }
            }
        }

        /// <summary>
        /// Reopens the header and storage-area positions; IsCanceled is not touched, so a canceled
        /// list stays canceled.
        /// </summary>
        public void MarkForOpening()
        {
            ChangeIsClosedValues(false);
        }
    }
}
