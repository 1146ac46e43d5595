/*
 * Looks up localized text by key through one static ResourceManager bound to this class's embedded
 * resources.
 */
using System.Resources;

namespace Preferences
{
    public class StringTable
    {
        //程序的文本表: StringTable.resx;
        private static ResourceManager s_resources = new ResourceManager(typeof(StringTable));

        public static string LoadString(string key)
        {
            // Returns null when the table has no entry for the key.
            return s_resources.GetString(key);
        }
    }
}
