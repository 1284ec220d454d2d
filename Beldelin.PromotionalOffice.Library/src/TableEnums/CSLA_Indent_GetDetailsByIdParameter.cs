/*
 * The single parameter for loading indent details by IndentId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Indent_GetDetailsByIdParameter
    {
        IndentId
    }
}
