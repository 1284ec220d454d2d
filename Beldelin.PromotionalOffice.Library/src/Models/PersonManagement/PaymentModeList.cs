/*
 * Loads the payment modes of one PrimaryReferenceType, sorted by Description, into a read-only
 * list through DataPortal. Each row is turned into a PaymentMode by PaymentMode.FetchItem. During
 * the load, list-changed events and read-only mode are switched off and then restored. Lookup
 * helpers search the loaded items by id or by Show text, and ShortOverview joins their display
 * texts.
 */
using System.ComponentModel;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [System.Serializable()]
    public class PaymentModeList : ReadOnlyListBase<PaymentModeList, PaymentMode>
    {
        private PrimaryReferenceType referenceType;

        #region Constructor

        /// <summary>
        /// Items can be removed, but they cannot be edited or added through binding.
        /// </summary>
        private PaymentModeList()
        {
            AllowEdit = false;
            AllowNew = false;
            AllowRemove = true;
        }
        #endregion  // Constructor

        private PrimaryReferenceType ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }

        /// <summary>
        /// Carries the reference type and language from GetList to DataPortal_Fetch.
        /// </summary>
        [System.Serializable()]
        private class PrimaryCriteria
        {
            public PrimaryCriteria(PrimaryReferenceType ownerReferenceType, Language language)
            {
                OwnerReferenceType = ownerReferenceType;
                Language = language;
            }
            public PrimaryReferenceType OwnerReferenceType { get; private set; }

            public Language Language { get; private set; }
        }

        private void DataPortal_Fetch(PrimaryCriteria criteria)
        {
            // ReadOnlyListBase refuses Add while IsReadOnly is true. The previous flags are saved
            // so they can be restored after the rows are loaded.
            var oldRLCE = RaiseListChangedEvents;
            var oldRO = IsReadOnly;
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            ReferenceType = criteria.OwnerReferenceType;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.Connection.CreateCommand())
                {
                    // The column order must stay in line with the ordinals in
                    // PaymentMode.Child_Fetch.
                    command.CommandText = @"
select dt.PaymentModeId, dt.PaymentTarget, dt.Skonto, dt.PrimaryReferenceTypeId, dt.Show, dt.Description, dt.Deposit, dt.UseOwnShowValue from PaymentMode as dt 
where dt.PrimaryReferenceTypeId = @PrimaryReferenceType ORDER BY [Description]
";
                    command.Parameters.Add("@PrimaryReferenceType", Devart.Data.SqlServer.SqlType.Int).Value = criteria.OwnerReferenceType;


                    using (var dr = command.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            this.Add(PaymentMode.FetchItem(dr));
                        }
                    }
                }
            }

            RaiseListChangedEvents = oldRLCE;
            IsReadOnly = oldRO;
        }

        /// <summary>
        /// Adds every remaining row of the given reader. Only list-changed events are switched off
        /// here.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(PaymentMode.FetchItem(dr));
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Get a new PaymentModeList filled with all available methods
        /// </summary>
        /// <param name="type">PaymentMode for which object (e.g. Address, Membership...)</param>
        /// <returns></returns>
        public static PaymentModeList GetList(PrimaryReferenceType type)
        {
            return GetList(type, Language.DefaultLanguage);
        }

        /// <summary>
        /// Get a new PaymentModeList filled with all available methods
        /// </summary>
        /// <param name="type">PaymentMode for which object (e.g. Address, Membership...)</param>
        /// <param name="language">Returned show values (and so whole object) for specific language</param>
        /// <returns></returns>
        public static PaymentModeList GetList(PrimaryReferenceType type, Language language)
        {
            return DataPortal.Fetch<PaymentModeList>(new PrimaryCriteria(type, language));
        }

        /// <summary>
        /// Gets a short overview version of all entries in list (used for grid display)
        /// </summary>
        /// <returns></returns>
        public string ShortOverview
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (var item in this)
                {
                    if (sb.Length != 0)
                        sb.AppendFormat("; {0}", item.ShortShowString);
                    else
                        sb.AppendFormat("{0}", item.ShortShowString);
                }
                return sb.ToString();
            }
        }

        public bool Contains(long paymentModeId)
        {
            return this.Any(item => item.PaymentModeId == paymentModeId);
        }

        /// <summary>
        /// Returns the first item with the id, or null when there is none.
        /// </summary>
        public PaymentMode GetItem(long paymentModeId)
        {
            return this.FirstOrDefault(item => item.PaymentModeId == paymentModeId);
        }

        /// <summary>
        /// Compares against Show, which may be the formatted text rather than the stored column.
        /// </summary>
        public PaymentMode GetItemByShow(string show)
        {
            foreach (var item in this)
                if (item.Show == show) return item;

            return null;
        }
    }
}
