/*
 * Declares 34 constants numbered 0 to 33, from IndentId to CalculatedSellingPrice. The four
 * position-state id members sit together at 20 to 23. Values are implicit, so a member inserted
 * among them shifts all later numbers.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum IndentListViewColumns
    {
        IndentId,
        IndentNumberFull,
        IndentNumberPrefix,
        IndentNumber,
        IndentNumberSuffix,
        DateInsert,
        CustomerName,
        SellingPrice,
        AgentId,
        LastName,
        FirstName,
        IndentGeneralStatusId,
        IndentGeneralStatusName,
        IndentUserEventName,
        WishDeliveryDate,
        IsClosed,
        IndentSuccessor,
        CreatorId,
        CreatorFirstName,
        CreatorLastName,
        IndentDeliveryPositionStateId,
        IndentOrderPositionStateId,
        IndentDeliveredPositionStateId,
        IndentCalculatedPositionStateId,
        IndentCategoriesId,
        CustomerId,
        SollEndDatum,
        BuyingPrice,
        CustomerText,
        UpdateTime,
        DispatchType,
        IndentCategories,
        AdministrativUserId,
        /// <summary>
        /// The last member has no trailing comma, so one must be added here before another member
        /// is appended.
        /// </summary>
        CalculatedSellingPrice
    }
}
