/*
 * Enumerates five insert parameters from PredefinedTextShow at 0 to PredefinedTextId at 4, and
 * ToString returns PredifinedTextEK and PredifinedTextVK as written.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PredefindText_InsertParameter
    {
        PredefinedTextShow,
        PredifinedTextEK,
        PredifinedTextVK,
        Timestamp,
        PredefinedTextId
    }
}
