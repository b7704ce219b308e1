// Stand-in for the licence server's client library, which can't be had here: it always refuses.
namespace RalraVik
{
  class RalraVikWeb
  {
    private const int cRefused = 1;

    public RalraVikWeb(string iBinPath)
    {
    }

    public void Initialize(int iProductID, string iServer, double iTimeOutSecs)
    {
    }

    /// <summary>
    /// Never grants a licence: the refusal is reported through the error code.
    /// </summary>
    public bool CheckOut(int iLicenseID, string iKey1, string iKey2, ref string oMessage, ref int oErrorCode)
    {
      oMessage = "no licence server";
      oErrorCode = cRefused;
      return false;
    }
  }
}
