using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security;

using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Editable list of Catalog entries for one PrimaryReferenceType; saving it publishes a
    /// CatalogListUpdatedEvent carrying that type.
    /// </summary>
    [Serializable]
    public class CatalogList : DisposableBusinessListBase<CatalogList, Catalog>
    {
        /// <summary>
        /// Every row added through data binding gets the list's ReferenceType, so new entries are
        /// saved under the same reference type as the loaded ones.
        /// </summary>
        protected override object AddNewCore()
        {
            var newCatalog = Catalog.NewCatalog();
            newCatalog.PrimaryReferenceTypeId = (int)ReferenceType;
            Add(newCatalog);
            return newCatalog;
        }

        #region Business Methods

        [Serializable]
        private class FilterCriteria
        {
            public readonly PrimaryReferenceType PrimaryReferenceTypeId;

            public FilterCriteria(PrimaryReferenceType primaryReferenceTypeId)
            {
                PrimaryReferenceTypeId = primaryReferenceTypeId;
            }
        }
        #endregion // Business Methods

        #region Factory Methods
        /// <summary>
        /// Determines whether this instance [can get object].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can get object]; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanGetObject()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can add a new object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanAddObject()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can edit the object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can edit object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanEditObject()
        {
            return true;
        }


        /// <summary>
        /// Determines whether this instance can delete the object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can delete object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanDeleteObject()
        {
            return true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogList"/> class.
        /// </summary>
        protected CatalogList()
        { }


        /// <summary>
        /// Factory method. Creates a new <see cref="CatalogList"/> collection.
        /// </summary>
        /// <returns>A reference to the created <see cref="CatalogList"/> collection.</returns>
        public static CatalogList NewCatalogList(PrimaryReferenceType referenceType)
        {
            if ( !CanAddObject() )
                throw new SecurityException("User not authorized to add a CatalogList");

            return new CatalogList(referenceType);
        }

        /// <summary>
        /// Factory method. Loads a <see cref="CatalogList"/> collection.
        /// </summary>
        /// <returns>A reference to the fetched <see cref="CatalogList"/> collection.</returns>
        public static CatalogList GetList(PrimaryReferenceType primaryReferenceTypeId)
        {
            if ( !CanGetObject() )
                throw new SecurityException("User not authorized to view a CatalogList");

            // ReferenceType is set after the fetch because DataPortal_Fetch only receives the
            // criteria; without this line AddNewCore would stamp new rows with the default enum
            // value.
            var retVal = DataPortal.Fetch<CatalogList>(new FilterCriteria(primaryReferenceTypeId));
            retVal.ReferenceType = primaryReferenceTypeId;
            return retVal;
        }
        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="CatalogList"/> collection from the database.
        /// </summary>
        /// <param name="criteria">The filter criteria.</param>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List change events stay off while rows are added and flagged, so bound controls get
            // no per-row notifications; every path out of the method must turn them back on.
            RaiseListChangedEvents = false;

            using (var ctx = Database.GetConnectionManager())
            {
                ExecuteFetch(ctx.Connection, criteria);
            }

            // The setting is read on each fetch; when it is false, CheckListForDuplicates returns
            // at once and no HasDuplicates flag is ever set, including on later edits.
            checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");
            CheckListForDuplicates();

            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Executes the fetch.
        /// </summary>
        /// <param name="cn">The cn.</param>
        /// <param name="criteria">The criteria.</param>
        private void ExecuteFetch(SqlConnection cn, FilterCriteria criteria)
        {
            using (var cmd = cn.CreateCommand())
            {
                SQLCatalog.GetList.PrepareSqlCommand(cmd);

                cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = criteria.PrimaryReferenceTypeId;

                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        Add(Catalog.GetCatalog(dr));
                    }
                }
            }
        }

        /// <summary>
        /// Updates in DB.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            int refType;
            using (var ctx = Database.GetConnectionManager())
            {
                // Deleted rows are removed before inserts and updates, so a replacement entry can
                // reuse a value that a deleted row held.
                foreach (var item in DeletedList)
                {
                    item.DeleteSelf(ctx.Connection);
                }
                // Clearing DeletedList keeps a second save from deleting the same rows again.
                DeletedList.Clear();

                foreach (var item in this)
                {
                    if ( item.IsNew )
                        item.Insert(ctx.Connection);
                    else
                        item.Update(ctx.Connection);
                }
            }

            // -999 marks "no rows"; an empty list publishes nothing, even when the save only
            // deleted rows. The first row's PrimaryReferenceTypeId stands for the whole list,
            // which assumes all rows share one type.
            refType = -999;
            foreach (var item in this)
            {
                refType = item.PrimaryReferenceTypeId;
                break;
            }
            if ( refType != -999 )
                ServiceBusHelper.Publish(new CatalogListUpdatedEvent { PriRefType = refType });

            RaiseListChangedEvents = true;
        }

        #endregion


        #region Additional Methods

        private CatalogList(PrimaryReferenceType type)
        {
            ReferenceType = type;
        }



        /// <summary>
        /// Returns the last entry with a matching Id, or null when none matches.
        /// </summary>
        internal Catalog GetByCatalogId(long catalogId)
        {
            Catalog retVal = null;

            foreach (var item in this)
            {
                if ( item.Id == catalogId )
                    retVal = item;
            }

            return retVal;
        }
        #endregion

        #region Properties


        /// <summary>
        /// Reentrancy guard: setting HasDuplicates on a child raises OnChildChanged, which would
        /// otherwise start a new check from inside the running one.
        /// </summary>
        private bool checkDuplicatesRunning;
        private bool checkDuplicatesEnabled;
        private PromotionalOffice.Common.PrimaryReferenceType referenceType;

        public PrimaryReferenceType ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }

        #endregion Properties

        #region Check for duplicate and set to property

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        /// <summary>
        /// The duplicate check runs before the base handler, so listeners to ChildChanged already
        /// see updated HasDuplicates flags.
        /// </summary>
        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        /// <summary>
        /// Checks the list for duplicates
        /// </summary>
        private void CheckListForDuplicates()
        {
            if ( checkDuplicatesRunning || !checkDuplicatesEnabled )
                return;

            checkDuplicatesRunning = true;
            var showList = new Dictionary<string, int>();

            // Counts each Show value with an ordinal, case-sensitive match, e.g. "A","a","A" gives
            // A→2, a→1, so only the two "A" rows are flagged. A null Show throws when used as a
            // dictionary key.
            foreach (var item in this)
            {
                if ( showList.ContainsKey(item.Show) )
                    showList[item.Show]++;
                else
                    showList.Add(item.Show, 1);
            }
            foreach (var item in this)
            {
                item.HasDuplicates = ( showList[item.Show] > 1 );
            }

            checkDuplicatesRunning = false;
        }

        #endregion
    }
}
