/*
 * Account and user records as the server sends them.
 */
namespace UPlatform
{
    public struct UserAccountStruct
    {
        public string user_id;
        public string account_key;
    }

    public class User
    {
        public string user_id;
    }

    public class UserGame<TPublicData>
    {
        public TPublicData publicData;
    }
}

/// <summary>
/// An account registered to a device, with the public data of its last save.
/// </summary>
public class UserData<TPublicData>
{
    public string user_id;
    public TPublicData publicData;
}
