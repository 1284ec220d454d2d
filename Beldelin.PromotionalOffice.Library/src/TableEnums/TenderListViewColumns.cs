/*
 * Assigns 28 names the values 0 (TenderId) to 27 (AdministrativUserId) in declaration order, so
 * inserting a line above a member changes that member's number.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderListViewColumns
    {
        TenderId,

        TenderNumberPrefix,

        TenderNumber,

        TenderNumberSuffix,

        DateInsert,

        CustomerName,

        SellingPrice,

        AgentId,

        LastName,

        FirstName,

        ProjectId,

        ActualStatusName,

        ActualStatusId,

        UserEventName,

        WishDeliveryDate,

        IsClosed,

        TenderSuccessor,

        CreatorId,

        CreatorFirstName,

        CreatorLastName,

        CustomerId,

        UpdateTime,

        IsDeleted,

        /// <summary>
        /// ToString() returns SollEndDatum exactly as spelled, and Enum.Parse matches only that
        /// spelling by default.
        /// </summary>
        SollEndDatum,

        BuyingPrice,

        ExpectedIndentValue,

        CustomerText,

        AdministrativUserId,
    }
}
