namespace EDrawings
{
  /// <summary>
  /// Error codes of the service's answers; 0 stands for success, so no member has it.
  /// </summary>
  public enum ErrorCodes
  {
    APIInvalidLicense = 1,
    APILicenseExpired,
    APILicenseCheckOutError,
    APIFileFetchError,
    APIConversionError
  }

  public static class Utils
  {
    /// <summary>
    /// This server's identity, its host name
    /// </summary>
    public static string GetServerID()
    {
      return System.Net.Dns.GetHostName();
    }
  }
}
