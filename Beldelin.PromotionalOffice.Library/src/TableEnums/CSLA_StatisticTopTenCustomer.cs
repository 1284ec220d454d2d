namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Columns of the start screen's ten customers with the highest turnover this year.
    /// </summary>
    public enum CSLA_StatisticTopTenCustomer
    {
        CustomerId,
        SellingPrice,
        CustomerName
    }
}
