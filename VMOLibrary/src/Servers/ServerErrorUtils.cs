using VMOLibrary.Utils;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Text for server errors shown to the user.
    /// </summary>
    public static class ServerErrorUtils
    {
        /// <summary>
        /// The localized text of resource "ServerError_{error}" (e.g. ServerError_Unauthorized); the
        /// error's name when the resource has none.
        /// </summary>
        public static string GetLocalizedServerErrorString(ServerError error)
        {
            return LanguageUtils.GetLocalizedString("ServerError_" + error) ?? error.ToString();
        }
    }
}
