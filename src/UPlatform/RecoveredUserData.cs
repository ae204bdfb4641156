/*
 * Receives a JSON reply listing users and copies its HTTP status; on success PopulateObject fills
 * the users list from the body's matching key, and the callback receives this object afterwards.
 */
using System.Collections.Generic;
using CI.HttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UPlatform
{
    public class RecoveredUserData<TPublicData> : ReturnedData
    {
        /// <summary>
        /// Initialised here so callers get an empty list, not null, after a failed request.
        /// </summary>
        public List<global::UserData<TPublicData>> users = new List<global::UserData<TPublicData>>();
        public ProcessRecoveredUsersDelegte<TPublicData> recoveredUsersDelegte;

        public RecoveredUserData(ProcessRecoveredUsersDelegte<TPublicData> rud)
        {
            recoveredUsersDelegte = rud;
        }
        
        internal void ProcessResponse(HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                JsonConvert.PopulateObject(responseMessage.Data, this);
            }

            recoveredUsersDelegte(this);
        }
    }
}
