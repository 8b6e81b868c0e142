/*
 * Holds the server base URLs as writable statics.
 */
namespace MitaRo
{
    public static class Config
    {
        /// <summary>
        /// Keep the trailing slash: the registration request appends its path with no separator.
        /// </summary>
        public static string BackendServiceEndpoint = "https://members.example/";
        public static string LaunchURL = "https://members.example/";
    }
}
