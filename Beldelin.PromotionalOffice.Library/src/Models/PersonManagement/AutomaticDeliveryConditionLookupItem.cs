/*
 * Read-only lookup entry holding a delivery condition's id and description, loaded as a child from
 * a reader that the lookup list positions. Key exposes the id for the Guid lookup-control
 * interface.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class AutomaticDeliveryConditionLookupItem : DisposableReadOnlyBase<AutomaticDeliveryConditionLookupItem>, IAssignEditGuidLookUpControlData
    {
        #region Properties

        private static readonly PropertyInfo<Guid> AutomaticDeliveryConditionIdProperty = RegisterProperty<Guid>(p => p.AutomaticDeliveryConditionId);
        public Guid AutomaticDeliveryConditionId
        {
            get { return GetProperty(AutomaticDeliveryConditionIdProperty); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
        }

        public Guid Key
        {
            get { return AutomaticDeliveryConditionId; }
        }

        #endregion

        #region Factory methods
        /// <summary>
        /// Goes through DataPortal.FetchChild, which creates the item and invokes Child_Fetch with
        /// this reader on the current row.
        /// </summary>
        internal static AutomaticDeliveryConditionLookupItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<AutomaticDeliveryConditionLookupItem>(reader);
        }
        #endregion

        #region Data access
        /// <summary>
        /// Reads by position, so the query must return the id at ordinal 0 and the description at
        /// ordinal 1, as AutomaticDeliveryConditionLookupList selects them.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            LoadProperty(AutomaticDeliveryConditionIdProperty, reader.GetGuid(0));
            LoadProperty(DescriptionProperty, reader.GetString(1));
        }
        #endregion
    }
}
