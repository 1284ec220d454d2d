/*
 * Holds a source and a target id for each of four customer attributes (sign, branch, user,
 * discount), shows which customers match the sources, and replaces the values on the customers the
 * caller picks. The lookup lists that offer choices for these ids are loaded once, when the
 * instance is constructed. UpdatePreviewList builds the preview from the source ids only.
 * DoReplace then takes items chosen from that preview and runs one command per attribute, only
 * where the source and target differ and both are set. The usual order is: set the ids, call
 * UpdatePreviewList, then call DoReplace with the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Ersetzt bei ausgewählten Kunden Kennzeichen, Branchen, Betreuer und Rabatte
    /// </summary>
    [Serializable]
    public class CustomerReplace : DisposableBusinessBase<CustomerReplace>
    {
        /// <summary>
        /// Starts as an empty list and is swapped for a new instance on each preview, so a caller
        /// still holding the old PreviewList reference will not see later results.
        /// </summary>
        private CustomerSearchResultList previewList = CustomerSearchResultList.CreateNew();
        public  CustomerSearchResultList PreviewList { get { return previewList; } }
        /// <summary>
        /// These four lookup lists are loaded by field initializers on every construction and are
        /// readonly, so they are not reloaded while the instance lives.
        /// </summary>
        private readonly ShowDescriptionLookupList baseSignList = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.CustomerSign);
        private readonly ShowDescriptionLookupList baseBranchList = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.Branch);
        private readonly DiscountList baseDiscountList = DiscountList.GetList(PrimaryReferenceType.Customer);
        private readonly UserCollection baseUserList = UserCollection.GetList(true);
        public ShowDescriptionLookupList BaseSignList { get { return baseSignList; } }
        public ShowDescriptionLookupList BaseBranchList { get { return baseBranchList; } }
        public DiscountList BaseDiscountList { get { return baseDiscountList; } }
        public UserCollection BaseUserList { get { return baseUserList; } }

        /// <summary>
        /// Each id pair uses 0 to mean "nothing chosen"; DoReplace skips a pair when either side is
        /// 0 or both sides are equal.
        /// </summary>
        private static readonly Csla.PropertyInfo<long> SourceSignIdProperty = RegisterProperty<long>(t => t.SourceSignId);
        public long SourceSignId
        {
            get { return GetProperty<long>(SourceSignIdProperty); }
            set { SetProperty<long>(SourceSignIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> TargetSignIdProperty = RegisterProperty<long>(t => t.TargetSignId);
        public long TargetSignId
        {
            get { return GetProperty<long>(TargetSignIdProperty); }
            set { SetProperty<long>(TargetSignIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> SourceBranchIdProperty = RegisterProperty<long>(t => t.SourceBranchId);
        public long SourceBranchId
        {
            get { return GetProperty<long>(SourceBranchIdProperty); }
            set { SetProperty<long>(SourceBranchIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> TargetBranchIdProperty = RegisterProperty<long>(t => t.TargetBranchId);
        public long TargetBranchId
        {
            get { return GetProperty<long>(TargetBranchIdProperty); }
            set { SetProperty<long>(TargetBranchIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> SourceDiscountIdProperty = RegisterProperty<long>(t => t.SourceDiscountId);
        public long SourceDiscountId
        {
            get { return GetProperty<long>(SourceDiscountIdProperty); }
            set { SetProperty<long>(SourceDiscountIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> TargetDiscountIdProperty = RegisterProperty<long>(t => t.TargetDiscountId);
        public long TargetDiscountId
        {
            get { return GetProperty<long>(TargetDiscountIdProperty); }
            set { SetProperty<long>(TargetDiscountIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> SourceUserIdProperty = RegisterProperty<long>(t => t.SourceUserId);
        public long SourceUserId
        {
            get { return GetProperty<long>(SourceUserIdProperty); }
            set { SetProperty<long>(SourceUserIdProperty, value); }
        }
        private static readonly Csla.PropertyInfo<long> TargetUserIdProperty = RegisterProperty<long>(t => t.TargetUserId);
        public long TargetUserId
        {
            get { return GetProperty<long>(TargetUserIdProperty); }
            set { SetProperty<long>(TargetUserIdProperty, value); }
        }

        /// <summary>
        /// Protected, so callers outside the class hierarchy go through CreateNewCustomerReplace.
        /// </summary>
        protected CustomerReplace() { }

        /// <summary>
        /// Builds the instance with new rather than through the data portal.
        /// </summary>
        public static CustomerReplace CreateNewCustomerReplace()
        {
            return new CustomerReplace();
        }
        public void UpdatePreviewList()
        {
            // Only the four source ids are passed, so changing a target id never changes the
            // preview.
            var list = Csla.DataPortal.Execute<CustomerReplaceGetPreviewCommand>(new CustomerReplaceGetPreviewCommand(SourceBranchId, SourceSignId, SourceUserId, SourceDiscountId)).Result;
            previewList = list;
        }
        public void DoReplace(List<CustomerSearchResultItem> selectedItems)
        {
            // Selected items are reduced to their CustomerId values; duplicates are kept as given.
            var ids = new List<long>();
            foreach (var customerSearchResultItem in selectedItems)
            {
                ids.Add(customerSearchResultItem.CustomerId);
            }
            // With an empty selection no command runs at all.
            if (ids.Count == 0)
                return;
            // The text form of the ids is used only by the discount replacement; the other three
            // commands take the id list itself.
            var list = new ArrayList(ids);
            var idText = StringHelper.CreateFromArray(list);
            // Each of the four blocks is tested on its own, so one call can run several
            // replacements, in the order sign, branch, user, discount. Example: SourceSignId 5 and
            // TargetSignId 7 runs the sign command; 5 and 5, or 5 and 0, skips it.
            if (SourceSignId != TargetSignId && SourceSignId != 0 && TargetSignId != 0)
            {
                Beldelin.PromotionalOffice.Library.Commands.PersonManagement.ReplaceCustomerSignsForCustomerCommand.Execute(ids, SourceSignId, TargetSignId);
            }
            if (SourceBranchId != TargetBranchId && SourceBranchId != 0 && TargetBranchId != 0)
            {
                Beldelin.PromotionalOffice.Library.Commands.PersonManagement.ReplaceBrachesForCustomerCommand.Execute(ids, SourceBranchId, TargetBranchId);
            }
            if (SourceUserId != TargetUserId && SourceUserId != 0 && TargetUserId != 0)
            {
                ChangeCustomerAgendCommand.Execute(ids, SourceUserId, TargetUserId);
            }
            if (SourceDiscountId != TargetDiscountId && SourceDiscountId != 0 && TargetDiscountId != 0)
            {
                // The discount case goes through the generic replace command, with the attribute
                // named by the text "Discount".
                Csla.DataPortal.Execute<CustomerReplaceSourceCommand>(new CustomerReplaceSourceCommand(idText, "Discount", SourceDiscountId, TargetDiscountId));
            }

        }

    }
}
