/*
 * Child business object for one row of LinkPaymentMode, which links a payment mode to a customer
 * or a supplier. A new relation comes from Create and gets a negative temporary id from a counter
 * shared by all instances. A stored relation comes from Load, which reads the link id and payment
 * mode id from the current reader row. On save, the parent passes itself as IHasPaymentModes
 * together with the open connection to Child_Insert or Child_DeleteSelf. The insert picks the
 * owner column from the parent's PrimaryReferenceType and reuses an existing link row instead of
 * adding a second one.
 */
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using System;
using System.Data;
using System.Reflection;
using System.Threading;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PaymentModeRelation : BusinessBase<PaymentModeRelation>, IPaymentMode
    {
        #region Properties

        #region PaymentModeRelationId

        public static readonly PropertyInfo<long> PaymentModeRelationIdProperty = RegisterProperty(p => p.PaymentModeRelationId);

        /// <summary>
        /// Shared by every PaymentModeRelation in the process; it starts at 0, so the first new
        /// relation gets -1, the next -2, and so on.
        /// </summary>
        private static long _nextId;

        public Int64 PaymentModeRelationId
        {
            get { return GetProperty(PaymentModeRelationIdProperty); }
            private set { SetProperty(PaymentModeRelationIdProperty, value); }
        }

        #endregion

        #region PaymentModeId

        public static readonly PropertyInfo<long> PaymentModeIdProperty = RegisterProperty(p => p.PaymentModeId);

        public Int64 PaymentModeId
        {
            get { return GetProperty(PaymentModeIdProperty); }
            private set { SetProperty(PaymentModeIdProperty, value); }
        }

        #endregion

        #region PaymentModeHeader

        /// <summary>
        /// Loads the payment mode through PaymentModeEdit.GetById each time it is read; nothing is
        /// cached.
        /// </summary>
        public IPaymentModeDetail PaymentMode
        {
            get { return PaymentModeEdit.GetById(PaymentModeId); }
        }

        #endregion

        #endregion

        #region Constructor

        private PaymentModeRelation() { }

        #endregion

        #region Child Implementation

        #region DataPortal

        /// <summary>
        /// Serializable so the payment mode id can travel to Child_Create through the data portal.
        /// </summary>
        [Serializable]
        private class CreatePaymentRelationCriteria
        {
            private readonly Int64 _paymentModeId;

            private CreatePaymentRelationCriteria() { }

            public CreatePaymentRelationCriteria(Int64 paymentModeId)
            {
                _paymentModeId = paymentModeId;
            }
            
            /// <summary>
            /// Keeps only the payment mode's id, not the object itself.
            /// </summary>
            public CreatePaymentRelationCriteria(IPaymentMode paymentMode)
            {
                Guard.IsNotNull(paymentMode, nameof(paymentMode));

                _paymentModeId = paymentMode.PaymentModeId;
            }

            public Int64 PaymentModeId
            {
                get { return _paymentModeId; }
            }
        }

        /// <summary>
        /// The reader must already be on a row; PaymentModeRelationCollection.Child_Fetch advances
        /// it before each call.
        /// </summary>
        internal static PaymentModeRelation Load(SafeDataReader dr)
        {
            return DataPortal.FetchChild<PaymentModeRelation>(new object[] { dr });
        }

        public static PaymentModeRelation Create(IPaymentMode paymentMode)
        {
            return DataPortal.CreateChild<PaymentModeRelation>(new CreatePaymentRelationCriteria(paymentMode));
        }

        /// <summary>
        /// Deletes only the link row whose id equals this relation's PaymentModeRelationId.
        /// </summary>
        private void Child_DeleteSelf(IHasPaymentModes paymentModes, SqlConnection manager)
        {
            using (var cm = manager.CreateCommand())
            {
                cm.CommandText = "DELETE FROM LinkPaymentMode where LinkPaymentModeId = @LinkPaymentModeId";
                cm.Parameters.Add("@LinkPaymentModeId", SqlType.BigInt).Value = PaymentModeRelationId;
                cm.ExecuteNonQuery();
            }
        }

        private void Child_Insert(IHasPaymentModes paymentModes, SqlConnection manager)
        {

            using (var cm = manager.CreateCommand())
            {
                // The column name goes straight into the SQL text, and it can only be one of
                // GetColumnName's two fixed strings.
                var fieldname = GetColumnName(paymentModes.PrimaryReferenceType);

                // When a link between this payment mode and this owner already exists, its id is
                // returned instead of inserting a duplicate. Otherwise the new row's identity is
                // returned, and either way it comes back through the output parameter.
                cm.CommandText = $@"
IF NOT EXISTS (SELECT * FROM [LinkPaymentMode] WHERE [LinkPaymentMode].[PaymentModeId] = @PaymentModeId AND {fieldname} = @id)
BEGIN
	INSERT INTO LinkPaymentMode (PaymentModeId, {fieldname}) values(@PaymentModeId, @id);
	SET @LinkPaymentModeId = SCOPE_IDENTITY();
END
ELSE
BEGIN
	SELECT @LinkPaymentModeId = [LinkPaymentMode].[LinkPaymentModeId] FROM [LinkPaymentMode] WHERE [LinkPaymentMode].[PaymentModeId] = @PaymentModeId AND {fieldname} = @id
END";
                cm.Parameters.Add("@PaymentModeId", PaymentModeId);
                cm.Parameters.Add("@id", paymentModes.OwnerId);
                // The output value is read back, so PaymentModeRelationId replaces its negative
                // temporary value after the insert.
                var linkIdParameter = cm.Parameters.Add("@LinkPaymentModeId", SqlType.BigInt);
                linkIdParameter.Direction = ParameterDirection.Output;
                cm.ExecuteNonQuery();
                // BypassPropertyChecks lets the private setter assign the stored id without
                // running property rules.
                using (BypassPropertyChecks)
                {
                    // Convert.ToInt64 accepts any boxed numeric value, unlike a direct cast.
                    PaymentModeRelationId = Convert.ToInt64(linkIdParameter.Value);
                }
            }
        }
        
        /// <summary>
        /// Only Customer and Supplier owners map to a column; any other type throws before the
        /// command runs.
        /// </summary>
        private string GetColumnName(PrimaryReferenceType primaryReferenceType)
        {
            switch (primaryReferenceType)
            {
                case PrimaryReferenceType.Customer:
                    return "CustomerId";   
                case PrimaryReferenceType.Supplier:
                    return "SupplierId";

            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Interlocked.Decrement keeps temporary ids unique even when relations are created on
        /// several threads at once.
        /// </summary>
        private void Child_Create(CreatePaymentRelationCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                PaymentModeRelationId = Interlocked.Decrement(ref _nextId); ;
                PaymentModeId = criteria.PaymentModeId;
            }
            // Run after the fields are set, so CSLA's create handling sees the final values.
            base.Child_Create();
        }

        /// <summary>
        /// Column order is fixed: 0 is the link id and 1 is the payment mode id.
        /// </summary>
        private void Child_Fetch(SafeDataReader rd)
        {
            using (BypassPropertyChecks)
            {
                PaymentModeRelationId = rd.GetInt64(0);
                PaymentModeId = rd.GetInt64(1);
            }
        }

        #endregion

        #endregion

    }
}
