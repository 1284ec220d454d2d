/*
 * Read-only CSLA list that pairs every SizeId with its SizeKey, loaded by one query over the Size
 * table. The static GetSize overloads look up an entry by id or by key and wrap it in a small
 * ISize implementation, returning null when nothing matches. Each GetSize call goes through
 * GetList, which fetches the whole list again from the database.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
	public class SizeKeys : NameValueListBase<long, string>
	{
		#region Factory Methods

	    public static SizeKeys GetList()
	    {
	        return DataPortal.Fetch<SizeKeys>();
	    }

        public static ISize GetSize(long sizeId)
        {
            var nameValuePair = GetList().GetItemByKey(sizeId);
            if (nameValuePair != null)
                return new SizeDef(nameValuePair);

            return null;
        }
        
        public static ISize GetSize(string sizeKey)
        {
            // A null key is rejected before any query runs.
            Guard.IsNotNull(sizeKey, "sizeKey");

            var nameValuePair = GetList().GetItemByValue(sizeKey);
            if (nameValuePair != null)
                return new SizeDef(nameValuePair);

            return null;
        }

		private SizeKeys()
        {
            /* require use of factory method */
        }

		#endregion

        #region Data Access
        private void DataPortal_Fetch()
        {
            // The list is read-only to callers, so the read-only flag is lifted while rows are
            // added and the previous value is restored afterwards. List-changed events stay off so
            // that binding code is not notified once per row.
            var rlce = RaiseListChangedEvents;
            var loadingFromFetch = IsReadOnly;
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var cm = DataLayer.Database.GetConnectionManager())
	        {
	            using (var cmd = cm.CreateCommand())
                {
	                // No WHERE clause, so every size is loaded, in whatever order the server
	                // returns the rows.
	                cmd.CommandText = "SELECT SizeId, SizeKey from Size";

                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            Add(new NameValuePair(reader.GetInt64(0), reader.GetString(1)));
				}
            }

            IsReadOnly = loadingFromFetch;
            RaiseListChangedEvents = rlce;
		}

        #endregion

        /// <summary>
        /// Immutable snapshot of one id and key pair; it is not connected to SizeEdit or to the
        /// database.
        /// </summary>
        private class SizeDef : ISize
        {
            private readonly long _sizeId;
            private readonly string _sizeKey;

            public SizeDef(NameValuePair nameValuePair)
            {
                Guard.IsNotNull(nameValuePair, "nameValuePair");

                _sizeId = nameValuePair.Key;
                _sizeKey = nameValuePair.Value;
            }

            #region ISize Members

            public long SizeId
            {
                get { return _sizeId; }
            }

            public string SizeKey
            {
                get { return _sizeKey; }
            }

            #endregion
        }
	}
}
