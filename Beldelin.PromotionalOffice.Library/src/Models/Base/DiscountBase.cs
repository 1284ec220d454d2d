/*
 * Defines a generic CSLA editable base for discount records: ids, an owner, short and long text,
 * minimum and maximum bounds for order units and order value, a byte amount, a boolean type flag
 * and an article group id. Business rules make the two text properties required and apply
 * POMaxLength to them with limits of 10 and 40. Child_Create fills the object from a
 * PersonManagement Discount, turning the source's discount mode into the boolean flag and a
 * missing article group into 0. Child_Insert receives an owner and returns without doing anything.
 */
using System;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// The constraint makes T the concrete subclass, so the inherited CSLA members are typed to it.
    /// </summary>
    [Serializable]
    public class DiscountBase<T> : DisposableBusinessBase<T> where T : DiscountBase<T>
    {
        //-------------------------------------------------------------
        //PROPERTIES
        //-------------------------------------------------------------

        #region Properties
        //-------------------------------------------------------------
        //Definition
        //-------------------------------------------------------------
        private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
        /// <summary>
        /// Every property below is registered once per type, and its accessors go through
        /// GetProperty and SetProperty on that PropertyInfo.
        /// </summary>
        private static readonly PropertyInfo<long> DiscountIdProperty = RegisterProperty<long>(p => p.DiscountId);
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        private static readonly PropertyInfo<long> OwnerIdProperty = RegisterProperty<long>(p => p.OwnerId);
        /// <summary>
        /// Unit bounds are long while the order value bounds below are int; each bound is a
        /// separate property with no rule here linking min to max.
        /// </summary>
        private static readonly PropertyInfo<long> OrderAmountOfUnitsMinProperty = RegisterProperty<long>(p => p.OrderAmountOfUnitsMin);
        private static readonly PropertyInfo<long> OrderAmountOfUnitsMaxProperty = RegisterProperty<long>(p => p.OrderAmountOfUnitsMax);
        private static readonly PropertyInfo<int> OrderValueMinProperty = RegisterProperty<int>(p => p.OrderValueMin);
        private static readonly PropertyInfo<int> OrderValueMaxProperty = RegisterProperty<int>(p => p.OrderValueMax);
        /// <summary>
        /// A byte, so Value can only hold 0 to 255.
        /// </summary>
        private static readonly PropertyInfo<byte> ValueProperty = RegisterProperty<byte>(p => p.Value);
        /// <summary>
        /// True means the source discount mode was Percent, as set in Child_Create; any other mode
        /// gives false.
        /// </summary>
        private static readonly PropertyInfo<bool> DiscountTypeProperty = RegisterProperty<bool>(p => p.DiscountType);
        private static readonly PropertyInfo<long> ArticleGroupIdProperty = RegisterProperty<long>(p => p.ArticleGroupId);
        //-------------------------------------------------------------
        //Getter/Setters
        //-------------------------------------------------------------
        /// <summary>
        /// PrimaryId
        /// </summary>
        public long PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            // Only subclasses can set the id; Child_Create does not assign it, so it keeps its
            // default of 0 there.
            protected set { SetProperty(PrimaryIdProperty, value); }
        }
        /// <summary>
        /// DiscountId
        /// </summary>
        public long DiscountId
        {
            get { return GetProperty(DiscountIdProperty); }
            set { SetProperty(DiscountIdProperty, value); }
        }
        /// <summary>
        /// Show
        /// </summary>
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }
        /// <summary>
        /// OwnerId
        /// </summary>
        public long OwnerId
        {
            get { return GetProperty(OwnerIdProperty); }
            set { SetProperty(OwnerIdProperty, value); }
        }
        /// <summary>
        /// OrderAmountOfUnitsMin
        /// </summary>
        public long OrderAmountOfUnitsMin
        {
            get { return GetProperty(OrderAmountOfUnitsMinProperty); }
            set { SetProperty(OrderAmountOfUnitsMinProperty, value); }
        }
        /// <summary>
        /// OrderAmountOfUnitsMax
        /// </summary>
        public long OrderAmountOfUnitsMax
        {
            get { return GetProperty(OrderAmountOfUnitsMaxProperty); }
            set { SetProperty(OrderAmountOfUnitsMaxProperty, value); }
        }
        /// <summary>
        /// OrderValueMin
        /// </summary>
        public int OrderValueMin
        {
            get { return GetProperty(OrderValueMinProperty); }
            set { SetProperty(OrderValueMinProperty, value); }
        }
        /// <summary>
        /// OrderValueMax
        /// </summary>
        public int OrderValueMax
        {
            get { return GetProperty(OrderValueMaxProperty); }
            set { SetProperty(OrderValueMaxProperty, value); }
        }
        /// <summary>
        /// Value
        /// </summary>
        public byte Value
        {
            get { return GetProperty(ValueProperty); }
            set { SetProperty(ValueProperty, value); }
        }
        /// <summary>
        /// DiscountType
        /// </summary>
        public bool DiscountType
        {
            get { return GetProperty(DiscountTypeProperty); }
            set { SetProperty(DiscountTypeProperty, value); }
        }
        /// <summary>
        /// ArticleGroupId
        /// </summary>
        public long ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            set { SetProperty(ArticleGroupIdProperty, value); }
        }
        #endregion

        //-------------------------------------------------------------
        //BUSINESS RULES
        //-------------------------------------------------------------

        #region Business Rules

        /// <summary>
        /// Business rules that are used in the DataPortal_Insert, DataPortal_Update and DataPortal_DeleteFetchSelf
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Each Required is added before the POMaxLength for the same property, so both run
            // whenever that property changes.
            BusinessRules.AddRule(new Required(ShowProperty));
            // POMaxLength comes from the static import of CommonRule and is given 10 for Show here
            // and 40 for Description below.
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 40));
        }

        #endregion

        //-------------------------------------------------------------
        //CHILD AND ROOT
        //-------------------------------------------------------------

        protected void Child_Create(Models.PersonManagement.Discount item)
        {
            // BypassPropertyChecks suspends CSLA authorization and rule checks while the values
            // are copied in, so no rule runs for each assignment.
            using (BypassPropertyChecks)
            {
                // OwnerId and PrimaryId are not copied from the source and keep their defaults.
                DiscountId = item.DiscountId;
                Show = item.Show;
                Description = item.Description;
                OrderAmountOfUnitsMin = item.OrderAmountOfUnitsMin;
                OrderAmountOfUnitsMax = item.OrderAmountOfUnitsMax;
                OrderValueMin = item.OrderValueMin;
                OrderValueMax = item.OrderValueMax;
                Value = item.Value;
                // An enum is mapped onto the boolean: a source mode of
                // Statics.DiscountMode.Percent stores true, every other mode stores false.
                DiscountType = item.DiscountType == Statics.DiscountMode.Percent;
                // A null source group id becomes 0 and a value such as 7 is copied as 7, so the
                // property never needs to be nullable.
                ArticleGroupId = item.ArticleGroupId.HasValue ? item.ArticleGroupId.Value : 0;
            }
        }

        /// <summary>
        /// CSLA's child data portal calls this with the parent owner on insert; the body is empty,
        /// so nothing is written from here.
        /// </summary>
        protected void Child_Insert(Interfaces.IOwner owner)
        {
        }

    }
}
