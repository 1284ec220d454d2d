/*
 * Holds the betterment lines of a credit note as a CSLA child list. It is built in one of two
 * ways: from rows of a data reader, or by converting each entry of an invoice betterment list. The
 * static factories go through DataPortal.CreateChild and FetchChild, which run the matching
 * private Child_ method.
 */
using System;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
	[Serializable]
	public class CreditNoteBettermentCollection : DisposableBusinessListBase<CreditNoteBettermentCollection, CreditNoteBettermentItem>
	{
		#region Constructors
		/// <summary>
		/// Private constructor to enforce using factory methods.
		/// </summary>
		private CreditNoteBettermentCollection()
		{ /* Require use of factory methods */}
		#endregion Constructors

		#region Child Methods

		/// <summary>
		/// Advances the reader over every remaining row, adding one item per row, so the reader is
		/// exhausted afterwards.
		/// </summary>
		private void Child_Fetch(SafeDataReader dr)
		{
			while (dr.Read())
			{
				this.Add(CreditNoteBettermentItem.Fetch(dr));
			}
		}

		/// <summary>
		/// Adds one converted item per invoice betterment, in the list's enumeration order.
		/// </summary>
		private void Child_Create(InvoiceBettermentList invoiceBetterments)
		{
			foreach (var invoiceBetterment in invoiceBetterments)
			{
				this.Add(CreditNoteBettermentItem.Create(invoiceBetterment));
			}
		}
		#endregion Child Methods

		#region Factory Methods

		/// <summary>
		/// Calls CreateChild with no argument, unlike Create, which passes an invoice betterment
		/// list.
		/// </summary>
		public static CreditNoteBettermentCollection CreateNew()
		{
			return DataPortal.CreateChild<CreditNoteBettermentCollection>();
		}

		public static CreditNoteBettermentCollection Fetch(SafeDataReader dr)
		{
			return DataPortal.FetchChild<CreditNoteBettermentCollection>(dr);
		}

		public static CreditNoteBettermentCollection Create(InvoiceBettermentList invoiceBetterments)
		{
			return DataPortal.CreateChild<CreditNoteBettermentCollection>(invoiceBetterments);
		}
		#endregion Factory Methods
	}
}
