/*
 * The single SearchText parameter for the customer statistic details view.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_CustomerStatisticCustomerDetailsViewParameter
    {
        SearchText
    }
}
