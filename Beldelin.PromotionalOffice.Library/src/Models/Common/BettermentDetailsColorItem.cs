/*
 * Holds one color entry of a betterment detail: the link row id, the color id, a running counter
 * and a notice. Instances come from NewObject or Fetch through the CSLA child data portal, and
 * Fetch leads to Child_Fetch reading the current reader row. Child_Insert receives the parent
 * BettermentDetails and writes the link row using the parent's BettermentDetailsId. ColorName is
 * not stored but is looked up from the color table list on each read.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class BettermentDetailsColorItem : DisposableBusinessBase<BettermentDetailsColorItem>
    {
        private static readonly PropertyInfo<long> ColorIdProperty =
            RegisterProperty<long>(p => p.ColorId);

        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<int> CounterProperty =
            RegisterProperty<int>(p => p.Counter);

        public int Counter
        {
            get { return GetProperty(CounterProperty); }
            // Only code in this assembly can set Counter; BettermentDetailsColorList assigns it
            // when it adds a new item.
            internal set { SetProperty(CounterProperty, value); }
        }

        private static readonly PropertyInfo<string> NoticeProperty =
            RegisterProperty<string>(p => p.Notice);

        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        private static readonly PropertyInfo<long> BettermentDetailsColorIdProperty =
            RegisterProperty<long>(p => p.BettermentDetailsColorId);
        public long BettermentDetailsColorId
        {
            get { return GetProperty(BettermentDetailsColorIdProperty); }
            set { SetProperty(BettermentDetailsColorIdProperty, value); }
        }


        public string ColorName
        {
            get
            {
                // Looks the color up again on every read; when no entry matches ColorId the name
                // is an empty string rather than null.
                var colorTable = ColorTableList.GetList().GetByColorId(this.ColorId);
                return colorTable != null ? colorTable.ShortShowString : string.Empty;
            }
        }

		public BettermentDetailsColorItem()
		{
			/* require use of factory methods */
		}

        internal static BettermentDetailsColorItem NewObject()
        {
            return DataPortal.CreateChild<BettermentDetailsColorItem>();
        }

        internal static BettermentDetailsColorItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<BettermentDetailsColorItem>(dr);
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the loaded values be assigned without running property
            // rules or authorization checks.
            using (BypassPropertyChecks)
            {
                // Columns are read by position, so the query feeding the reader must return the
                // link id at 0, the color id at 2, the counter at 3 and the notice at 4; column 1
                // is not read here.
                this.BettermentDetailsColorId = dr.GetInt64(0);
                this.ColorId = dr.GetInt64(2);
                this.Counter = dr.GetInt32(3);
                this.Notice = dr.GetString(4);
            }
        }

        
        private void Child_Insert(BettermentDetails parent)
        {
            using (BypassPropertyChecks)
            {
                // Opens its own connection manager, without a company context, to insert the link
                // row; the new row's id is not read back into BettermentDetailsColorId.
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var insertCmd = connectionManager.CreateCommand())
                    {
                        insertCmd.CommandType = System.Data.CommandType.Text;
                        insertCmd.CommandText = @"
INSERT INTO [LinkBettermentDetailsColor]
(
	[BettermentDetailsId],
	[ColorId],
	[Counter],
	[Notice]
)
VALUES
( 
	@BettermentDetailsId,
	@ColorId,
	@Counter,
	@Notice 
) ";
                        insertCmd.Parameters.AddWithValue("BettermentDetailsId", parent.BettermentDetailsId);
                        insertCmd.Parameters.AddWithValue("ColorId", this.ColorId);
                        insertCmd.Parameters.AddWithValue("Counter", this.Counter);
                        insertCmd.Parameters.AddWithValue("Notice", this.Notice);
                        insertCmd.ExecuteNonQuery();
                    }
                }
            }
        }

    }
}
