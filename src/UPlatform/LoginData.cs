/**
    An internal wrapper for data passed through to the client upon login/click on login widget
*/
using System;
using System.Text;
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
    [Serializable]
    public class LoginData : ReturnedData
    {
        
        /// <summary>
        /// Filled by PopulateObject from the matching keys of the JSON body; left as is when the
        /// request fails.
        /// </summary>
        public UserAccountStruct userAccount;
        public string access_token;
        
        public ProcessLoginDelegate loginDelegate;

        //Constructor
        public LoginData(ProcessLoginDelegate ld)
        {
            loginDelegate = ld;
            // Names the file under persistent storage where the login response is cached.
            cacheFileName = Constants.CacheFileNames["LOGIN_DATA"];
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                //Access Token
                var responseString = Encoding.UTF8.GetString(responseMessage.Data);
                ReturnedDataSerialiser serialiser = new ReturnedDataSerialiser(true);
                // The raw response is cached, encrypted because the serialiser was built with
                // true, before the fields are filled from it.
                serialiser.Serialise(responseString, cacheFileName);
                JsonConvert.PopulateObject(responseString, this);
            }

            // Called on failure too; check IsSuccessStatusCode before using access_token.
            loginDelegate(this);
        }
    }
}
