/*
 * Parses the streaming server's JSON answer into its four properties when the object is
 * constructed; a missing key or a value of another JSON type throws instead of leaving a default.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Techsoft3d
{
	namespace Communicator
	{
		/// <summary>
		/// The streaming server's answer to a session request, read from its JSON
		/// </summary>
		public class ServiceResponse : IServiceResponse
		{
			public ServiceResponse(string iJson)
			{
				Dictionary<string, object> answer = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(iJson);
				IsOk = (bool) answer["IsOk"];
				Reason = (string) answer["Reason"];
				ServiceId = (string) answer["ServiceId"];
				Endpoints = new Dictionary<ServiceProtocol, string>();
				// Protocol names are matched case-insensitively, so a key "ws" fills
				// Endpoints[ServiceProtocol.WS]; an unknown name makes Enum.Parse throw.
				foreach (KeyValuePair<string, object> endpoint in (Dictionary<string, object>) answer["Endpoints"])
					Endpoints[(ServiceProtocol) Enum.Parse(typeof(ServiceProtocol), endpoint.Key, true)] = (string) endpoint.Value;
			}

			public bool IsOk { get; private set; }
			public IDictionary<ServiceProtocol, string> Endpoints { get; private set; }
			public string Reason { get; private set; }
			public string ServiceId { get; private set; }
		}
	}
}
