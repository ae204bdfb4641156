using CI.HttpClient;
using Newtonsoft.Json;
using System.Text;

namespace UPlatform
{
    //User Data after successful post to Echo
    //Contains UserData (JSON) converted to C# object
    //and extra data from parsing check of post-back data:
    //HTTP status, plus errors
    public class UserData<GameData,TPublicData> : ReturnedData where GameData : new()
    {
        public uint time;
        public GameData userGameBuckets;
        public string userGameBucketsJson;
        public User user;
        public UserGame<TPublicData> userGame;
        public int serverVersion;
        public GameData userGameBucket {
            get { return userGameBuckets; }
            set { userGameBuckets = value; }
        }
        
        public ProcessUserDelegate<UserData<GameData, TPublicData>> userDelegate;

        //Constructor
        public UserData(ProcessUserDelegate<UserData<GameData, TPublicData>> ud)
        {
            userDelegate = ud;
            user = new User();
            userGame = new UserGame<TPublicData>();
            userGameBuckets = new GameData();
            cacheFileName = Constants.CacheFileNames["USER_DATA"];
        }
        
        private bool _hasSerializationError;

        internal void ProcessStringResponse(HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            if (IsSuccessStatusCode)
            {
                var responseString = responseMessage.Data;
                try
                {
                    JsonConvert.PopulateObject(responseString ?? "", this);
                    var serialiser = new ReturnedDataSerialiser(true);
                    serialiser.Serialise(responseString, cacheFileName);

                    //We want to store game data as string so that developers can override GameUserData
                    //onto IOGameData, and store whatever they want, while preserving old stored data.
                    userGameBucketsJson = JsonConvert.SerializeObject(userGameBuckets);
                }
                catch (JsonReaderException)
                {
                    errors.Add(40);
                }
                catch (JsonSerializationException)
                {
                    errors.Add(40);
                }
            }
            //Return this object to app
            userDelegate(this);
        }

        internal void ProcessBytesResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;

            // Not Worth Refactoring while the different IOHTTP packages have different data types
            _hasSerializationError = responseMessage.Data == null;

            if (IsSuccessStatusCode && !_hasSerializationError)
            {
                try
                {
                    var responseString = Encoding.UTF8.GetString(responseMessage.Data);
                    JsonConvert.PopulateObject(responseString, this);
                    var serialiser = new ReturnedDataSerialiser(true);
                    serialiser.Serialise(responseString, cacheFileName);

                    //We want to store game data as string so that developers can override GameUserData
                    //onto IOGameData, and store whatever they want, while preserving old stored data.
                    userGameBucketsJson = JsonConvert.SerializeObject(userGameBuckets);
                }
                catch (JsonReaderException)
                {
                    errors.Add(40);
                }
                catch (JsonSerializationException)
                {
                    errors.Add(40);
                }
            }
            else if (IsSuccessStatusCode)
            {
                errors.Add(40);
            }
            userDelegate(this);
        }
    }
}
