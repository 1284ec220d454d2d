/*
 * Holds one editable row for an indent processing dialog as a CSLA child business object: article,
 * supplier, color and size data, buying price, delivery dates, setup costs and a set of ids. Each
 * value is declared as a statically registered PropertyInfo and stored in CSLA's field manager, so
 * reads go through GetProperty and writes through SetProperty, which runs CSLA's property change
 * handling. New instances should come from CreateNewObject, which builds the child through the
 * data portal and then stamps a temporary negative position id taken from a static counter shared
 * by every instance.
 */
using Csla;
using System;
using System.Threading;
using Beldelin.PromotionalOffice.Common;



namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
	/// <summary>
	/// The attribute lets the CSLA data portal and binary serialization copy the object, including
	/// its field manager values, when it crosses a boundary.
	/// </summary>
	[Serializable()]
	public class IndentProcessingDialogObjectBetterment : BusinessBase<IndentProcessingDialogObjectBetterment>
	{
        #region Properties
		/// <summary>
		/// The public property has no setter, so this value can only be written inside the class
		/// through LoadProperty, as CreateUniqueId does.
		/// </summary>
		private static readonly PropertyInfo<long> IndentProcessingDialogObjectPositionIdProperty = RegisterProperty<long>(p => p.IndentProcessingDialogObjectPositionId);

        public long IndentProcessingDialogObjectPositionId
        {
            get
            {
                // Returns 0 for an object that never went through CreateNewObject, because nothing
                // else in this class assigns the field.
                return (GetProperty(IndentProcessingDialogObjectPositionIdProperty));
            }
        }
        /// <summary>
        /// Registered as internal, unlike the other PropertyInfo fields, so other code in the same
        /// assembly can pass it to CSLA's property methods.
        /// </summary>
        internal static readonly PropertyInfo<Nullable<Guid>> IndentManagerBettermentDataIdProperty = RegisterProperty<Nullable<Guid>>(p => p.IndentManagerBettermentDataId);

        /// <summary>
        /// Null means no value is linked; code reading it must check HasValue before using the
        /// Guid.
        /// </summary>
        public Nullable<System.Guid> IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        /// <summary>
        /// Quantity is a type from the referenced common namespace and is stored as given, with no
        /// conversion or validation here.
        /// </summary>
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<long> HandleLacsProperty = RegisterProperty<long>(p => p.HandleLacs);

        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentBettermentIdProperty = RegisterProperty<long>(p => p.IndentBettermentId);

        public long IndentBettermentId
        {
            get { return GetProperty(IndentBettermentIdProperty); }
            set { SetProperty(IndentBettermentIdProperty, value); }
        }
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

		private static readonly PropertyInfo<string> SupplierArticleNameProperty = RegisterProperty<string>(p => p.SupplierArticleName);

        public string SupplierArticleName
        {
            get { return GetProperty(SupplierArticleNameProperty); }
            set { SetProperty(SupplierArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierArticleDescriptionProperty = RegisterProperty<string>(p => p.SupplierArticleDescription);

        public string SupplierArticleDescription
        {
            get { return GetProperty(SupplierArticleDescriptionProperty); }
            set { SetProperty(SupplierArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleOrderNumberProperty = RegisterProperty<string>(p => p.ArticleOrderNumber);

        public string ArticleOrderNumber
        {
            get { return GetProperty(ArticleOrderNumberProperty); }
            set { SetProperty(ArticleOrderNumberProperty, value); }
        }

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierColorNameProperty = RegisterProperty<string>(p => p.SupplierColorName);

        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierSizeNameProperty = RegisterProperty<string>(p => p.SupplierSizeName);

        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        private static readonly PropertyInfo<decimal> BuyingPriceTotalProperty = RegisterProperty<decimal>(p => p.BuyingPriceTotal);

        /// <summary>
        /// Stored as a plain decimal and never derived from BuyingPriceBaseQuantity,
        /// RatioToPosition or Quantity inside this class, so callers must keep the figures
        /// consistent themselves.
        /// </summary>
        public decimal BuyingPriceTotal
        {

            get
            {
                return GetProperty(BuyingPriceTotalProperty);
            }
            set
            {
                SetProperty(BuyingPriceTotalProperty, value);
            }
        }
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }
        private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty = RegisterProperty<UnitRatio>(p => p.RatioToPosition);
        public UnitRatio RatioToPosition
        {
            get { return GetProperty(RatioToPositionProperty); }
            set { SetProperty(RatioToPositionProperty, value); }
        }
        /// <summary>
        /// Non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        private static readonly PropertyInfo<DateTime> LatestDeliveryDateProperty = RegisterProperty<DateTime>(p => p.LatestDeliveryDate);

        public DateTime LatestDeliveryDate
        {
            get { return GetProperty(LatestDeliveryDateProperty); }
            set { SetProperty(LatestDeliveryDateProperty, value); }
        }

        /// <summary>
        /// Nothing in this class checks that this date falls before LatestDeliveryDate.
        /// </summary>
        private static readonly PropertyInfo<DateTime> EarlyDeliveryDateProperty = RegisterProperty<DateTime>(p => p.EarlyDeliveryDate);

        public DateTime EarlyDeliveryDate
        {
            get { return GetProperty(EarlyDeliveryDateProperty); }
            set { SetProperty(EarlyDeliveryDateProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierTextProperty = RegisterProperty<string>(p => p.SupplierText);

        public string SupplierText
        {
            get { return GetProperty(SupplierTextProperty); }
            set { SetProperty(SupplierTextProperty, value); }
        }


        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);

        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ReservationIdProperty = RegisterProperty<long>(p => p.ReservationId);

        public long ReservationId
        {
            get { return GetProperty(ReservationIdProperty); }
            set { SetProperty(ReservationIdProperty, value); }
        }

        /// <summary>
        /// A plain flag with no logic attached here; whatever sets it lives outside this class.
        /// </summary>
        private static readonly PropertyInfo<bool> ExistsProperty = RegisterProperty<bool>(p => p.Exists);

        public bool Exists
        {
            get { return GetProperty(ExistsProperty); }
            set { SetProperty(ExistsProperty, value); }
        }
        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);

        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }


        private static readonly PropertyInfo<long> BettermentDetailsIdProperty = RegisterProperty<long>(p => p.BettermentDetailsId);

        public long BettermentDetailsId
        {
            get { return GetProperty(BettermentDetailsIdProperty); }
            set { SetProperty(BettermentDetailsIdProperty, value); }
        }

        private static readonly PropertyInfo<long> BettermentPositionIdProperty = RegisterProperty<long>(p => p.BettermentPositionId);

        public long BettermentPositionId
        {
            get { return GetProperty(BettermentPositionIdProperty); }
            set { SetProperty(BettermentPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SetupCostDescriptionProperty = RegisterProperty<string>(p => p.SetupCostDescription);

        public string SetupCostDescription
        {
            get { return GetProperty(SetupCostDescriptionProperty); }
            set { SetProperty(SetupCostDescriptionProperty, value); }
        }

        /// <summary>
        /// Stored independently of SetupCostVK; no calculation links the two values in this class.
        /// </summary>
        private static readonly PropertyInfo<decimal> SetupCostEKProperty = RegisterProperty<decimal>(p => p.SetupCostEK);

        public decimal SetupCostEK
        {
            get { return GetProperty(SetupCostEKProperty); }
            set { SetProperty(SetupCostEKProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SetupCostVKProperty = RegisterProperty<decimal>(p => p.SetupCostVK);

        public decimal SetupCostVK
        {
            get { return GetProperty(SetupCostVKProperty); }
            set { SetProperty(SetupCostVKProperty, value); }
        }
        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);

        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }
        #endregion

        #region Init
		/// <summary>
		/// MarkAsChild makes CSLA treat the object as a child, so it is saved through its parent
		/// instead of on its own. Calling this constructor directly skips CreateUniqueId and leaves
		/// the position id at 0.
		/// </summary>
		public IndentProcessingDialogObjectBetterment()
        {
            MarkAsChild();
        }

        /// <summary>
        /// The factory to use for new rows, because only this path assigns a temporary id.
        /// </summary>
        public static IndentProcessingDialogObjectBetterment CreateNewObject()
		{
			// CreateChild runs the data portal's child create path, which calls this constructor
			// and so marks the object as a child before it is returned.
			var newObjectBetterment = DataPortal.CreateChild<IndentProcessingDialogObjectBetterment>();
            // The id is stamped only after creation finishes. For example, the first call in a
            // process yields -1, the next -2, and so on.
            newObjectBetterment.CreateUniqueId();
            return newObjectBetterment;
		}
        #endregion

        #region New_Id_Handling
		/// <summary>
		/// LoadProperty writes the value without going through SetProperty, which is what allows a
		/// property that has no public setter to be filled.
		/// </summary>
		private void CreateUniqueId()
        {
            // Interlocked.Decrement lowers the shared counter atomically and returns the new
            // value, so two threads creating objects at the same moment still get different ids:
            // starting from 0, they receive -1 and -2 in some order, never the same value twice.
            LoadProperty(IndentProcessingDialogObjectPositionIdProperty, Interlocked.Decrement(ref lastNewId));
        }
        /// <summary>
        /// A static field is shared by all instances and is not part of the serialized object
        /// state, so it restarts at 0 in each process and the ids are unique only within one
        /// process.
        /// </summary>
        private static long lastNewId;
        #endregion

    }
}
