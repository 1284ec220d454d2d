/*
 * Process-wide ICertificateSource. Unlike the context holders, SetStore may be called again to
 * replace the source. Reading Current before any SetStore call throws
 * PromotionalOfficeRuntimeConfigurationException.
 */
using Beldelin.PromotionalOffice.Common.Configuration;

namespace Beldelin.PromotionalOffice.Common.Licensing
{
	public static class DefaultCertificateStoreSource
	{
		private static ICertificateSource _current;

		public static ICertificateSource Current
		{
			get
			{
				if (_current == null)
				{
					throw new PromotionalOfficeRuntimeConfigurationException("Default Certificate Store is not set. Create one and call DefaultCertificateStoreSource.SetStore(ICertificateSource);");
				}
				return _current;
			}
		}

		public static void SetStore(ICertificateSource certificateSource)
		{
            Guard.IsNotNull(certificateSource, "certificateSource");

			_current = certificateSource;
		}
	}
}
