/*
 * Editable child list of PaymentModeRelation objects for one owner. Items can be added and removed
 * but not edited in place. Load fills it from a reader, one relation per row, with list-change
 * notifications paused during the fill. Contains and GetRelation search by payment mode id with a
 * linear scan.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;
using System;
using System.Data.SqlClient;
using System.Linq;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PaymentModeRelationCollection : BusinessBindingListBase<PaymentModeRelationCollection, PaymentModeRelation>
    {
        #region Factory Methods

        /// <summary>
        /// Relations only hold two ids, so they are replaced by removing and adding rather than by
        /// editing.
        /// </summary>
        private PaymentModeRelationCollection()
        {
            AllowEdit = false;
            AllowNew = true;
            AllowRemove = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// paymentMode is dereferenced without a check, so it must not be null.
        /// </summary>
        public bool Contains(IPaymentMode paymentMode)
        {
            return Contains(paymentMode.PaymentModeId);
        }

        /// <summary>
        /// Stops at the first match; an empty list gives false.
        /// </summary>
        public Boolean Contains(Int64 paymentModeId)
        {
            foreach (var paymentModeRelation in Items)
            {
                if (paymentModeRelation.PaymentModeId == paymentModeId)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Child Implementation

        #region DataPortal

        /// <summary>
        /// Turning off notifications avoids one ListChanged event per loaded row. The earlier
        /// setting is restored afterwards rather than forced to true.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            var raiseListChangedEvents = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            
            // Each Read moves to the next row, and PaymentModeRelation.Load reads that current
            // row.
            while (dr.Read())
            {
                Add(PaymentModeRelation.Load(dr));
            }
            
            RaiseListChangedEvents = raiseListChangedEvents;
        }

        #endregion

        #region Static Factory Methods

        internal static PaymentModeRelationCollection Load(SafeDataReader dr)
        {
            Guard.IsNotNull(dr, nameof(dr));
            return DataPortal.FetchChild<PaymentModeRelationCollection>(dr);
        }

        public static PaymentModeRelationCollection CreateNew()
        {
            return DataPortal.CreateChild<PaymentModeRelationCollection>();
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns the first relation with the same payment mode id, or null if there is none.
        /// </summary>
        public PaymentModeRelation GetRelation(IPaymentMode paymentMode)
        {
            Guard.IsNotNull(paymentMode, nameof(paymentMode));

            return this.Items.FirstOrDefault(item => item.PaymentModeId.Equals(paymentMode.PaymentModeId));
        }
    }
}
