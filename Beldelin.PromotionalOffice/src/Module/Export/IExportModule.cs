/*
 * Exports the given article ids to a target in one language, with an optional product group id.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public interface IExportModule
    {
        void Export(IExportTarget articleExportTarget, long[] articleIds, Language language, int? productGroupId);
    }
}
