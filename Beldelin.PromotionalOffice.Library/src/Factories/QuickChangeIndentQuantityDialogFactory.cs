using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.QuickChangeIndentQuantityDialog;

namespace Beldelin.PromotionalOffice.Library.Factories
{
	public class QuickChangeIndentQuantityDialogFactory
	{
        /// <summary>
        /// ermittelt das Objekt anhand der IndentId
        /// </summary>
        /// <param name="indentId">indentid</param>
        /// <returns><see cref="QuickChangeIndentQuantityDialogObject"/></returns>
        public static QuickChangeIndentQuantityDialogObject CreateQuickChangeIndentQuantityDialogObject(long indentId)
        {
            // Loads everything the quantity dialog needs for one order by its id.
            return CreateQuickChangeIndentQuantityDialogObjectCommand.Execute(indentId);
        }

        /// <summary>
        /// Speichert den Dialog
        /// </summary>
        /// <param name="dialogObject"><see cref="QuickChangeIndentQuantityDialogObject"/></param>
        public static void SaveChanges(QuickChangeIndentQuantityDialogObject dialogObject)
        {
            // Writes the dialog changes back through a separate command; nothing is saved before
            // this call.
            ApplyQuickChangeIndentQuantityDialogchangesCommand.Execute(dialogObject);
        }
    }
}
