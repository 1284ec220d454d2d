/*
 * Holds the delivery packages of an owner that implements IOwner, as a CSLA child list.
 * Child_Fetch reads two result sets from one reader. The first gives the packages, and the second
 * gives their articles, each attached to its package through the package id in column 1. The list
 * also reports whether any package has a tracking URL, passes id changes on to each package, and
 * drops packages that have no articles.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
	[Serializable]
	public class DeliveryPackageCollection : DisposableBusinessListBase<DeliveryPackageCollection, DeliveryPackageItem>
	{
		#region Business Methods
		/// <summary>
		/// Throws InvalidCastException if the parent does not implement IOwner.
		/// </summary>
		public long OwnerId { get { return ((IOwner) Parent).OwnerId; } }
		public bool HasTrackingNumber
		{
			get
			{
				foreach (var item in this)
				{
					// Returns true at the first non-empty TrackingUrl; an empty list gives false.
					if (!string.IsNullOrEmpty(item.TrackingUrl)) return true;
				}
				return false;
			}
		}
		#endregion

		#region Factory Methods

		protected override object AddNewCore()
		{
			var result = DeliveryPackageItem.CreateNewObject();
			Add(result);
			return result;
		}

		public static DeliveryPackageCollection Create()
		{
			return DataPortal.CreateChild<DeliveryPackageCollection>();
		}

		public static DeliveryPackageCollection FetchList(Csla.Data.SafeDataReader dr)
		{
			return DataPortal.FetchChild<DeliveryPackageCollection>(dr);
		}

		protected void Child_Fetch(Csla.Data.SafeDataReader dr)
		{
			// List-changed events are silenced during the bulk load and turned back on at the end.
			RaiseListChangedEvents = false;

			while (dr.Read())
			{
				Add(DeliveryPackageItem.FetchObject(dr));
			}

			dr.NextResult();

			while (dr.Read())
			{
				DeliveryPackageArticleItem deliveryPackageArticleItem = DeliveryPackageArticleItem.FetchObject(dr);
				// An article row whose package id is not among the packages from the first result
				// set makes GetById throw DataNotFoundException.
				var deliveryPackageItem = GetById(dr.GetInt64(1));
				deliveryPackageItem.DeliveryPackageArticleList.Add(deliveryPackageArticleItem);
			}

			RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Unlike GetByDeliveryPackageId, this throws instead of returning null when no package
		/// matches.
		/// </summary>
		private DeliveryPackageItem GetById(long deliveryPackageArticleId)
		{
			foreach (var item in this)
			{
				if (item.DeliveryPackageId == deliveryPackageArticleId) return item;
			}
			throw new DataNotFoundException();
		}
		#endregion

		internal void ChangeLieferscheinIds(long oldId, long newId)
		{
			foreach (var item in this)
			{
				item.ChangeLieferscheinIds(oldId, newId);
			}
		}

		#region Methods
		public DeliveryPackageItem GetByDeliveryPackageId(long deliveryPackageId)
		{
			foreach (var item in this)
			{
				if (item.DeliveryPackageId == deliveryPackageId) return item;
			}
			return null;
		}

		public void RemoveEmptyPackages()
		{
			// Walks backwards so each RemoveAt shifts only indices that have already been checked.
			for (int i = Count - 1; i >= 0; i--)
			{
				var item = this[i];
				if (item.DeliveryPackageArticleList.Count == 0) RemoveAt(i);
			}
		}
		#endregion
	}
}
