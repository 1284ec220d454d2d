/*
 * Base for two-way translators between one business type and one service type. Subclasses supply
 * the two conversion methods, and the overrides here decide whether a pair of types is handled and
 * route each Translate call to the matching direction.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.EntityTranslator
{
	public abstract class EntityMapperTranslator<TBusinessEntity, TServiceEntity> : BaseTranslator
    {
		protected abstract TServiceEntity BusinessToService(IEntityTranslatorService entityTranslatorService, TBusinessEntity source);

		protected abstract TBusinessEntity ServiceToBusiness(IEntityTranslatorService service, TServiceEntity value);

		/// <summary>
		/// Matches the pair in either direction and nothing else. For example, (TBusinessEntity,
		/// TServiceEntity) and (TServiceEntity, TBusinessEntity) both return true.
		/// </summary>
		public override bool CanTranslate(Type targetType, Type sourceType)
        {
            return (targetType == typeof (TBusinessEntity) && sourceType == typeof (TServiceEntity)) ||
                   (targetType == typeof (TServiceEntity) && sourceType == typeof (TBusinessEntity));
        }

		/// <summary>
		/// The direction is chosen from targetType alone. sourceData is then cast, so an object of
		/// the wrong type raises InvalidCastException. When both type arguments are the same type,
		/// the first branch always wins. Any other target type ends in EntityTranslatorException
		/// with no message.
		/// </summary>
		public override object Translate(IEntityTranslatorService service, Type targetType, object sourceData)
        {
            if (targetType == typeof (TBusinessEntity))
            {
                return ServiceToBusiness(service, (TServiceEntity) sourceData);
            }

            if (targetType == typeof (TServiceEntity))
            {
                return BusinessToService(service, (TBusinessEntity) sourceData);
            }

            throw new EntityTranslatorException();
        }
    }
}
