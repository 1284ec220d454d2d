/*
 * Web client that applies a configurable timeout in milliseconds to every request it creates.
 */
using System;
using System.Net;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	public class ExtendedWebClient : WebClient
	{
		public int Timeout { get; set; }

		public ExtendedWebClient(int timeout)
		{
			Timeout = timeout;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			request.Timeout = Timeout;
			return request;
		}
	}
}
