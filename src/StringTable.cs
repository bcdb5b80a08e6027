/*
 * Stand-in for the program's hidden string table (see shared/GUIDE.md): every id is handed back
 * as its decimal text, so GetString(1953) gives "1953".
 */
namespace LocalizedStrings
{
    public static class StringTable
    {
        public static string GetString(int id)
        {
            return id.ToString();
        }
    }
}
