/*
 * Process-wide holder for the application context, set once and then read through Current.
 * SetContext rejects null and throws InvalidOperationException on a second call, and reading
 * Current before any call throws ArgumentException from Guard.
 */
using System;

namespace Beldelin.PromotionalOffice.Common
{
	public static class DefaultApplicationContext
    {
		/// <summary>
		/// Marked volatile so that a context set on one thread is seen by readers on other threads.
		/// </summary>
		private static volatile IPromotionalOfficeApplicationContext _promotionalOfficeApplicationContext;

		/// <summary>
		/// Sets the default application context.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="_promotionalOfficeApplicationContext"/> is not null.</exception>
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
