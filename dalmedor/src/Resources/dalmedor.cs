namespace dalmedor.Resources
{
    /// <summary>
    /// MainActivity writes this text to dalmedor.db3 in the app data folder at every start.
    /// Nothing in the app opens that file (it keeps its data in Preferences and on the server), so
    /// the database is prepopulated with nothing: an empty file, which SQLite opens as an empty
    /// database.
    /// </summary>
    public static class dalmedor
    {
        public static string GetPrePopulatedDB()
        {
            return string.Empty;
        }
    }
}
