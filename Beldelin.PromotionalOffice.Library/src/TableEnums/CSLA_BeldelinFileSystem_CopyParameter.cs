/*
 * Lists four copy parameters, with fromType as 0 and toId as 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_BeldelinFileSystem_CopyParameter
    {
        fromType,
        fromId,
        toType,
        toId
    }
}
