/*
 * Passes the key straight to Preferences.StringTable.LoadString and returns its result.
 */
using Preferences;

namespace CoreResources
{
    public class CommonStringTable
    {
        public static string LoadString(string key)
        {
            return StringTable.LoadString(key);
        }
    }
}
