/*
 * Static entry points for refreshing stored states. A position's state is recalculated from its
 * manager data and saved. Indent-level, all-position and expense-position states are refreshed by
 * commands run with the given id.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class IndentStateCalculator
    {
        public static void UpdatePositionState(IndentManagerPositionDataItem indentManagerPositionDataItem)
        {
            IndentStateCalculatorPosition state = IndentStateCalculatorPosition.CreateBy(indentManagerPositionDataItem);
            state.Save();
        }

        public static void UpdateIndentState(long indentId)
        {
            IndentRefreshStateCommand.Execute(indentId);
        }

        public static void UpdateIndentStateWithPositions(long indentId)
        {
            RefreshAllStatesFromIndentCommand.Execute(indentId);
        }

        public static void UpdateExpensePositionState(long indentPositionId)
        {
            RefreshExpensePositionStateCommand.Execute(indentPositionId);
        }
    }
}
