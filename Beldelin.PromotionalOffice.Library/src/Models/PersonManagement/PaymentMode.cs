/*
 * Represents one read-only payment mode row: its id, payment target, skonto, deposit, owning
 * reference type and display texts. Child_Fetch loads it from the current reader row by column
 * position, in the column order of the select in PaymentModeList. Show returns the stored text
 * only when UseOwnShowValue is set. Otherwise it asks the PaymentModeFormatter service to build
 * the text from PaymentTarget and Skonto on every read. Setting Description can also rewrite Show
 * when the two texts were equal.
 */
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [System.Serializable()]
    public class PaymentMode : ReadOnlyBase<PaymentMode>, IPaymentMode
    {
        #region Properties
        private static readonly PropertyInfo<long> PaymentModeIdProperty = RegisterProperty<long>(p => p.PaymentModeId);

        /// <summary>
        /// The setter uses LoadProperty, so assigning an id bypasses rules and change tracking.
        /// </summary>
        public long PaymentModeId
        {
            get { return GetProperty(PaymentModeIdProperty); }
            set { LoadProperty(PaymentModeIdProperty, value);}
        }


        private static readonly PropertyInfo<byte> PaymentTargetProperty = RegisterProperty<byte>(p => p.PaymentTarget);

        public byte PaymentTarget
        {
            get { return GetProperty(PaymentTargetProperty); }
            private set { LoadProperty(PaymentTargetProperty, value); }
        }


        private static readonly PropertyInfo<byte> SkontoProperty = RegisterProperty<byte>(p => p.Skonto);

        public byte Skonto
        {
            get { return GetProperty(SkontoProperty); }
            private set { LoadProperty(SkontoProperty, value); }
        }


        public static PropertyInfo<decimal> DepositProperty = RegisterProperty<decimal>(p => p.Deposit);

        public decimal Deposit
        {
            get { return GetProperty(DepositProperty); }
            private set { LoadProperty(DepositProperty, value); }
        }

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);

        public string Show
        {
            // With UseOwnShowValue off, the stored Show column is ignored and the formatter is
            // called on each read.
            get
            {
                if (UseOwnShowValue == true)
                    return GetProperty(ShowProperty);

                var presenter = DefaultApplicationContext.Current.GetService<PaymentModeFormatter>();
                return presenter.FormatShow((int)this.PaymentTarget, (int)this.Skonto);
            }
            private set { LoadProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            // If own show values are used and Show equals the old Description, Show follows the
            // new text, cut to 20 characters. For example, with Show and Description both "Cash",
            // setting "Cash within 30 days net" (23 chars) sets Show to "Cash within 30 days "
            // (the first 20 chars).
            set
            {
                bool wasSame = false;
                if (UseOwnShowValue == true && this.Description == this.Show)
                    wasSame = true;

                LoadProperty(DescriptionProperty, value);

                if (wasSame == true)
                    this.Show = this.Description.Length > 20 ? this.Description.Substring(0, 20) : this.Description;
            }
        }

        private static readonly PropertyInfo<PrimaryReferenceType> AssignableToTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.AssignableToType);

        [Browsable(false)]
        public PrimaryReferenceType AssignableToType
        {
            get { return GetProperty(AssignableToTypeProperty); }
            private set { LoadProperty(AssignableToTypeProperty, value); }
        }

        private static readonly PropertyInfo<bool> UseOwnShowValueProperty = RegisterProperty<bool>(p => p.UseOwnShowValue);

        public bool UseOwnShowValue
        {
            get { return GetProperty(UseOwnShowValueProperty); }
            private set { LoadProperty(UseOwnShowValueProperty, value); }
        }
        #endregion

        /// <summary>
        /// The id is the identity value of the object.
        /// </summary>
        protected override object GetIdValue()
        {
            return GetProperty(PaymentModeIdProperty);
        }

        private PaymentMode()
        {
            
        }

        #region Factory Methods
        
        /// <summary>
        /// FetchChild runs Child_Fetch on the reader's current row and does not advance the reader.
        /// </summary>
        internal static PaymentMode FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<PaymentMode>(reader);
        }
        #endregion

        #region Data Access

        /// <summary>
        /// Ordinals must match the select order, except Deposit, which is read by name.
        /// UseOwnShowValue is loaded last, so while Description is set it is still false and the
        /// setter cannot overwrite the Show just loaded.
        /// </summary>
        protected void Child_Fetch(SafeDataReader reader)
        {
            this.PaymentModeId = reader.GetInt64(0);
            this.PaymentTarget = reader.GetByte(1);
            this.Skonto = reader.GetByte(2);
            this.AssignableToType = (PrimaryReferenceType)reader.GetInt32(3);
            this.Show = reader.GetString(4);
            this.Description = reader.GetString(5);
            this.Deposit = reader.GetDecimal("Deposit");
            this.UseOwnShowValue = reader.GetBoolean(7);
        }
        #endregion

        /// <summary>
        /// Keeps Show and Description aligned when own show values are used. Turning
        /// UseOwnShowValue on copies Description into Show, cut to 20 characters. An empty
        /// Description takes the Show text, and an empty Show takes the full Description. Changes
        /// to PaymentTarget and Skonto need no action here.
        /// </summary>
        private void PaymentMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != null)
            {
                switch (e.PropertyName)
                {
                    case "PaymentTarget":
                    case "Skonto":
                        break;
                    case "UseOwnShowValue":
                        if (UseOwnShowValue == false)
                            break;
                        this.Show = this.Description.Length > 20 ? this.Description.Substring(0, 20) : this.Description;
                        break;
                    case "Show":
                        if (UseOwnShowValue == true && string.IsNullOrEmpty(Description) == true)
                            this.Description = this.Show;
                        break;
                    case "Description":
                        if (UseOwnShowValue == true && string.IsNullOrEmpty(Show) == true)
                            this.Show = this.Description;
                        break;
                }
            }
        }

        /// <summary>
        /// Exposes the same text as Show, for list overviews.
        /// </summary>
        [Browsable(false)]
        public string ShortShowString
        {
            get { return this.Show; }
        }
    }
}
