/*
 * Declares a single member, PredefinedTextId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PredefinedText_GetByIdParameter
    {
        PredefinedTextId
    }
}
