/*
 * Holds the packing-list positions that belong to one parent as a bindable child list. Rows are
 * loaded from a SafeDataReader by Fetch, and new rows are created through AddNewCore. The two
 * lookup methods find a position by indent-position id or by sort number.
 */
using System;
using Csla;
using Csla.Data;


namespace Beldelin.PromotionalOffice.Library.Models.StockManagement {
	[Serializable]
	public class PackingListPositionList : POChildListBase<PackingListPositionList, PackingListPosition> {

		/// <summary>
		/// Binding code that adds a row gets back the same new position that was appended to the
		/// list.
		/// </summary>
		protected override object AddNewCore() {
			PackingListPosition newItem = PackingListPosition.NewObject();
			this.Add(newItem);
			return newItem;
		}

		#region Constructors



		private PackingListPositionList() {

		}

		private PackingListPositionList(SafeDataReader dr) : base(dr) {
		}
		#endregion

		#region Factory Methodes
		internal static PackingListPositionList GetNewList() {
			return new PackingListPositionList();
		}

		internal static PackingListPositionList GetList(SafeDataReader dr) {
			return new PackingListPositionList(dr);
		}

		#endregion

		protected override void Fetch(SafeDataReader dr) {
			// Change notifications stay off while rows load, so the individual Adds raise no
			// events, and they are switched back on after the reader is exhausted.
			base.RaiseListChangedEvents = false;
			while (dr.Read()) {
				this.Add(PackingListPosition.GetObject(dr));
			}
			base.RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Scans the list in order and returns the first match, so a duplicate id yields only its
		/// earliest item. Returns null when nothing matches, including on an empty list.
		/// </summary>
		public PackingListPosition GetItemByIndentPositionId(Int64 indentPositionId) {
			foreach (PackingListPosition item in this) {
				if (item.IndentPositionId == indentPositionId) {
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same first-match-or-null scan as GetItemByIndentPositionId, here by index over
		/// SortNumber.
		/// </summary>
		public PackingListPosition GetItemBySortNumber(int sortNumber) {
			for (int i = 0; i < this.Count; ++i) {
				if (this[i].SortNumber == sortNumber) {
					return this[i];
				}
			}

			return null;
		}
	}
}
