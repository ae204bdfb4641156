/*
 * Holds the platform settings fetched from the server and the versions read from them.
 */
using UPlatform.API;

namespace CatCafe.Managers
{
    public class PlatformSettingsManager
    {
        public PlatformSettingsData Data;

        public int MinVersion => Data == null ? 0 : Data.min_version;
        public int RecommendedVersion => Data == null ? 0 : Data.recommended_version;
    }
}
