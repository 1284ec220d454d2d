/*
 * Declares a registry of entity translators. Translators are added through
 * RegisterEntityTranslator, and the service answers whether and how to convert a source object to
 * a target type.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.EntityTranslator
{
    public interface IEntityTranslatorService
    {
        /// <summary>
        /// Takes the source type first and the target type second.
        /// </summary>
        bool CanTranslate(Type sourceType, Type targetType);
        bool CanTranslate<TSource, TTarget>();
        TTarget Translate<TTarget>(object source);
        Object Translate(Type targetType, object source);
        void RegisterEntityTranslator(IEntityTranslator entityEntityTranslator);
        Object GetTranslator(Type type, object source);
    }
}
