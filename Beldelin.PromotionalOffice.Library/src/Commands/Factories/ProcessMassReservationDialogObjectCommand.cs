/*
 * Applies the reservations selected in the mass reservation dialog. For every position flagged
 * ReservateNow, the indent's reservation list is loaded and the matching indent position gets the
 * missing article quantity added to its new reserved quantity. The list is then saved. Execute
 * runs this through the data portal on the client or directly elsewhere and returns nothing.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories;

using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Factories;

[Serializable]
internal class ProcessMassReservationDialogObjectCommand : Csla.CommandBase<ProcessMassReservationDialogObjectCommand>
{
    private readonly MassReservationDialogObject _massReservationDialogObject;

    private ProcessMassReservationDialogObjectCommand(MassReservationDialogObject massReservationDialogObject)
    {
        Guard.IsNotNull(massReservationDialogObject, nameof(massReservationDialogObject));

        this._massReservationDialogObject = massReservationDialogObject;
    }

    protected override void DataPortal_Execute()
    {
        foreach (var item in this._massReservationDialogObject.MassReservationDialogObjectPositions)
        {
            if (item.ReservateNow)
            {
                // The list is loaded and saved once per flagged position, not once per indent; a
                // position id not found in its indent's list is skipped without error.
                var indentReservationList = IndentReservationFactory.CreateIndentReservationList(item.IndentId);
                var position = indentReservationList.GetItemByIndentPositionId(item.IndentPositionId);

                if (position != null)
                {
                    position.QuantityReservatedNew += item.ArticleQuantityMissing;

                    IndentReservationFactory.SaveReservations(indentReservationList);
                }
            }
        }
    }

    public static void Execute(MassReservationDialogObject massReservationDialogObject)
    {
        var command = new ProcessMassReservationDialogObjectCommand(massReservationDialogObject);

        // A DataPortalException is not unwrapped here, and no result is read back from the
        // portal's returned command because the command produces none.
        if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
        {
            Csla.DataPortal.Execute(command);
        }
        else
        {
            command.DataPortal_Execute();
        }
    }
}
