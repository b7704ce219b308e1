using System.IO;
using Microsoft.Win32;
using System.Net;

/// <summary>
/// A wrapper class for the RalraVik library
/// </summary>
/// From nls
class EDrawingsLicensing
{
  private RalraVik.RalraVikWeb mLicensing;
  private string mServer = "";
  private string mBasePath;
  private const int cPrimaryProductID = 204;
  private const int cLicenseID = 205;
  private const double cTimeOutInSecs = 180;	// number of seconds (3 minutes) to wait before times out

  /// <summary>
  /// /c'tor
  ///   Creates an instance of the RalraVikWeb object
  ///   Initializes the RalraVikWeb object and the license lifetime
  /// </summary>
  /// <param name="iBasePath">Base path from which the converter's bin folder is located</param>
  public EDrawingsLicensing(string iBasePath)
  {
    // The bin folder is resolved two levels above the given base path, and both the licensing
    // library and the licenseNLS.dat lookup use it.
    mBasePath = iBasePath + "/../../converter/bin";
    mLicensing = new RalraVik.RalraVikWeb(mBasePath);

    // Force Initialization of the dll, setting the primary ID and the lifetime.
    // The lifetime needs to be set before the product is checked out
    mLicensing.Initialize(cPrimaryProductID, GetNLSServer(), cTimeOutInSecs);
  }

  /// <summary>
  ///   The converter's bin folder
  /// </summary>
  public string BinPath
  {
    get { return mBasePath; }
  }

  public int CheckOut(string iKey1)
  {
    int retval = 0;

    string message = "";
    int errorCode = 0;

    // The error code is only mapped when checkout fails; 0 means success.
    if (mLicensing.CheckOut(cLicenseID, iKey1, iKey1, ref message, ref errorCode) == false)
      retval = MapErrorCode(errorCode);    /**   SW Error code   **/

    return retval;
  }

  /// <summary>
  ///   Checks to see if the license has been checked out
  /// </summary>
  public int Extend(string iKey1)
  {
    // Renewal is a fresh checkout with the same key.
    return CheckOut(iKey1);
  }

  private string GetNLSServer()
  {
    // The server string is resolved once and cached, so later calls skip the file and registry
    // reads.
    if (mServer.Length == 0)
    {
      try 
      {
        // Start with a default
        mServer = "25734@" + System.Net.Dns.GetHostName();

        // Open up the config file with the server that has the license on it
        using (StreamReader sr = new StreamReader(mBasePath + "/licenseNLS.dat"))
        {
          // The first line of the file wins over the default, whatever it holds; the registry is
          // read only when opening or reading the file throws.
          mServer = sr.ReadLine();
        }
      }
      catch
      {
        // Try from the registry

        try
        {
          string keyPath = @"SOFTWARE\FLEXlm License Manager";
          using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
          {
            if (key != null)
            {
              object val = key.GetValue("SW_D_LICENSE_FILE");
              if (val != null)
              {
                // Check the type of the server string
                string str = val as string;
                // A non-string registry value gives null here, and the exception is swallowed, so
                // the default server stays in place.
                if (str.Length > 0)
                {
                  mServer = str;
                }
              }
            }
          }
        }
        catch
        {
          // Just use the default
        }
      }
    }

    return mServer;
  }

  private int MapErrorCode(int iErrorCode)
  {
    switch (iErrorCode)
    {
    case 12: return (int) EDrawings.ErrorCodes.APIInvalidLicense;
    case 14: return (int) EDrawings.ErrorCodes.APILicenseExpired;
    // Any code other than 12 or 14 becomes the generic checkout error.
    default: return (int) EDrawings.ErrorCodes.APILicenseCheckOutError;
    }
  }
}
