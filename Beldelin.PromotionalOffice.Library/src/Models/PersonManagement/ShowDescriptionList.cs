/*
 * Loads, edits and saves the Show/Description rows of the one table chosen by the source type, and
 * can mark entries whose Show value repeats. GetList fetches the rows through the data portal, and
 * DataPortal_Fetch reads the DisallowDuplicateShowValues setting only after the rows are loaded,
 * then runs one duplicate pass. Later passes run when an item is removed, when a child changes, or
 * when ForceDuplicateCheck is called. A save updates the children inside a transaction scope and
 * then publishes a ShowDescriptionListUpdatedEvent carrying the source type.
 */
#pragma warning disable 1591

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Csla;
    using Csla.Core;
    using PromotionalOffice.ServiceBus;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Interfaces;

    [Serializable]
    public class ShowDescriptionList : DisposableBusinessListBase<ShowDescriptionList, ShowDescriptionItem>
    {
        private ShowDescriptionSourceEnum _sourceType;
        /// <summary>
        /// Reentrancy guard. If setting HasDuplicates raises a child change, OnChildChanged would
        /// call the check again, and this flag makes that nested call return at once.
        /// </summary>
        private bool _checkDuplicatesRunning;
        /// <summary>
        /// False until DataPortal_Fetch reads the setting. ForceDuplicateCheck sets it to true
        /// whatever the setting says.
        /// </summary>
        private bool _checkDuplicatesEnabled;

        protected override object AddNewCore()
        {
            var item = ShowDescriptionItem.CreateNewObject(_sourceType);
            Add(item);
            return item;
        }

        protected void DataPortal_Fetch(ShowDescriptionSourceEnum sourceType)
        {
            // Must be set before SetCommandTextFetchList, because the switch there reads it.
            _sourceType = sourceType;

            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    this.SetCommandTextFetchList(cmd);
                    var reader = cmd.ExecuteSafeReader();
                    while (reader.Read())
                    {
                        this.Add(ShowDescriptionItem.FetchItem(reader, _sourceType));
                    }
                }
            }
            // Read after the rows are added, so loading does no per-item checks. The single call
            // below then flags all duplicates at once.
            this._checkDuplicatesEnabled = PromotionalOffice.Library.Models.SettingsManagement.POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        /// <summary>
        /// Csla runs this method inside a TransactionScope. List-changed events are turned off
        /// while the children save and back on after the event is published.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            // ctx is not referenced; the using keeps the connection manager open for the duration
            // of Child_Update.
            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                this.Child_Update();
            }
            // Published only after Child_Update returns. Typ is the integer value of SourceType.
            ServiceBusHelper.Publish(new Servicebus.Messages.ShowDescriptionListUpdatedEvent
            {
                Typ = (int)this.SourceType
            });
            RaiseListChangedEvents = true;
        }

        public static ShowDescriptionList GetList(ShowDescriptionSourceEnum sourceType)
        {
            try
            {
                // The DataPortalException is unwrapped so that callers receive the business
                // exception.
                return DataPortal.Fetch<ShowDescriptionList>(sourceType);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public ShowDescriptionSourceEnum SourceType { get { return this._sourceType; } }

        #region Event handlers

        /// <summary>
        /// The count is taken again after removal. For example, with two items showing "A",
        /// removing one clears HasDuplicates on the other.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        /// <summary>
        /// The flags are updated before base raises the change, so handlers see current
        /// HasDuplicates values.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            this.CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        #endregion Event handlers

        /// <summary>
        /// First counts each Show value, then flags every item whose count is above 1. For example,
        /// "A","B","A" gives A:2 and B:1, so the first and third items are flagged. The comparison
        /// uses the dictionary's default string comparer, which is case-sensitive. A null Show
        /// cannot be used as a dictionary key.
        /// </summary>
        private void CheckListForDuplicates()
        {
            if (this._checkDuplicatesRunning || !this._checkDuplicatesEnabled)
            {
                return;
            }
            this._checkDuplicatesRunning = true;
            var showList = new Dictionary<string, int>();
            foreach (var item in this)
            {
                if (showList.ContainsKey(item.Show))
                {
                    showList[item.Show]++;
                }
                else
                {
                    showList.Add(item.Show, 1);
                }
            }
            foreach (var item in this)
            {
                item.HasDuplicates = showList[item.Show] > 1;
            }
            this._checkDuplicatesRunning = false;
        }

        #region DataFetching Methodcontainer

        /// <summary>
        /// Every query returns the id, Show, Description and TIMESTAMP columns in that order, so
        /// one ShowDescriptionItem.FetchItem can read any table. None and any unlisted value throw.
        /// </summary>
        private void SetCommandTextFetchList(global::Devart.Data.SqlServer.SqlCommand command)
        {
            switch (this._sourceType)
            {
                case ShowDescriptionSourceEnum.None:
                    throw new InvalidOperationException("SourceNotSet");
                case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    command.CommandText = @"
SELECT 
	[CustomerSelectableInfoId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[CustomerSelectableInfo]";
                    break;
                case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    command.CommandText = @"
SELECT 
	[SecondaryMailingSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[SecondaryMailingSign]";
                    break;
                case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    command.CommandText = @"
SELECT 
	[SecondaryCustomerSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[SecondaryCustomerSign]";
                    break;
                case ShowDescriptionSourceEnum.AdditionalMailingSign:
                    command.CommandText = @"
SELECT 
	[AdditionalMailingSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[AdditionalMailingSign]";
                    break;
                case ShowDescriptionSourceEnum.PriceGroupSign:
                    command.CommandText = @"
SELECT 
	[PriceGroupSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[PriceGroupSign]";
                    break;
                case ShowDescriptionSourceEnum.RejectionReason:
                    command.CommandText = @"
SELECT 
	[RejectionReasonId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[RejectionReason]";
                    break;
                case ShowDescriptionSourceEnum.Branch:
                    command.CommandText = @"
SELECT 
	[BranchId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[Branch]";
                    break;
                case ShowDescriptionSourceEnum.CustomerSign:
                    command.CommandText = @"
SELECT 
	[CustomerSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[CustomerSign]";
                    break;
                case ShowDescriptionSourceEnum.SupplierSign:
                    command.CommandText = @"
SELECT 
	[SupplierSignId],
	[Show],
	[Description],
	[TIMESTAMP]
FROM 
	[SupplierSign]";
                    break;
                default:
                    throw new NotImplementedException("UnknownSourceType:" + this._sourceType.ToString());
            }
        }

        #endregion DataFetching Methodcontainer

        /// <summary>
        /// Returns the first item whose PrimaryId matches, or null.
        /// </summary>
        public ShowDescriptionItem GetItemById(long primaryId)
        {
            foreach (ShowDescriptionItem item in this)
            {
                if (item.PrimaryId == primaryId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first exact, case-sensitive Show match, or null.
        /// </summary>
        public ShowDescriptionItem GetItemByShow(string show)
        {
            foreach (ShowDescriptionItem item in this)
            {
                if (item.Show == show)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns checking on for the rest of this list's life, ignoring the setting, and runs a
        /// pass now.
        /// </summary>
        public void ForceDuplicateCheck()
        {
            this._checkDuplicatesEnabled = true;
            this.CheckListForDuplicates();
        }

        /// <summary>
        /// Each item is tested on Show first and then on Description, and the first item that
        /// matches either field wins. For example, an earlier item whose Description equals the
        /// search value is returned before a later item whose Show equals it. Returns null if
        /// nothing matches.
        /// </summary>
        public ShowDescriptionItem GetItemByShowOrDescription(string searchValue)
        {
            foreach (var item in this)
            {
                if (item.Show == searchValue)
                {
                    return item;
                }
                if (item.Description == searchValue)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
