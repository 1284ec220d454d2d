using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using System.Linq.Expressions;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;


namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
	/// <summary>
	/// AdvancedInvoicePaymentModeList (editable child list).<br/>
	/// This is a generated base class of <see cref="AdvancedInvoicePaymentModeList"/> business object.
	/// </summary>
	/// <remarks>
	/// This is a collection of <see cref="AdvancedInvoicePaymentMode"/> objects.
	/// </remarks>
	[Serializable]
  public class AdvancedInvoicePaymentModeList : AssignedPaymentModeList<AdvancedInvoicePaymentModeList, AdvancedInvoicePaymentMode>
	{

		#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="AdvancedInvoicePaymentModeList"/> class.
			/// </summary>
			/// <remarks> Do not use to create a Csla object. Use factory methods instead.</remarks>
			public AdvancedInvoicePaymentModeList()
			{
			}

        #endregion
    }
}
