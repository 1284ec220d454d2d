/*
 * Represents one stock price row for an article/color/size as a CSLA child object. It can be
 * loaded from a data reader or from a bare price, and inserted with parent-supplied keys. Changing
 * StockPrice through the property stamps today's date and marks the object new, so the next save
 * inserts another row instead of changing the existing one. Insert reads the generated id and
 * timestamp back through output parameters.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
    public class StockPriceItem : DisposableBusinessBase<StockPriceItem>
    {
        #region Properties
        internal static readonly PropertyInfo<long> StockPriceIdProperty = RegisterProperty<long>(p => p.StockPriceId);
        public long StockPriceId
        {
            get { return GetProperty(StockPriceIdProperty); }
            set { SetProperty(StockPriceIdProperty, value); }
        }

        internal static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);
        public long LacsId
        {
            get { return GetProperty(LacsIdProperty); }
            set { SetProperty(LacsIdProperty, value); }
        }

        internal static readonly PropertyInfo<decimal> StockPriceProperty = RegisterProperty<decimal>(p => p.StockPrice);
        public decimal StockPrice
        {
            get { return GetProperty(StockPriceProperty); }
            set { SetProperty(StockPriceProperty, value); }
        }

        internal static readonly PropertyInfo<SmartDate> DateProperty = RegisterProperty<SmartDate>(p => p.Date);
        public SmartDate Date
        {
            get { return GetProperty(DateProperty); }
            set { SetProperty(DateProperty, value); }
        }

        internal static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        public byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }
        #endregion

        #region Constructors
        private StockPriceItem() { }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Creates an empty child through the data portal.
        /// </summary>
        internal static StockPriceItem Create()
        {
            return DataPortal.CreateChild<StockPriceItem>();
        }
        /// <summary>
        /// Builds a child that holds only a price; its id, LacsId, date and timestamp keep their
        /// defaults.
        /// </summary>
        internal static StockPriceItem FetchItem(decimal stockPrice)
        {
            return DataPortal.FetchChild<StockPriceItem>(stockPrice);
        }
        public static StockPriceItem FetchItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockPriceItem>(dr);
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Inside BypassPropertyChecks, the assignment does not raise PropertyChanged. This keeps
        /// the OnPropertyChanged date reset and MarkNew from running while loading.
        /// </summary>
        protected void Child_Fetch(decimal stockPrice)
        {
            using (BypassPropertyChecks)
            {
                StockPrice = stockPrice;
            }
        }
        /// <summary>
        /// Reads each column by the name of its StockPriceColumns value; the timestamp is cast
        /// straight from the reader as a byte array.
        /// </summary>
        protected void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                StockPriceId = dr.GetInt64(StockPriceColumns.StockPriceId.ToString());
                LacsId = dr.GetInt64(StockPriceColumns.LacsId.ToString());
                StockPrice = dr.GetDecimal(StockPriceColumns.StockPrice.ToString());
                Date = dr.GetSmartDate(StockPriceColumns.Date.ToString());
                Timestamp = (byte[])dr[StockPriceColumns.TIMESTAMP.ToString()];
            }
        }
        /// <summary>
        /// Inserts through the prepared SQLStockPrice.CreateNew command, inside the connection
        /// manager from Database. The parent supplies the LacsId for the new row.
        /// </summary>
        protected void Child_Insert(Devart.Data.SqlServer.SqlConnection cn, ArticleColorSize parent)
        {
            using (var ctx = Database.GetConnectionManager())
            using (var command = ctx.CreateCommand())
            {
                SQLStockPrice.CreateNew.PrepareSqlCommand(command);
                command.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.LacsId), parent.LinkArticleColorSizeId);
                command.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.StockPrice), StockPrice);
                // SmartDate.DBValue hands an empty date to the database as a null.
                command.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.Date), Date.DBValue);
                // The id and the timestamp are output parameters; the current values only seed
                // them. The timestamp must be typed as SqlType.Timestamp so the row version can be
                // read back.
                var outputId = command.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.NewStockPriceId), StockPriceId);
                outputId.Direction = System.Data.ParameterDirection.Output;

                var timestamp = command.Parameters.AddWithValue(
                    SQLParams.CreateParamString(
                    CSLA_StockPrice_InsertParameter.NewTimestamp), Timestamp);
                timestamp.Direction = System.Data.ParameterDirection.Output;
                timestamp.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
                command.ExecuteNonQuery();

                // LoadProperty stores the generated values without raising PropertyChanged, so
                // this readback does not re-stamp the date or mark the object new.
                LoadProperty(StockPriceIdProperty, command.Parameters[SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.NewStockPriceId)].Value);
				LoadProperty(TimestampProperty, command.Parameters[SQLParams.CreateParamString(CSLA_StockPrice_InsertParameter.NewTimestamp)].Value);
			}
        }
        #endregion

		#region Events
		/// <summary>
		/// When StockPrice is set, Date becomes today and the object is marked new, so a price
		/// change is saved as a fresh insert. Setting Date here raises the event again, but only
		/// for Date, so the handler does not loop.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(StockPrice))
			{
				Date = (SmartDate)DateTime.Today;
				MarkNew();
			}
		}
		#endregion
    }
}
