/*
 * Keeps an ordered list of betterment positions, where each position's SortNumber (1, 2, 3, …)
 * defines the order instead of its index in the collection. The hiding GetEnumerator returns an
 * enumerator that looks up positions by consecutive sort numbers, so every foreach over this list
 * here walks that order. Price totals, ShouldPrint and the write-only setters all go through that
 * enumeration. RemoveItem, MoveUp and MoveDown rewrite sort numbers so they stay a gapless run
 * starting at 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	[Serializable]
	public abstract class POBettermentListBase<T, C> : POChildListBase<T, C>
		where T : POBettermentListBase<T, C>
		where C : POBettermentBase<C>
	{
		#region Getter

		/// <summary>
		/// Gets the selling price of this betterment line.
		/// </summary>
		/// <value>The selling price.</value>
		public decimal SellingPrice
		{
			get { return this.CalculateSellingPrice(); }
		}

		/// <summary>
		/// Gets the buying price of this betterment line.
		/// </summary>
		/// <value>The buying price.</value>
		public decimal BuyingPrice
		{
			get { return this.CalculateBuyingPrice(); }
		}

		/// <summary>
		/// Write-only: pushes the same customer id down into every position reached by enumeration.
		/// </summary>
		internal long CustomerId
		{
			set
			{
				foreach (C position in this)
				{
					position.CustomerId = value;
				}
			}
		}

		internal List<long> PriceGroupSignIdList
		{
			set
			{
				foreach (C position in this)
				{
					position.PriceGroupSignIdList = value;
				}
			}
		}

		/// <summary>
		/// Sums child selling prices in sort order; an empty list yields 0.
		/// </summary>
		protected decimal CalculateSellingPrice()
		{
			decimal retVal = 0;
			foreach (C position in this)
			{
				retVal += position.SellingPrice;
			}
			return retVal;
		}

		protected decimal CalculateBuyingPrice()
		{
			decimal retVal = 0;
			foreach (C position in this)
			{
				retVal += position.BuyingPrice;
			}
			return retVal;
		}

		/// <summary>
		/// Gets a value indicating whether should print the betterment line.
		/// </summary>
		/// <value><c>true</c> if should print this line; otherwise, <c>false</c>.</value>
		public bool ShouldPrint
		{
			get
			{
				bool retVal = false;
				// Stops at the first position flagged for printing, so one printable position
				// makes the whole line printable.
				foreach (C position in this)
				{
					if (position.PrintPosition)
					{
						retVal = true;
						break;
					}
				}
				return retVal;
			}
		}

		#endregion

		#region Enumerator

		/// <summary>
		/// Because this hides the base enumerator, foreach over this type visits positions by sort
		/// number rather than by index.
		/// </summary>
		public new IEnumerator<C> GetEnumerator()
		{
			return new POSortetEnumerator(this);
		}

		public class POSortetEnumerator : IEnumerator<C>
		{
			private readonly POBettermentListBase<T, C> list;
			int currentSortNumber;

			public POSortetEnumerator(POBettermentListBase<T, C> list)
			{
				this.list = list;
			}

			#region IEnumerator interface

			/// <summary>
			/// Advances to the next sort number and succeeds only if a position carries it, so
			/// enumeration ends at the first gap. For example, sort numbers 1, 2 and 4 yield only
			/// two items.
			/// </summary>
			public bool MoveNext()
			{
				if (this.list.Count == 0)
				{
					return false;
				}
				this.currentSortNumber++;

				C pos = this.list.GetItemBySortNumber(this.currentSortNumber);
				if (pos != null)
				{
					return true;
				}

				return false;
			}

			public void Reset()
			{
				this.currentSortNumber = 0;
			}

			object IEnumerator.Current => Current;

			public void Dispose() { }

			public C Current
			{
				get {
					try
					{
						// Each access looks the item up again by sort number rather than caching
						// it, so a renumbering between MoveNext and Current changes what is
						// returned.
						return this.list.GetItemBySortNumber(this.currentSortNumber);
					}
					catch (Exception ex)
					{
						throw new InvalidOperationException("Dows not exist", ex);
					}
				}
			}

			#endregion
		} // inner class POSortetEnumerator

		#endregion

		#region FactoryMethods

		protected POBettermentListBase()
		{
		}

		protected POBettermentListBase(SafeDataReader dr)
			: base(dr)
		{

		}
		#endregion

		#region Remove overrides

		protected override void RemoveItem(int index)
		{
			// The sort number is read before removal, because the item is no longer reachable by
			// index afterwards.
			C position = this[index];
			int discardedSortNumber = position.SortNumber;
			base.RemoveItem(index);
			//regenerate the sort numbers
			for (int i = 0; i < this.Count; i++)
			{
				C pos = this[i];
				if (pos.SortNumber > discardedSortNumber)
				{
					// Closes the gap: removing number 2 from 1, 2, 3, 4 leaves 1, 2, 3.
					pos.SortNumber = pos.SortNumber - 1;
				}
			}
		}

		#endregion

		#region Sort methods

		/// <summary>
		/// Get the next valid sort number.
		/// </summary>
		internal int GetNextSortNumber()
		{
			// An empty list gives 0 + 1 = 1, so the first position gets sort number 1.
			int sortNumber = this.GetHighestSortNumber();
			sortNumber++;
			return sortNumber;
		}

		private int GetHighestSortNumber()
		{
			int result = 0;
			foreach (C position in this)
			{
				if (position.SortNumber > result)
				{
					result = position.SortNumber;
				}
			}
			return result;
		}
		internal C GetItemBySortNumber(int sortNumber)
		{
			for (int i = 0; i < this.Count; i++)
			{
				C betterment = this[i];
				if (betterment.SortNumber == sortNumber)
				{
					return betterment;
				}
			}
			return null;
		}

		public void MoveUp(C position)
		{
			if (!this.Contains(position))
			{
				throw new ArgumentOutOfRangeException("position");
			}

			int oldNumber = position.SortNumber;

			// Position 1 is already first, so it is left unchanged; otherwise the position swaps
			// numbers with its neighbour above. For example, 3 becomes 2 and the old 2 becomes 3.
			if ((oldNumber > 1) && (oldNumber <= this.GetHighestSortNumber()))
			{
				//item above this one get new sortnumber
				C upperPosition = this.GetItemBySortNumber(oldNumber - 1);
				upperPosition.SortNumber = upperPosition.SortNumber + 1;
				position.SortNumber = position.SortNumber - 1;
			}
			//Raise ListChanged event with ItemMoved
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, 1));
		}

		public void MoveDown(C position)
		{
			if (!this.Contains(position))
			{
				throw new ArgumentOutOfRangeException("position");
			}

			int oldNumber = position.SortNumber;

			// The last position cannot move further down; otherwise it swaps with the neighbour at
			// oldNumber + 1.
			if ((oldNumber > 0) && (oldNumber < this.GetHighestSortNumber()))
			{
				//item below this one get new sortnumber
				C lowerPosition = this.GetItemBySortNumber(oldNumber + 1);
				lowerPosition.SortNumber = lowerPosition.SortNumber - 1;
				position.SortNumber = position.SortNumber + 1;
			}
			//Raise ListChanged event with ItemMoved
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, position.SortNumber));
		}

		#endregion
		/// <summary>
		/// Counts positions whose article, betterment-position and detail ids all match the
		/// arguments.
		/// </summary>
		public int CountItems(long linkArticleColorSizeId, long bettermentPositionId, long bettermentDetailId)
		{
			int retVal = 0;
			foreach (C betterment in this)
			{
				if (betterment.LinkArticleColorSizeId == linkArticleColorSizeId &&
				    betterment.BettermentPositionId == bettermentPositionId &&
				    betterment.BettermentDetailsId == bettermentDetailId)
				{
					retVal++;
				}
			}
			return retVal;
		}
	}
}
