/*
 * Keeps a JSON reply as raw text rather than parsing it: on success the body is stored in
 * jsonString and written to the settings cache file through ReturnedDataSerialiser, and the
 * callback then receives this object whatever the status.
 */
using System;
using CI.HttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UPlatform
{
    [Serializable]
    public class JsonData : ReturnedData
    {
        public string jsonString;
            
        public ProcessJsonDelegate jsonDelegate;

        //Constructor
        public JsonData(ProcessJsonDelegate jd)
        {
            jsonDelegate = jd;
            cacheFileName = Constants.CacheFileNames["SETTINGS"];
        }

        internal void ProcessResponse(HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                jsonString = responseMessage.Data;
                // Passing true makes the serialiser encrypt the text before writing it.
                ReturnedDataSerialiser serialiser = new ReturnedDataSerialiser(true);
                serialiser.Serialise(jsonString, cacheFileName);
            }
            jsonDelegate(this);
        }
    }
}
