/*
 * Client-side wrappers that run the FutureRelayDialog create and save commands through the CSLA
 * data portal. Each rethrows any DataPortalException as the business exception it carries.
 */
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
    public static class FutureRelayDialogFactory
    {
        public static FutureRelayDialogObject CreateByLacsId(long lacsId)
        {
            try
            {
                var command = new FutureRelayDialogObjectCreateCommand(lacsId);
                command = DataPortal.Execute(command);
                // Validation rules are checked on the returned object before it is handed out, so
                // the dialog starts with its broken rules already known.
                command.Result.CheckValidationRules();
                return command.Result;
            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }


        public static void SaveObject(FutureRelayDialogObject dialogObject)
        {
            try
            {
                var command = new FutureRelayDialogObjectSaveObjectCommand(dialogObject);
                DataPortal.Execute(command);
            }
            catch (DataPortalException e)
            {

                throw e.BusinessException;
            }

        }


    }
}
