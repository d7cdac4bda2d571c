/*
 * Holds compile-time constants for the server name, support service version and web addresses,
 * deriving the download and help pages from the base web address.
 */
namespace TalsaRia
{
    public static class APP_CONST
    {
        public const string SERVER_NAME = "talsaria";

        public const double SUPPORT_SERVICE_VERSION = 0.04;

        public const string WEB_ADDRESS = "http://site.example/kodama-search/";

        public const string UPDATE_CHECK_ADDRESS = "http://site.example/download/kodama_version.html";
        /// <summary>
        /// Concatenating const strings is folded at compile time, so changing the base address also
        /// changes the download and help addresses.
        /// </summary>
        public const string DOWNLOAD_ADDRESS = WEB_ADDRESS + "download.html";
        public const string ONLINE_HELP_ADDRESS = WEB_ADDRESS + "manual.html";
    }
}
