/*
 * Serializable CSLA editable list of IndentProcessingDialogObjectBetterment items that builds,
 * adds and returns a fresh item when bound controls ask for a new row.
 */
using System;
using Csla;
namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    [Serializable()]
public class IndentProcessingDialogObjectBettermentCollection : Csla.BusinessBindingListBase<IndentProcessingDialogObjectBettermentCollection, IndentProcessingDialogObjectBetterment>
	{
		protected override object AddNewCore()
		{
			IndentProcessingDialogObjectBetterment newObject = IndentProcessingDialogObjectBetterment.CreateNewObject();
			// The item is added before being returned, so the caller receives an object already in
			// the list.
			this.Add(newObject);
			return newObject;
		}
	}
}
