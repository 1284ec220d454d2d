/*
 * Enumerates six update parameters; PredefinedTextId is 0 here but 4 in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PredefindText_UpdateParameter
    {
        PredefinedTextId,
        PredefinedTextShow,
        PredifinedTextEK,
        PredifinedTextVK,
        Timestamp,
        NewTimestamp
    }
}
