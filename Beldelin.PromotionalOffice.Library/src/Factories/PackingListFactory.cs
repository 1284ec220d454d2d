/*
 * Creates a packing list for an indent id by running CreatePackingListByIndentCommand and
 * returning its result.
 */
namespace Beldelin.PromotionalOffice.Library.Factories
{
    using Beldelin.PromotionalOffice.Library.Commands.Factories;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement;

    public static class PackingListFactory
    {
        public static PackingList CreateFromIndent(long indentId)
        {
            return CreatePackingListByIndentCommand.Execute(indentId);
        }
    }
}
