/*
 * Holds a second, separate application context with the same set-once rules as
 * DefaultApplicationContext: null and a second SetContext call are rejected, and Current throws
 * ArgumentException until a context is set. Setting one holder never fills the other.
 */
using System;

namespace Beldelin.PromotionalOffice.Common
{
	public static class DefaultBusinessRulesContext
    {
		private static volatile IPromotionalOfficeApplicationContext _promotionalOfficeApplicationContext;

		public static void SetContext(IPromotionalOfficeApplicationContext promotionalOfficeApplicationContext)
		{
            Guard.IsNotNull(promotionalOfficeApplicationContext, "promotionalOfficeApplicationContext");

			if (_promotionalOfficeApplicationContext != null)
			{
				throw new InvalidOperationException("Context already set");
			}

			_promotionalOfficeApplicationContext = promotionalOfficeApplicationContext;
		}

		public static IPromotionalOfficeApplicationContext Current
		{
            get { return Guard.IsNotNull(_promotionalOfficeApplicationContext); }
		}

    }
}
