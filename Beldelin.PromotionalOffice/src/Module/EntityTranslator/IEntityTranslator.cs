/*
 * Declares a translator that reports whether it converts between two types and performs that
 * conversion. It receives the calling translator service as an argument.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.EntityTranslator
{
    public interface IEntityTranslator
    {
        /// <summary>
        /// Takes the target type first and the source type second, the reverse of
        /// IEntityTranslatorService.CanTranslate.
        /// </summary>
        bool CanTranslate(Type targetType, Type sourceType);
        bool CanTranslate<TTarget, TSource>();
        TTarget Translate<TTarget>(IEntityTranslatorService service, Object source);
        Object Translate(IEntityTranslatorService service, Type targetType, Object source);
    }
}
