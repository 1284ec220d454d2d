/*
 * Defines a generic CSLA child object for a payment mode assigned to a parent: payment days, a
 * skonto percentage, show and description texts, an own-show-value flag and a deposit. The static
 * factories go through the data portal to one of the Child_Create overloads, or copy another
 * assigned mode through FillFrom. Each overload fills the fields from a payment mode source. Every
 * new instance gets a negative temporary PrimaryId from a static counter that all instances of the
 * same T share. GetId falls back to that temporary id while no PaymentModeId is set, and the
 * equality operators compare field values rather than ids.
 */
using System;
using System.Text;
using System.Reflection;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public class AssignedPaymentMode<T> : DisposableBusinessBase<T>, Beldelin.PromotionalOffice.Library.Interfaces.ILinkedTable where T : AssignedPaymentMode<T>
    {
        internal static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
        /// <summary>
        /// Has no public setter, so it changes only through LoadProperty in the create paths and in
        /// FillFrom.
        /// </summary>
        internal static readonly PropertyInfo<long?> PaymentModeIdProperty = RegisterProperty<long?>(c => c.PaymentModeId);
        internal static readonly PropertyInfo<byte> PaymentTargetProperty = RegisterProperty<byte>(p => p.PaymentTarget);
        internal static readonly PropertyInfo<byte> SkontoProperty = RegisterProperty<byte>(p => p.Skonto);
        internal static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        internal static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        internal static readonly PropertyInfo<bool> UseOwnShowValueProperty = RegisterProperty<bool>(p => p.UseOwnShowValue);
        /// <summary>
        /// Static inside a generic class, so each closed type T has its own counter. It counts down
        /// from zero, so the first id handed out is -1.
        /// </summary>
        private static long lastNewId = 0;

        internal static readonly PropertyInfo<decimal> DepositProperty = RegisterProperty<decimal>(p => p.Deposit);
        public decimal Deposit { get { return GetProperty(DepositProperty); } set { SetProperty(DepositProperty, value); } }

        public long PrimaryId { get { return GetProperty(PrimaryIdProperty); } internal set { SetProperty(PrimaryIdProperty, value); } }
        public long? PaymentModeId { get { return GetProperty(PaymentModeIdProperty); } }
        public byte PaymentTarget { get { return GetProperty(PaymentTargetProperty); } set { SetProperty(PaymentTargetProperty, value); } }
        public byte Skonto { get { return GetProperty(SkontoProperty); } set { SetProperty(SkontoProperty, value); } }
        public string Show { get { return GetProperty(ShowProperty); } set { SetProperty(ShowProperty, value); } }
        public string Description { get { return GetProperty(DescriptionProperty); } set { SetProperty(DescriptionProperty, value); } }

        /// <summary>
        /// CSLA identity follows the assigned payment mode, so this is null for an instance that
        /// was not created from a stored mode.
        /// </summary>
        protected override object GetIdValue()
        {
            return GetProperty(PaymentModeIdProperty);
        }

        public bool UseOwnShowValue { get { return GetProperty(UseOwnShowValueProperty); } set { SetProperty(UseOwnShowValueProperty, value); } }

        /// <summary>
        /// Set in the constructor from the two-letter ISO name of the default language's culture.
        /// </summary>
        internal Language ShowLanguage { get;set; }

        private byte[] timestamp = new byte[8];
        protected internal byte[] Timestamp {
            get {
                return timestamp;
            }
            set {
                timestamp = value;
            }
        }

        /// <summary>
        /// MarkAsChild makes this object depend on its parent for saving. The rule check runs at
        /// once, so a new empty instance already reports the Required rules on Show and Description
        /// as broken.
        /// </summary>
        protected AssignedPaymentMode()
        {
            ShowLanguage = Language.DefaultLanguage.Culture.TwoLetterISOLanguageName;
            CreateUniqueId();
            MarkAsChild();
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Skonto must lie between 0 and 100 percent. Show is required and limited to 20
        /// characters, and Description is required and limited to 80.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new MinValue<byte>(SkontoProperty, 0));
            BusinessRules.AddRule(new MaxValue<byte>(SkontoProperty, 100));
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 20));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
            base.AddBusinessRules();
        }

        /// <summary>
        /// CreateUniqueId runs in the constructor, in Child_Create and again here, and the last
        /// call wins. On a fresh counter the ids are -1, -2, then -3, so the instance keeps -3.
        /// </summary>
        public static T CreateNewObject()
        {
            T instance = DataPortal.CreateChild<T>();
            instance.CreateUniqueId();
            return instance;
        }

        public static T CreateNewObject(IPaymentMode paymentMode)
        {
            // The data portal passes paymentMode on to the matching Child_Create overload, which
            // fetches the full record by its id.
            T instance = DataPortal.CreateChild<T>(paymentMode);
            instance.CreateUniqueId();
            return instance;
        }

        /// <summary>
        /// Creates an empty child and then copies the values of another assigned mode, which may be
        /// of a different derived type C.
        /// </summary>
        public static T CreateNewObject<C>(AssignedPaymentMode<C> paymentMode) where C:AssignedPaymentMode<C>
        {
            T instance = DataPortal.CreateChild<T>();
            instance.FillFrom(paymentMode);
            instance.CreateUniqueId();
            return instance;
        }        

        /// <summary>
        /// Hands the open reader to the data portal's child-fetch path for T. The caller keeps the
        /// reader and its position.
        /// </summary>
        internal static T FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<T>(reader);                
        }

        /// <summary>
        /// RunLocal keeps creation on the client. The rules are checked again after the base create
        /// so that broken rules show on the new object.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            CreateUniqueId();
            base.Child_Create();
            BusinessRules.CheckRules();
        }

        [RunLocal]
        protected void Child_Create(IPaymentModeDetail paymentMode)
        {
            LoadProperty(PaymentModeIdProperty, paymentMode.PaymentModeId);
            LoadProperty(PaymentTargetProperty, paymentMode.PaymentTarget);
            LoadProperty(SkontoProperty, paymentMode.Skonto);
            LoadProperty(ShowProperty, paymentMode.Show);
            LoadProperty(DescriptionProperty, paymentMode.Description);
            LoadProperty(UseOwnShowValueProperty, paymentMode.UseOwnShowValue);
            LoadProperty(DepositProperty, paymentMode.Deposit);            
            CreateUniqueId();
            base.Child_Create();
        }

        [RunLocal]
        protected void Child_Create(IPaymentMode pm)
        {
            // Values come from the PaymentModeEdit loaded by id, not from pm, which supplies only
            // the id.
            var paymentMode= PaymentModeEdit.GetById(pm.PaymentModeId);
            LoadProperty(PaymentModeIdProperty, paymentMode.PaymentModeId);
            LoadProperty(PaymentTargetProperty, paymentMode.PaymentTarget);
            LoadProperty(SkontoProperty, paymentMode.Skonto);
            LoadProperty(ShowProperty, paymentMode.Show);
            LoadProperty(DescriptionProperty, paymentMode.Description);
            LoadProperty(UseOwnShowValueProperty, paymentMode.UseOwnShowValue);
            LoadProperty(DepositProperty, paymentMode.Deposit);
            CreateUniqueId();
            base.Child_Create();
        }

        [RunLocal]
        protected void Child_Create(IPaymentMode pm, Language language)
        {
            var paymentMode = PaymentModeEdit.GetById(pm.PaymentModeId);
            LoadProperty(PaymentModeIdProperty, paymentMode.PaymentModeId);
            LoadProperty(PaymentTargetProperty, paymentMode.PaymentTarget);
            LoadProperty(SkontoProperty, paymentMode.Skonto);

            // Uses the translated texts for the requested language when the payment mode has them.
            // Otherwise it falls back to the default Show and Description.
            PaymentModeText text;
            if (paymentMode.TryGetText(out text, language))
            {
                LoadProperty(ShowProperty, text.Show);
                LoadProperty(DescriptionProperty, text.Description);
            }
            else
            {
                LoadProperty(ShowProperty, paymentMode.Show);
                LoadProperty(DescriptionProperty, paymentMode.Description);
            }

            LoadProperty(UseOwnShowValueProperty, paymentMode.UseOwnShowValue);
            LoadProperty(DepositProperty, paymentMode.Deposit);
            CreateUniqueId();
            base.Child_Create();
        }

        /// <summary>
        /// Interlocked.Decrement gives distinct negative ids even when instances are created on
        /// several threads. LoadProperty sets the value without running rules or marking the object
        /// dirty.
        /// </summary>
        protected void CreateUniqueId()
        {
            LoadProperty(PrimaryIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Makes the protected MarkNew callable within the assembly.
        /// </summary>
        internal void MarkAsNew()
        {
            this.MarkNew();
        }

        /// <summary>
        /// Copies PaymentModeId as well, so the copy points at the same stored payment mode.
        /// PrimaryId is not copied and stays the copy's own. The rules are rechecked because
        /// LoadProperty does not run them.
        /// </summary>
        protected void FillFrom<C>(AssignedPaymentMode<C> paymentMode) where C:AssignedPaymentMode<C> 
        {
            LoadProperty(PaymentModeIdProperty, paymentMode.PaymentModeId);
            LoadProperty(PaymentTargetProperty, paymentMode.PaymentTarget);
            LoadProperty(SkontoProperty, paymentMode.Skonto);
            LoadProperty(ShowProperty, paymentMode.Show);
            LoadProperty(DescriptionProperty, paymentMode.Description);
            LoadProperty(UseOwnShowValueProperty, paymentMode.UseOwnShowValue);
            LoadProperty(DepositProperty, paymentMode.Deposit);
            BusinessRules.CheckRules();
        }


        #region Interface

        public void UnLink(SqlConnection cn, IPerson parent)
        {
            throw new NotImplementedException();
        }

        public void Link(SqlConnection cn, IPerson parent)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// With no PaymentModeId, the negative temporary id is negated, so a PrimaryId of -3 gives
        /// 3. Otherwise the stored PaymentModeId is returned.
        /// </summary>
        public long GetId
        {
            get
            {
                if (PaymentModeId == null)
                {
                    return PrimaryId * -1;
                }
                else
                {
                    return PaymentModeId.Value;
                }
            }
        }

        /// <summary>
        /// Builds the label from its parts unless UseOwnShowValue is set. For example,
        /// PaymentTarget 30 and Skonto 2 give "30 &lt;Tage&gt; 2% &lt;Skonto&gt;", and Skonto 0
        /// gives "30 &lt;Tage&gt; &lt;Netto&gt;". Each bracketed word is the translator's string
        /// for that key. ReadProperty reads the values without CSLA's authorization checks.
        /// </summary>
        public string ShortShowString
        {
            get
            {
                if (!UseOwnShowValue)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("{0} {1} ", ReadProperty(PaymentTargetProperty), TranslatorClass.GetLanguageString("Tage"));
                    if (ReadProperty(SkontoProperty) == 0)
                    {
                        sb.AppendFormat("{0}", TranslatorClass.GetLanguageString("Netto"));
                    }
                    else
                    {
                        sb.AppendFormat("{0}% {1}", ReadProperty(SkontoProperty), TranslatorClass.GetLanguageString("Skonto"));
                    }
                    return sb.ToString();
                }
                else
                {
                    return Show;
                }
            }
        }       

        

        #endregion


        #region Operator

        /// <summary>
        /// ReferenceEquals covers two nulls and the same instance. The casts to object keep the
        /// null test from calling this operator again. Equality is decided by value fields only,
        /// not by PrimaryId or PaymentModeId, so two different stored modes with the same values
        /// compare equal.
        /// </summary>
        public static bool operator ==(AssignedPaymentMode<T> a, AssignedPaymentMode<T> b)
        {
           
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return (a.PaymentTarget == b.PaymentTarget
                && a.Skonto == b.Skonto
                && a.Show == b.Show
                && a.Description == b.Description
                && a.UseOwnShowValue == b.UseOwnShowValue
                && a.Deposit==b.Deposit);
        }

        /// <summary>
        /// Defined as the negation of ==, so both operators stay consistent.
        /// </summary>
        public static bool operator !=(AssignedPaymentMode<T> a, AssignedPaymentMode<T> b)
        {
            return !(a == b);
        }

        #endregion
    }
}
