/*
 * Keeps LieferscheinBetterment children, created empty via GetNewList or loaded row by row from a
 * data reader via GetList.
 */
using System;
using Csla;
using Csla.Security;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class LieferscheinBettermentList : POChildListBase<LieferscheinBettermentList, LieferscheinBetterment>
    {
        /// <summary>
        /// Adds the new child before returning it, so callers get an item already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            var betterment = LieferscheinBetterment.NewObject();
            Add(betterment);
            return betterment;
        }

        #region Factory Methods
        private LieferscheinBettermentList() { /* require use of factory methods */ }

        private LieferscheinBettermentList(Csla.Data.SafeDataReader dr)
            : base(dr)
        { }

       internal static LieferscheinBettermentList GetNewList()
        {
            return new LieferscheinBettermentList();
        }

        internal static LieferscheinBettermentList GetList(Csla.Data.SafeDataReader dr)
        {
            return new LieferscheinBettermentList(dr);
        }
        #endregion

        protected override void Fetch(Csla.Data.SafeDataReader dr)
        {
            // Silences list-changed events during the bulk load, so the per-row Adds raise none.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(LieferscheinBetterment.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

       /// <summary>
       /// Write-only; sets the value on items present now, not on ones added later.
       /// </summary>
       internal long CustomerId
        {
            set { foreach (var b in this) b.CustomerId = value; }
        }
    }
}
