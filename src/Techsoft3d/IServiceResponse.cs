/*
 * Session kinds, connection protocols, and a response contract exposing status, reason, id and an
 * endpoint string for each protocol.
 */
using System.Collections.Generic;

namespace Techsoft3d
{
	namespace Communicator
	{
		public enum ServiceClass
		{
			CSR_Session = 0,
			SSR_Session
		}

		public enum ServiceProtocol
		{
			WS = 0,
			WSS,
			HTTP,
			HTTPS
		}

		public interface IServiceResponse
		{
			bool IsOk { get; }
			IDictionary<ServiceProtocol, string> Endpoints { get; }
			string Reason { get; }
			string ServiceId { get; }
		}
	}
}
