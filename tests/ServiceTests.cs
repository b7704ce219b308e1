/*
 * Hosts one service on a fixed loopback port for the whole test class, with fresh temporary cache
 * and plugin folders. Tests call it over HTTP as a client would, or call the service object
 * directly to skip the licence checkout. The cStubs folder supplies the converter and a Python
 * streaming server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using Xunit;

public class ServiceHostFixture : IDisposable
{
  public const string cUrl = "http://127.0.0.1:8190/";
  /// <summary>
  /// Walks four levels up from the test binary folder to reach the stubs folder.
  /// </summary>
  public static readonly string cStubs = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../../stubs");
  public readonly string mCachePath = NewFolder(), mPluginsPath = NewFolder();
  public readonly EDrawingsService mService;
  private readonly WebServiceHost mHost;

  public ServiceHostFixture()
  {
    // The streaming URL's port 11282 must match the port that GetWSEndpointAsksTheStreamingServer
    // passes to the Python server.
    mService = new EDrawingsService(cStubs + "/converter/bin", mCachePath, mPluginsPath, "http://127.0.0.1:11282/service");
    mHost = EDrawingsService.Host(mService, cUrl);
  }

  public static string NewFolder()
  {
    return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
  }

  public void Dispose()
  {
    mHost.Close();
  }
}

public class ServiceTests : IClassFixture<ServiceHostFixture>
{
  private readonly ServiceHostFixture mHost;

  public ServiceTests(ServiceHostFixture iHost)
  {
    mHost = iHost;
  }

  private static string Get(string iPath, byte[] iPost = null)
  {
    using (WebClient client = new WebClient())
    {
      client.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
      // Passing a body switches from GET to a POST of octet-stream data; answers come back as raw
      // text, so strings arrive JSON-quoted.
      return iPost == null ? client.DownloadString(ServiceHostFixture.cUrl + iPath) : System.Text.Encoding.UTF8.GetString(client.UploadData(ServiceHostFixture.cUrl + iPath, iPost));
    }
  }

  private static string Code(EDrawings.ErrorCodes iCode)
  {
    return ((int) iCode).ToString();
  }

  [Fact]
  public void OptionsOnAnyPathAnswersThePreflight()
  {
    HttpWebRequest request = (HttpWebRequest) WebRequest.Create(ServiceHostFixture.cUrl + "some/path");
    request.Method = "OPTIONS";
    using (WebResponse response = request.GetResponse())
    {
      Assert.Equal("*", response.Headers["Access-Control-Allow-Origin"]);
      Assert.Equal("GET, POST, OPTIONS", response.Headers["Access-Control-Allow-Methods"]);
      Assert.Equal("Content-Type", response.Headers["Access-Control-Allow-Headers"]);
    }
  }

  [Fact]
  public void ExtendLicenseIsRefused()
  {
    Assert.Equal("false", Get("ExtendLicense?iKey=key"));
  }

  [Fact]
  public void RemoveNamedCacheRemovesOnlyTheNamedCache()
  {
    Directory.CreateDirectory(Path.Combine(mHost.mCachePath, "model"));
    // An empty key matches no folder; the second removal of model fails because the first one
    // deleted it.
    Assert.Equal("false", Get("RemoveNamedCache?iModelKey="));
    Assert.Equal("true", Get("RemoveNamedCache?iModelKey=model"));
    Assert.Equal("false", Get("RemoveNamedCache?iModelKey=model"));
  }

  [Fact]
  public void GetPluginsListsThePluginFiles()
  {
    File.WriteAllText(Path.Combine(mHost.mPluginsPath, "import.dll"), "");
    Assert.Equal("[\"import.dll\"]", Get("GetPlugins"));
    // A plugins path that does not exist gives an empty list, not an error.
    Assert.Empty(new EDrawingsService(ServiceHostFixture.cStubs, mHost.mCachePath, "/no/plugins", "").GetPlugins());
  }

  [Fact]
  public void ConversionsStopAtTheRefusedLicence()
  {
    string model = Path.Combine(ServiceHostFixture.NewFolder(), "part.sldprt");
    File.WriteAllText(model, "solid");
    string answer = Get("Conversion?iFileURL=" + Uri.EscapeDataString(new Uri(model).AbsoluteUri));
    Assert.Contains("\"ErrorCode\":\"" + Code(EDrawings.ErrorCodes.APILicenseCheckOutError) + "\"", answer);
    Assert.Contains("\"FileName\":\"part.sldprt\"", answer);
    Assert.Contains("\"ServerID\":\"" + Dns.GetHostName() + "\"", answer);
    // At 70000 bytes the body exceeds the binding's 65536-byte default, which checks the raised
    // limit; this answer is read as XML, not JSON.
    Assert.Contains("<ErrorCode>" + Code(EDrawings.ErrorCodes.APILicenseCheckOutError) + "<", Get("FileUploadConversion", new byte[70000]));
    // The refused checkout stops both requests before the converter runs, so no cache folder
    // appears.
    Assert.Empty(Directory.GetDirectories(mHost.mCachePath));
    // An empty URL fails to parse and is reported as a fetch error.
    Assert.Contains("\"ErrorCode\":\"" + Code(EDrawings.ErrorCodes.APIFileFetchError) + "\"", Get("Conversion?iFileURL="));
  }

  [Fact]
  public void ConvertWritesTheModelCacheOrReportsTheConverterError()
  {
    string model = Path.Combine(ServiceHostFixture.NewFolder(), "part.sldprt");
    File.WriteAllText(model, "solid");
    // Calling Convert directly bypasses the licence checkout; the converter accepts the non-empty
    // model and rejects the empty one, and its standard error text lands in ErrorData.
    eDwConvertedFile converted = mHost.mService.Convert(new eDwConvertedFile(), model);
    Assert.True(Directory.Exists(Path.Combine(mHost.mCachePath, converted.ModelCacheName)));
    Assert.Equal("true", Get("RemoveNamedCache?iModelKey=" + converted.ModelCacheName));

    File.WriteAllText(model, "");
    converted = mHost.mService.Convert(new eDwConvertedFile(), model);
    Assert.Equal(Code(EDrawings.ErrorCodes.APIConversionError), converted.ErrorCode);
    Assert.Contains("no model", converted.ErrorData[0]);
  }

  [Fact]
  public void GetWSEndpointAsksTheStreamingServer()
  {
    Process server = Process.Start("python3", "\"" + ServiceHostFixture.cStubs + "/streaming_server.py\" 11282");
    try
    {
      string endpoint = "";
      // Polls up to 50 times, 100 ms apart, for about five seconds in all, while the server starts
      // up.
      for (int tries = 0; tries < 50 && endpoint.Length == 0; tries++, System.Threading.Thread.Sleep(100))
        endpoint = mHost.mService.GetWSEndpoint();
      Assert.StartsWith("ws://127.0.0.1:", endpoint);
      Assert.StartsWith("\"ws:", Get("GetWSEndpoint"));
    }
    finally
    {
      server.Kill();
      server.WaitForExit();
    }
    // Once the server is gone, the WebException path answers an empty string, which is serialized
    // as two quotes.
    Assert.Equal("\"\"", Get("GetWSEndpoint"));
  }
}
