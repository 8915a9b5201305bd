namespace Localization
{
    /// <summary>
    /// The add-in's one string table. Its texts are hidden from this build: a look-up returns the
    /// marker "#" followed by the id, so a reader sees which hidden string stands there.
    /// </summary>
    public static class StringTable
    {
        public static string GetString(int id)
        {
            return "#" + id;
        }
    }
}
