/*
 * Defines a generic base for branch business objects. It holds an id, a branch id, display text
 * and an owner id as CSLA managed properties, with required and length rules on the two text
 * fields. Subclasses fill it from a lookup item through Child_Create.
 */
using System;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Interfaces;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// The self-referencing constraint gives the registration lambdas typed access to these
    /// properties. Each closed subclass type gets its own static PropertyInfo fields.
    /// </summary>
    [Serializable]
    public class BranchBase<T> : DisposableBusinessBase<T> where T : BranchBase<T>
    {
        private static readonly PropertyInfo<Int64> PrimaryIdProperty = RegisterProperty<Int64>(p => p.PrimaryId);
        public Int64 PrimaryId
        {
            get{ return GetProperty(PrimaryIdProperty); }
            protected set{ SetProperty(PrimaryIdProperty, value); }
         }

        private static readonly PropertyInfo<Int64> BranchIdProperty = RegisterProperty<Int64>(p => p.BranchId);
        public Int64 BranchId
        {
            get{ return GetProperty(BranchIdProperty); }
            set{ SetProperty(BranchIdProperty, value); }
        }
        
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get{ return GetProperty(ShowProperty); }
            set{SetProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get{ return GetProperty(DescriptionProperty); }
            set{ SetProperty(DescriptionProperty, value); }
        }

        private static readonly PropertyInfo<Int64> OwnerIdProperty = RegisterProperty<Int64>(p => p.OwnerId);
        public Int64 OwnerId
        {
            get{ return GetProperty(OwnerIdProperty); }
            set{ SetProperty(OwnerIdProperty, value); }
        }

        /// <summary>
        /// Show and Description are required and are capped by POMaxLength at 10 and 50. BranchId
        /// and OwnerId get no rules here.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));
        }

        protected void Child_Create(ShowDescriptionLookupItem item)
        {
            // The lookup item's Id goes into BranchId, not PrimaryId. PrimaryId and OwnerId are
            // left unset by this method.
            using(BypassPropertyChecks)
            {
                BranchId = item.Id;
                Show = item.Show;
                Description = item.Description;
            }
        }

        protected void Child_Insert(IOwner owner)
        {
        }
    }
}
