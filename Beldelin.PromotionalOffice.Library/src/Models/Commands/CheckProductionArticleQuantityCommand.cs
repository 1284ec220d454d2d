/*
 * Checks every production article in an indent to see whether the quantities of the positions
 * below it match the quantity derived from their parent's quantity. Each Execute overload builds
 * the command and then reads _result. On the logical client the command runs through the data
 * portal; elsewhere DataPortal_Execute is called directly. DataPortal_Execute loads the indent by
 * id when only an id was given. It then stops at the first production article whose subtree fails
 * the recursive check.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Commands
{
    [Serializable]
	class CheckProductionArticleQuantityCommand : POCommandBase<CheckProductionArticleQuantityCommand>
    {
        private readonly long _indentId;
        private Indent _indent;
        /// <summary>
        /// Starts true, so an indent with no positions or no production articles passes.
        /// </summary>
        private bool _result = true;

        public static bool Execute(Indent indent)
        {
            var command = new CheckProductionArticleQuantityCommand(indent);

            // On the client the data portal can hand back a different instance, so the returned
            // command is kept and its result is read from it.
            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
                command = Csla.DataPortal.Execute(command);
            else
                command.DataPortal_Execute();

            return command._result;
        }

        public static bool Execute(long indentId)
        {
            var command = new CheckProductionArticleQuantityCommand(indentId);

            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
                command = Csla.DataPortal.Execute(command);
            else
                command.DataPortal_Execute();

            return command._result;
        }

        private CheckProductionArticleQuantityCommand(long indentId)
        {
            _indentId = indentId;
        }
        private CheckProductionArticleQuantityCommand(Indent indent)
        {
            _indent = indent;
        }

        protected override void DataPortal_Execute()
        {
            if (_indent == null)
            {
                _indent = Indent.GetByPrimaryIdOnServer(_indentId);
            }

            foreach (var ip in _indent.IndentPositions)
            {
                if (ip.IsProductionArticle && !ChildPositionQuantitiesCorrect(_indent, ip))
                {
                    _result = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Scans the whole position list for children of parentPosition, meaning positions whose
        /// BelongsToPosition equals its id, and recurses into each one, so every level is covered.
        /// Expense children skip the quantity comparison, but their own children are still checked.
        /// The first mismatch found anywhere returns false.
        /// </summary>
        private static bool ChildPositionQuantitiesCorrect(Indent indent, IndentPosition parentPosition)
        {
            foreach (var ip in indent.IndentPositions)
            {
                if (ip.BelongsToPosition == parentPosition.IndentPositionId)
                {

                    var result = Base.POPositionBase<IndentPosition>.GetChildQuantityForParentQuantity(ip, parentPosition.Quantity);
                    

                    if (!ip.IsExpense && result != ip.QuantityCorrected)
                        return false;

                    if (!ChildPositionQuantitiesCorrect(indent, ip))
                        return false;
                }
            }

            return true;
        }

    }
}
