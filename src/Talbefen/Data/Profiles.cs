/*
 * Profile data namespace; ShareProviderInstagram imports it and uses nothing from it yet.
 */
namespace Talbefen.Data.Profiles
{
}
