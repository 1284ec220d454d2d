/*
 * Holds the shared fields of a sign record as CSLA managed properties, each registered once per
 * closed generic type through a static PropertyInfo and read or written through GetProperty and
 * SetProperty. The self-referencing constraint on T lets each derived class reuse these
 * registrations under its own type. Show and Description carry validation rules, and a child
 * instance can be filled from a lookup item through Child_Create.
 */
using System;
using Csla;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public class SignBase<T> : DisposableBusinessBase<T> where T : SignBase<T>
    {
        #region Property

        private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);

        public long PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            // The setter is protected, so only this class and its subclasses can assign the
            // primary id, unlike SignId and OwnerId, which are public.
            protected set { SetProperty(PrimaryIdProperty, value); }
        }

        private static readonly PropertyInfo<long> SignIdProperty = RegisterProperty<long>(p => p.SignId);

        public long SignId
        {
            get { return GetProperty(SignIdProperty); }
            set { SetProperty(SignIdProperty, value); }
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

        private static readonly PropertyInfo<long> OwnerIdProperty = RegisterProperty<long>(p => p.OwnerId);

        public long OwnerId
        {
            get { return GetProperty(OwnerIdProperty); }
            set { SetProperty(OwnerIdProperty, value); }
        }


        private static readonly PropertyInfo<SmartDate> UpdateTimeInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateTimeInternal);
        public SmartDate UpdateTimeInternal
        {
            get { return GetProperty(UpdateTimeInternalProperty); }
            set { SetProperty(UpdateTimeInternalProperty, value); }
        }

        /// <summary>
        /// Gets the update time.
        /// </summary>
        /// <value>The update time.</value>
        public DateTime UpdateTime
        {
            get
            {
                // Converts the stored SmartDate to a plain DateTime; this property has no setter,
                // so changes go through UpdateTimeInternal.
                return UpdateTimeInternal.Date;
            }
        }
        /// <summary>
        /// Gets the update time string.
        /// </summary>
        /// <value>The update time string.</value>
        public string UpdateTimeString
        {
            get
            {
                // Text gives the same SmartDate formatted as a string, for display beside
                // UpdateTime.
                return UpdateTimeInternal.Text;
            }
        }
        #endregion

        /// <summary>
        /// 添加业务规则
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // string props
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
            // Show must be present and is limited to 10 by POMaxLength; Description below gets the
            // same pair of rules with a limit of 50.
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));

            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));
        }


        /// <summary>
        /// 通过字典类创建
        /// </summary>
        protected void Child_Create(ShowDescriptionLookupItem item)
        {
            // BypassPropertyChecks lets the three assignments skip authorization and rule checks
            // while copying from the lookup item; item must not be null, since its members are
            // read directly.
            using (BypassPropertyChecks)
            {
                SignId = item.Id;
                Show = item.Show;
                Description = item.Description;
            }
        }

        /// <summary>
        /// 这是要插入的时候用
        /// </summary>
        protected void Child_Insert(IOwner owner)
        {

        }
    }
}
