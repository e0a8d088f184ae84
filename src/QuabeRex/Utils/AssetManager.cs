namespace QuabeRex.Utils
{
    public static class AssetManager
    {
        /// <summary>
        /// The URL that WWW loads a local file from; a path that already carries a scheme (as
        /// Android's streaming assets do) is used as it is.
        /// </summary>
        public static string GetFileURL(string path)
        {
            if (path.Contains("://"))
            {
                return path;
            }
            return "file://" + path;
        }
    }
}
