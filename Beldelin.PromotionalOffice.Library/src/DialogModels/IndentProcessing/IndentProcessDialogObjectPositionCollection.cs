using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
	/// <summary>
	/// Holds all the positions assigned to a indentprocessingdialogobjectitem
	/// </summary>
	/// <seealso cref="Csla.BusinessBindingListBase{T, T}" />
	[Serializable]
	public class IndentProcessDialogObjectPositionCollection : BusinessBindingListBase<IndentProcessDialogObjectPositionCollection, IndentProcessDialogObjectPosition>
	{		
		/// <summary>
		/// Adds a new IndentProcessDialogObjectPosition not supported use  Add with an object refference
		/// </summary>
		/// <returns></returns>
		/// <exception cref="NotSupportedException"></exception>
		protected override object AddNewCore()
		{
			// New positions must be created by the caller and added with Add, so the list never
			// builds a default one itself.
			throw new NotSupportedException("Use Add with a new object instead");
		}
	}
}
