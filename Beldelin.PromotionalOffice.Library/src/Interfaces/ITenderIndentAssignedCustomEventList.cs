/*
 * Single-operation contract that reloads the custom events missing from the list.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ITenderIndentAssignedCustomEventList
    {
        void ReloadMissingCustomEvents();
    }
}
