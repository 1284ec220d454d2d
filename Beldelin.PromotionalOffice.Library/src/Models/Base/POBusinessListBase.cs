/*
 * Base for editable lists whose children carry a PrimaryId.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	[Serializable]
	public abstract class POBusinessListBase<T, TC> : DisposableBusinessListBase<T, TC>
		where TC : POChildBase<TC>
		where T : POBusinessListBase<T, TC>
	{
		/// <summary>
		/// Walks the children in order and returns the first one whose PrimaryId matches, or null
		/// when none does.
		/// </summary>
		public TC GetItem(Int64 primaryId)
		{
			foreach (TC child in this)
			{
				if (child.PrimaryId == primaryId)
				{
					return child;
				}
			}

			return null;
		}
	}
}
