/*
 * Looks up the game's strings (DataManager's table, from GameData.json and downloaded content) by
 * key; a key with no entry is shown as it is.
 */
namespace CatCafe.Managers
{
    public class LocalizationManager
    {
        private readonly DataManager _dataManager;

        public LocalizationManager(DataManager dataManager)
        {
            this._dataManager = dataManager;
        }

        public string GetString(string key)
        {
            string value;
            return this._dataManager.Strings.TryGetValue(key, out value) ? value : key;
        }
    }
}
