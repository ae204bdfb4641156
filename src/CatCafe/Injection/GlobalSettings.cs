/*
 * The build's settings: where saves go, the server's address, the build number and the toggles the
 * load sequence and the game loops read. The host may hand its own to GameInstaller.
 */
namespace CatCafe.Injection
{
    public class GlobalSettings
    {
        /// <summary>
        /// Saves only to the device when true; otherwise saves also go to the server and mail is checked.
        /// </summary>
        public bool SaveLocally;
        /// <summary>
        /// Seconds between mail checks.
        /// </summary>
        public float CheckMailFrequency = 60f;
        public int BuildNumber = 1;
        public bool DownloadDLC = true;
        public string PlatformServerUrl = "http://localhost:8080/";
    }
}
