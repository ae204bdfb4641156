/*
 * Looks up the game's strings by key from the table below; a key with no entry is shown as it is.
 */
namespace CatCafe.Managers
{
    using System.Collections.Generic;

    public class LocalizationManager
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>
        {
        };

        public string GetString(string key)
        {
            string value;
            return this._strings.TryGetValue(key, out value) ? value : key;
        }
    }
}
