/*
 * WCF REST contract: JSON GET operations plus a raw POST upload that returns the same
 * eDwConvertedFile type as the URL-based Conversion.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

[ServiceContract]
public interface IEDrawingsService
{
	[OperationContract]
	[WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
	string GetWSEndpoint(string iModelCacheName = "");

	[OperationContract]
	[WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
	string[] GetPlugins();

	[OperationContract]
	[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/FileUploadConversion") ]
	eDwConvertedFile FileUploadConversion(Stream iFile);

	[OperationContract]
	[WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
	eDwConvertedFile Conversion(string iFileURL);

	[OperationContract]
	[WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
	bool RemoveNamedCache(string iModelKey);

	[OperationContract]
	[WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
	bool ExtendLicense(string iKey);

	[OperationContract]
	[WebInvoke(Method="OPTIONS", UriTemplate="*")]
	void Options();
}
