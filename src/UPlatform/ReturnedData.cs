/*
 * Base of every server reply: the HTTP status, the server's error codes and the file a reply is
 * cached in; and the names of those cache files (joined to persistentDataPath).
 */
using System.Collections.Generic;
using System.Net;

namespace UPlatform
{
    public class ReturnedData
    {
        public HttpStatusCode StatusCode;
        public bool IsSuccessStatusCode;
        public List<int> errors = new List<int>();
        public string cacheFileName;

        /// <summary>
        /// A reply has errors when it failed in transport or the server listed error codes.
        /// </summary>
        public bool HasErrors()
        {
            return !IsSuccessStatusCode || (errors != null && errors.Count > 0);
        }
    }

    public static class Constants
    {
        public static readonly Dictionary<string, string> CacheFileNames = new Dictionary<string, string>
        {
            { "SETTINGS", "/settings.cache" },
            { "LOGIN_DATA", "/login.cache" },
            { "USER_DATA", "/userdata.cache" },
            { "DELETE_MAIL", "/deletemail.cache" }
        };
    }
}
