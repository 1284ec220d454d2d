using System;

namespace Beldelin.PromotionalOffice.Module.EntityTranslator
{
	/// <summary>
	/// Base of the entity translators: the generic members hand on to the Type-based ones.
	/// </summary>
	public abstract class BaseTranslator : IEntityTranslator
    {
		public abstract bool CanTranslate(Type targetType, Type sourceType);

		public abstract object Translate(IEntityTranslatorService service, Type targetType, object sourceData);

		public bool CanTranslate<TTarget, TSource>()
        {
            return CanTranslate(typeof (TTarget), typeof (TSource));
        }

		public TTarget Translate<TTarget>(IEntityTranslatorService service, object source)
        {
            return (TTarget) Translate(service, typeof (TTarget), source);
        }
    }
}
