/*
 * Callbacks that hand each server reply to the game.
 */
namespace UPlatform
{
    public delegate void ProcessJsonDelegate(JsonData jsonData);
    /// <summary>
    /// PlatformServer calls this only after it has stored the access token of a successful login,
    /// so requests made from the callback already carry it.
    /// </summary>
    public delegate void ProcessLoginDelegate(LoginData loginData);
    public delegate void ProcessUserDelegate<T>(T userData);
    public delegate void ProcessRecoveredUsersDelegte<T>(RecoveredUserData<T> recoveredUserData);
    public delegate void HCTransactionDelegate(HCTransactionData transactionData);
    public delegate void ConfirmIAPDelegate(IAPData iapData);
    public delegate void ProcessMailboxDelegate(MailboxData mailboxData);
}
