/*
 * Entity translator service that also converts source data to a report target type, guided by
 * converter options.
 */
using System;
using Beldelin.PromotionalOffice.Module.EntityTranslator;

namespace Beldelin.PromotionalOffice.Module.Report.Services
{
    public interface IReportTranslatorService: IEntityTranslatorService
    {
        object Convert(Type reportTargetType, object sourceData, ConverterOptions converterOptions);
    }
}
