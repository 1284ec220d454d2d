/*
 * Declares one parameterless Run method that a controller implements to start its work.
 */
namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    public interface IWorkItemController
    {
        void Run();
    }
}
