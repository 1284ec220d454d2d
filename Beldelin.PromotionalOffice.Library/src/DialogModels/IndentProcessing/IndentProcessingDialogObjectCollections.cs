/*
 * Holds the CSLA lists and items behind an indent-processing dialog: a position list with lookup
 * helpers, reservation items that get negative temporary ids, a storage-area list whose items
 * check assigned quantity against free quantity, and a plain container of created ids. Each lookup
 * scans linearly and returns the first match or null. Reservation items are built only through
 * CreateNewObject, and the reservation collection's AddNewCore also uses it, so a row added by
 * data binding gets a fresh id too. Storage-area items run their rule when AssignedQuantity is set
 * through SetProperty.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    [Serializable]
    public class IndentProcessingDialogObjectPositionCollection : BusinessBindingListBase<IndentProcessingDialogObjectPositionCollection, IndentProcessingDialogObjectPosition>
    {
        /// <summary>
        /// Blocks the binding list's built-in add-new path, such as a grid's new-row feature, so
        /// positions enter this list only through explicit Add calls with an object the caller
        /// already built.
        /// </summary>
        protected override object AddNewCore()
        {
            throw new NotSupportedException("Use Add() with new object instead");
        }

        /// <summary>
        /// Linear scan in list order, so if two positions share the id the first wins; returns null
        /// rather than throwing when nothing matches.
        /// </summary>
        public IndentProcessingDialogObjectPosition GetByIndentManagerPositionDataId(Guid indentManagerPositionDataId)
        {
            foreach (var position in this)
            {
                if (position.IndentManagerPositionDataId == indentManagerPositionDataId)
                {
                    return position;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the nested betterments of every position but returns the owning position, not
        /// the betterment; null if no betterment anywhere matches.
        /// </summary>
        public IndentProcessingDialogObjectPosition GetByIndentManagerBettermentDataId(Guid indentManagerBettermentDataId)
        {
            foreach (var position in this)
            {
                foreach (var betterment in position.Betterments)
                {
                    if (betterment.IndentManagerBettermentDataId == indentManagerBettermentDataId)
                    {
                        return position;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match pattern keyed on ArticleId; when several positions carry one article,
        /// only the earliest in the list is returned.
        /// </summary>
        public IndentProcessingDialogObjectPosition GetByArticleId(long articleId)
        {
            foreach (var position in this)
            {
                if (position.ArticleId == articleId)
                {
                    return position;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class IndentProcessingDialogObjectReservationItem : BusinessBase<IndentProcessingDialogObjectReservationItem>
    {
        /// <summary>
        /// Read-only to callers: the value is set only by LoadProperty in CreateUniqueId, which
        /// does not mark the object dirty or run rules.
        /// </summary>
        public long IndentProcessingDialogObjectReservationItemId => GetProperty(IndentProcessingDialogObjectReservationItemIdProperty);
        private static readonly PropertyInfo<long> IndentProcessingDialogObjectReservationItemIdProperty = RegisterProperty<long>(p => p.IndentProcessingDialogObjectReservationItemId);
        /// <summary>
        /// Static, so one counter is shared by every instance in the process and is never reset;
        /// successive creations yield -1, -2, -3 and so on.
        /// </summary>
        private static long lastNewId = 0;

        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        public long StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }
        private static readonly PropertyInfo<long> StorageLocationIdProperty = RegisterProperty<long>(p => p.StorageLocationId);

        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);

        public Quantity ExtraQuantity
        {
            get { return GetProperty(ExtraQuantityProperty); }
            set { SetProperty(ExtraQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> ExtraQuantityProperty = RegisterProperty<Quantity>(p => p.ExtraQuantity);

        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }
        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);

        public byte[] IndentTimestamp
        {
            get { return GetProperty(IndentTimestampProperty); }
            set { SetProperty(IndentTimestampProperty, value); }
        }
        private static readonly PropertyInfo<byte[]> IndentTimestampProperty = RegisterProperty<byte[]>(p => p.IndentTimestamp);

        /// <summary>
        /// Private so that callers must go through CreateNewObject and every instance receives an
        /// id.
        /// </summary>
        private IndentProcessingDialogObjectReservationItem()
        {
        }

        public static IndentProcessingDialogObjectReservationItem CreateNewObject()
        {
            var result = DataPortal.CreateChild<IndentProcessingDialogObjectReservationItem>();
            // The id is loaded after the data portal returns, so it is set whatever the child
            // create does.
            result.CreateUniqueId();
            return result;
        }

        private void CreateUniqueId()
        {
            // Interlocked.Decrement keeps ids distinct even when items are created on several
            // threads at once.
            LoadProperty(IndentProcessingDialogObjectReservationItemIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }
    }

    [Serializable]
    public class IndentProcessingDialogObjectReservationItemCollection : BusinessBindingListBase<IndentProcessingDialogObjectReservationItemCollection, IndentProcessingDialogObjectReservationItem>
    {
        /// <summary>
        /// Unlike the position collection, binding's add-new is supported: the item comes from the
        /// factory so it has its unique id, is added, and is returned for the UI to edit.
        /// </summary>
        protected override object AddNewCore()
        {
            var result = IndentProcessingDialogObjectReservationItem.CreateNewObject();
            Add(result);
            return result;
        }
    }

    [Serializable]
    public class IndentProcessingDialogObjectStorageAreaCollection :
        BusinessBindingListBase<IndentProcessingDialogObjectStorageAreaCollection, IndentProcessingDialogObjectStorageAreaItem>
    {
    }

    [Serializable]
    public class IndentProcessingDialogObjectStorageAreaItem : BusinessBase<IndentProcessingDialogObjectStorageAreaItem>
    {
        /// <summary>
        /// Instances are made with new rather than through the data portal, so the constructor
        /// marks each one as a child itself.
        /// </summary>
        public IndentProcessingDialogObjectStorageAreaItem()
        {
            MarkAsChild();
        }

        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }
        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);

        public Quantity QuantityTotal
        {
            get { return GetProperty(QuantityTotalProperty); }
            set { SetProperty(QuantityTotalProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> QuantityTotalProperty = RegisterProperty<Quantity>(p => p.QuantityTotal);

        public Quantity QuantityFreeToUse
        {
            get { return GetProperty(QuantityFreeToUseProperty); }
            set { SetProperty(QuantityFreeToUseProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> QuantityFreeToUseProperty = RegisterProperty<Quantity>(p => p.QuantityFreeToUse);

        public Quantity AssignedQuantity
        {
            get { return GetProperty(AssignedQuantityProperty); }
            set { SetProperty(AssignedQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> AssignedQuantityProperty = RegisterProperty<Quantity>(p => p.AssignedQuantity);

        public int StorageAreaId
        {
            get { return GetProperty(StorageAreaIdProperty); }
            set { SetProperty(StorageAreaIdProperty, value); }
        }
        private static readonly PropertyInfo<int> StorageAreaIdProperty = RegisterProperty<int>(p => p.StorageAreaId);

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Validation is attached to AssignedQuantity only, so the rule runs when that property
            // changes.
            BusinessRules.AddRule(new CheckAssignedValueRule(AssignedQuantityProperty));
        }

        private class CheckAssignedValueRule : Csla.Rules.BusinessRule
        {
            public CheckAssignedValueRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Only the primary property is declared as input; QuantityFreeToUse is read
                // straight from the target, so changing it alone does not rerun this rule.
                this.InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var target = context.Target as IndentProcessingDialogObjectStorageAreaItem;
                if (target == null)
                    return;

                // An error needs both conditions: assigned above free and the user holding the
                // company right. With free 10 and assigned 12 the error appears only for a user
                // with the right; assigned 10 passes because the comparison is strict.
                if (target.AssignedQuantity > target.QuantityFreeToUse && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.AllowToCreateIndentPositionsInMission))
                {
                    // The message is looked up by its translation key at rule time through the
                    // rules context's translator service.
                    string languageText = DefaultBusinessRulesContext.Current.GetService<Beldelin.PromotionalOffice.Module.Translator.ITranslatorModule>().GetLanguageString("AssignedToMuch");
                    context.AddErrorResult(PrimaryProperty, languageText);
                }
            }
        }
    }

    [Serializable]
    public class IndentProcessingResult
    {
        public IndentProcessingResult()
        {
            this.CreatedOrderIds = new List<long>();
            this.CreatedDeliveryNoteIds = new List<long>();
            this.CreatedOrderIdsForVirtualDeliveryNote = new List<long>();
        }

        public List<long> CreatedOrderIds { get; private set; }

        public List<long> CreatedDeliveryNoteIds { get; private set; }

        public List<long> CreatedOrderIdsForVirtualDeliveryNote { get; private set; }
    }
}
