/*
 * Holds the fixed captions, unit labels, update messages and button texts shown by the interface,
 * and builds web addresses for buying, sharing, licence terms, tips and the site root. The texts
 * are constants, so they are copied into calling code at compile time. The addresses are static
 * fields, computed once and in declaration order when the class is first initialised.
 */
using System.Reflection;
using JALRIVIO.IxriNix.UI.Utils;
using JALRIVIO.IxriNix.Common.Utils;

namespace JALRIVIO.IxriNix.UI.Constants 
{
  public static class UiStringValues
  {
    public const string ProcessingInfoTitle = "SPACE SAVED";
    public const string PreFlightInfoTitle = "FOUND";
    public const string RatioInfoTitle = "REDUCED BY";
    public const string PreFlightInfoButtomTitle = "PHOTOS";

    public const string ProcessingKBUnit = "KB";
    public const string ProcessingMBUnit = "MB";
    public const string ProcessingGBUnit = "GB";

    public const string ButtonChooseContent = "CHOOSE";
    public const string ButtonStopContent = "STOP";

    public const string InitializeMessage = "Drop Photos Here";

    public const string JpegIsUpToDate = "IxriNix is up to date!";
    public const string JpegNewVersionAvailable = "A new version of IxriNix is available.";
    public const string DownloadingUpdate = "Downloading Update...";
    public const string ReadyToInstall = "Ready to Install";
    public const string CouldntUpdateJpeg = "Couldn't Update IxriNix";

    public const string ButtonOkContent = "O.K";
    public const string ButtonCancelContent = "Cancel";
    public const string ButtonRemindLaterContent = "Remaind Me Later";

    public const string ButtonRelaunch = "Relaunch new version";

    /// <summary>
    /// This initialiser runs during type initialisation. If it or the address builder fails, the
    /// first read of any address field throws a TypeInitializationException, while the constants
    /// stay readable.
    /// </summary>
    public static string BuyFullUrl = ServerInfo.getIxriNixUrl("http", "/app_services/winapp/buy", GetVersionParameters());

    /// <summary>
    /// Builds text of the form client=&lt;assembly name&gt;&amp;version=&lt;current version&gt;.
    /// The name comes from the assembly that contains this class, not from the entry program.
    /// </summary>
    private static string GetVersionParameters()
    {
      AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
      return string.Format("client={0}&version={1}",
                           assemblyName.Name,
                           VersionProvider.CurrentVersion.ToString());
    }  
    public static string FacebookUrl = ServerInfo.getIxriNixUrl("http", "/app_services/share/facebook", "");
    public static string TwitterUrl = ServerInfo.getIxriNixUrl("http", "/app_services/share/twitter", "");
    public static string LicenseUrl = ServerInfo.getIxriNixUrl("http", "/windows/external/eula");
    public static string TipsUrl = ServerInfo.getIxriNixUrl("http", "/windows/welcome", "");
    public static string DefultUrl = ServerInfo.getIxriNixUrl("http", "/");
  }
}
