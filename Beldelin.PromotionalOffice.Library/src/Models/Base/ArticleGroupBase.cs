/*
 * Defines a generic base for article group business objects. It holds seven CSLA managed
 * properties backed by static PropertyInfo registrations, plus validation rules on the text and
 * date fields. It also has a child-create path that copies values from an ArticleGroup. The
 * self-referencing type parameter lets each subclass reuse this property set while keeping its own
 * strongly typed CSLA identity.
 */
using System;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Interfaces;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// The constraint T : ArticleGroupBase&lt;T&gt; lets the registration lambdas below reach these
    /// properties through p. Static fields in a generic class exist once per closed type, so each
    /// subclass gets its own set of PropertyInfo objects.
    /// </summary>
    [Serializable]
    public class ArticleGroupBase<T> : DisposableBusinessBase<T> where T : ArticleGroupBase<T>
    {
        private static readonly PropertyInfo<Int64> PrimaryIdProperty = RegisterProperty<Int64>(p => p.PrimaryId);

        /// <summary>
        /// The setters for PrimaryId and ArticleGroupId are protected, so only subclasses can
        /// assign the identifiers and outside code can only read them.
        /// </summary>
        public Int64 PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            protected set { SetProperty(PrimaryIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64> ArticleGroupIdProperty = RegisterProperty<Int64>(p => p.ArticleGroupId);
        public Int64 ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            protected set { SetProperty(ArticleGroupIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        private static readonly PropertyInfo<Decimal> PremiumRateProperty = RegisterProperty<Decimal>(p => p.PremiumRate);
        public Decimal PremiumRate
        {
            get { return GetProperty(PremiumRateProperty); }
            set { SetProperty(PremiumRateProperty, value); }
        }

        private static readonly PropertyInfo<SmartDate> UpdateTimeInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateTimeInternal);
        public SmartDate UpdateTimeInternal
        {
            get { return GetProperty(UpdateTimeInternalProperty); }
            set { SetProperty(UpdateTimeInternalProperty, value); }
        }
        private static readonly PropertyInfo<Int64> OwnerIdProperty = RegisterProperty<Int64>(p => p.OwnerId);
        public Int64 OwnerId
        {
            get { return GetProperty(OwnerIdProperty); }
            set { SetProperty(OwnerIdProperty, value); }
        }

        /// <summary>
        /// These rules add to whatever the base class registers. Show and Description must be
        /// present and are capped by POMaxLength at 10 and 80, and UpdateTimeInternal is required.
        /// PremiumRate and OwnerId get no rules here.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
            BusinessRules.AddRule(new Required(UpdateTimeInternalProperty));
        }

        protected void Child_Create(ArticleGroup articleGroup)
        {
            // BypassPropertyChecks lets the protected setters be assigned without per-property
            // authorization and rule checks while the object is being created. UpdateTimeInternal,
            // OwnerId and PrimaryId are not copied from the ArticleGroup and are left unset here.
            using(BypassPropertyChecks)
            {
                ArticleGroupId = articleGroup.ArticleGroupId;
                Show = articleGroup.Show;
                Description = articleGroup.Description;
                PremiumRate = articleGroup.PremiumRate;
            }
        }

        protected void Child_Insert(IOwner owner)
        {
        }
    }
}
