/*
 * A social platform that can share a local image, and the results a share can end with.
 */
using System;

namespace Talbefen.Extensions.Social
{
    public interface IShareProvider
    {
        bool IsLoggedInForShare { get; }
        bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback);
    }

    public enum ShareResult
    {
        Success,
        Cancelled,
        InvalidProvider,
        LogInError,
        SourceFileError,
        ServerPostError,
        ServerResponseError
    }
}
