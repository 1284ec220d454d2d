/*
 * Holds the indent processing dialog's items, its reservation items and the indent id. Both
 * collections are created empty on first read, so callers never get null from them.
 */
using System;
using Csla;
using Csla.Rules;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
	/// <summary>
	/// Root object of the processing dialog 
	/// </summary>
	/// <seealso cref="Csla.BusinessBase{T}" />
	[Serializable]
	public class IndentProcessingDialogObject : BusinessBase<IndentProcessingDialogObject>
	{
		private static readonly PropertyInfo<IndentProcessingDialogObjectItemCollection> ItemsProperty = RegisterProperty<IndentProcessingDialogObjectItemCollection>(p => p.Items);
		public IndentProcessingDialogObjectItemCollection Items
		{
			get 
			{
				// Created lazily with LoadProperty, so reading the property on a fresh object does
				// not mark it dirty.
				if (!FieldManager.FieldExists(ItemsProperty))
				{   
					LoadProperty<IndentProcessingDialogObjectItemCollection>(ItemsProperty, new IndentProcessingDialogObjectItemCollection());
				}
				return GetProperty(ItemsProperty);
			}
		}

		private static readonly PropertyInfo<IndentProcessingDialogObjectReservationItemCollection> ReservationItemsProperty = RegisterProperty<IndentProcessingDialogObjectReservationItemCollection>(p => p.ReservationItems);
		public IndentProcessingDialogObjectReservationItemCollection ReservationItems
		{
			get
			{
				if (!FieldManager.FieldExists(ReservationItemsProperty))
				{
					LoadProperty<IndentProcessingDialogObjectReservationItemCollection>(ReservationItemsProperty, new IndentProcessingDialogObjectReservationItemCollection());
				}
				return GetProperty(ReservationItemsProperty);
			}
		}

		/// <summary>
		/// Holds the id for the current indent
		/// </summary>		
		private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
		/// <summary>
		/// Setting the id goes through SetProperty, which, unlike the lazy collection loads, marks
		/// the object dirty and runs its rules.
		/// </summary>
		public long IndentId
		{
			get { return GetProperty(IndentIdProperty); }
			set { SetProperty(IndentIdProperty, value); }
		}
	}
}
