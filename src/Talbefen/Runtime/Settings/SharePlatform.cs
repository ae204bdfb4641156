/*
 * The social platforms an image can be shared to.
 */
namespace Talbefen.Runtime.Settings
{
    public enum SharePlatform
    {
        Facebook,
        Twitter,
        Instagram
    }
}
