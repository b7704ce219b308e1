/*
 * Runs one shared instance of the web service that serves concurrent calls. It turns a model file,
 * either uploaded as a stream or fetched from a URL, into a model cache folder by running an
 * external converter. Each conversion saves the file into a fresh work folder, checks out a
 * licence, then converts, and returns early with an error code at the first failing step. Other
 * calls list plugins, delete a named cache, extend the licence, answer CORS preflights and ask the
 * streaming server for a WebSocket endpoint.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using Techsoft3d.Communicator;

/// <summary>
/// Converts model files into model caches and hands viewer clients a streaming endpoint
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
public class EDrawingsService : IEDrawingsService
{
  /// <summary>
  /// These fields are set only in the constructor and are then read by concurrent calls, because
  /// one instance serves every request.
  /// </summary>
  private EDrawingsLicensing mLicensing;
  private string mConverterPath;
  private string mModelCachePath;
  private string mPluginsPath;
  private string mStreamingServerUrl;

  /// <param name="iBasePath">Base path from which the converter's bin folder is located</param>
  public EDrawingsService(string iBasePath, string iModelCachePath, string iPluginsPath, string iStreamingServerUrl)
  {
    mLicensing = new EDrawingsLicensing(iBasePath);
    mConverterPath = Path.Combine(mLicensing.BinPath, "converter");
    // Creates the cache folder if it is absent and keeps its full path, so the converter's output
    // argument and RemoveNamedCache both work on an absolute location.
    mModelCachePath = Directory.CreateDirectory(iModelCachePath).FullName;
    mPluginsPath = iPluginsPath;
    mStreamingServerUrl = iStreamingServerUrl;
  }

  static void Main()
  {
    NameValueCollection settings = ConfigurationManager.AppSettings;
    Host(new EDrawingsService(settings["BasePath"], settings["ModelCachePath"], settings["PluginsPath"], settings["StreamingServerUrl"]), settings["ServiceUrl"]);
    Console.WriteLine("Serving at " + settings["ServiceUrl"]);
    // Blocks the main thread forever so that the process, and with it the open host, stays alive.
    Thread.Sleep(Timeout.Infinite);
  }

  /// <summary>
  /// Opens a web host for the service at the URL, taking bodies of any size
  /// </summary>
  public static WebServiceHost Host(EDrawingsService iService, string iUrl)
  {
    WebServiceHost host = new WebServiceHost(iService, new Uri(iUrl));
    // Raises the limit from the binding's 65536-byte default so that larger uploads to
    // FileUploadConversion are accepted.
    host.AddServiceEndpoint(typeof(IEDrawingsService), new WebHttpBinding { MaxReceivedMessageSize = int.MaxValue }, "");
    host.Open();
    return host;
  }

  public string GetWSEndpoint(string iModelCacheName = "")
  {
    ServiceSessionRequest request = new ServiceSessionRequest { Class = ServiceClass.CSR_Session.ToString().ToLower() };
    MemoryStream body = new MemoryStream();
    new DataContractJsonSerializer(typeof(ServiceSessionRequest)).WriteObject(body, request);
    try
    {
      using (WebClient client = new WebClient())
      {
        client.Headers[HttpRequestHeader.ContentType] = "application/json";
        IServiceResponse response = new ServiceResponse(Encoding.UTF8.GetString(client.UploadData(mStreamingServerUrl, body.ToArray())));
        // An empty string means there is no endpoint: either the streaming server refused (IsOk is
        // false) or, in the catch below, it could not be reached.
        return response.IsOk ? response.Endpoints[ServiceProtocol.WS] : "";
      }
    }
    catch (WebException)
    {
      return "";
    }
  }

  public string[] GetPlugins()
  {
    // Lists only the file names at the folder's top level; a missing folder gives an empty array
    // instead of an exception.
    return Directory.Exists(mPluginsPath) ? Directory.GetFiles(mPluginsPath).Select(Path.GetFileName).ToArray() : new string[0];
  }

  public eDwConvertedFile FileUploadConversion(Stream iFile)
  {
    eDwConvertedFile result = new eDwConvertedFile();
    // The upload has no name of its own, so a GUID serves both as FileName and as the saved file's
    // name.
    result.FileName = Guid.NewGuid().ToString();
    string file = WorkFile(result.FileName);
    using (FileStream saved = File.Create(file))
      iFile.CopyTo(saved);
    return CheckOutAndConvert(result, file);
  }

  public eDwConvertedFile Conversion(string iFileURL)
  {
    eDwConvertedFile result = new eDwConvertedFile();
    string file;
    try
    {
      Uri url = new Uri(iFileURL);
      result.FileName = Path.GetFileName(url.LocalPath);
      file = WorkFile(result.FileName);
      using (WebClient client = new WebClient())
        client.DownloadFile(url, file);
    }
    catch (Exception e)
    {
      return Fail(result, EDrawings.ErrorCodes.APIFileFetchError, e.Message);
    }
    return CheckOutAndConvert(result, file);
  }

  public bool RemoveNamedCache(string iModelKey)
  {
    // Matches only an immediate subfolder whose name equals the key exactly, so an empty key
    // matches nothing.
    DirectoryInfo cache = new DirectoryInfo(mModelCachePath).GetDirectories().FirstOrDefault(d => d.Name == iModelKey);
    if (cache != null)
      cache.Delete(true);
    return cache != null;
  }

  public bool ExtendLicense(string iKey)
  {
    // Any nonzero result from the licensing call counts as a refusal.
    return mLicensing.Extend(iKey) == 0;
  }

  public void Options()
  {
    WebHeaderCollection headers = WebOperationContext.Current.OutgoingResponse.Headers;
    headers.Add("Access-Control-Allow-Origin", "*");
    headers.Add("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
    headers.Add("Access-Control-Allow-Headers", "Content-Type");
  }

  /// <summary>
  /// Runs the converter on the file, writing the model cache under a new ModelCacheName
  /// </summary>
  public eDwConvertedFile Convert(eDwConvertedFile ioResult, string iFile)
  {
    string name = Guid.NewGuid().ToString();
    // Both paths are quoted so that spaces survive; the output folder is a new GUID under the
    // cache path.
    ProcessStartInfo start = new ProcessStartInfo(mConverterPath, "\"" + iFile + "\" \"" + Path.Combine(mModelCachePath, name) + "\"");
    start.UseShellExecute = false;
    start.RedirectStandardError = true;
    using (Process converter = Process.Start(start))
    {
      // Standard error is read to its end before waiting, because a child that fills the pipe
      // would block and WaitForExit would never return; on a nonzero exit code this text becomes
      // ErrorData under code 5.
      string errors = converter.StandardError.ReadToEnd();
      converter.WaitForExit();
      if (converter.ExitCode != 0)
        return Fail(ioResult, EDrawings.ErrorCodes.APIConversionError, errors);
    }
    ioResult.ModelCacheName = name;
    return ioResult;
  }

  private eDwConvertedFile CheckOutAndConvert(eDwConvertedFile ioResult, string iFile)
  {
    // The checkout error number is passed through unchanged as ErrorCode; LicenseKey is filled in
    // and the converter runs only when that number is zero.
    string key = Guid.NewGuid().ToString();
    int error = mLicensing.CheckOut(key);
    if (error != 0)
    {
      ioResult.ErrorCode = error.ToString();
      return ioResult;
    }
    ioResult.LicenseKey = key;
    return Convert(ioResult, iFile);
  }

  /// <summary>
  /// A path for the named file in a new work folder
  /// </summary>
  private static string WorkFile(string iName)
  {
    // A fresh GUID folder for each call stops concurrent requests that use the same file name from
    // overwriting each other.
    return Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, iName);
  }

  private static eDwConvertedFile Fail(eDwConvertedFile ioResult, EDrawings.ErrorCodes iCode, string iMessage)
  {
    ioResult.ErrorCode = ((int) iCode).ToString();
    ioResult.ErrorData.Add(iMessage);
    return ioResult;
  }
}
