/*
 * Delegates both the creation of an indent's new reservation list and the saving of the edited
 * list to their commands.
 */
using System.Transactions;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class IndentReservationFactory
    {
        /// <summary>
        /// No exception unwrapping happens here, so whatever the commands throw reaches the caller
        /// unchanged.
        /// </summary>
        public static NewIndentReservationList CreateIndentReservationList(long indentId)
        {
            return CreateIndentReservationListCommand.Execute(indentId);
        }

        public static void SaveReservations(NewIndentReservationList newIndentReservationList)
        {
            ChangeReservationsCommand.Execute(newIndentReservationList);
        }
    }
}
