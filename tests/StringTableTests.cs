/*
 * Checks that the string table holds non-empty text for a fixed list of keys and for every STR_
 * constant in GlobalPreferences. Also checks that two format strings place their arguments in
 * order.
 */
using System.Reflection;
using Preferences;
using Xunit;

namespace JobParser.Tests
{
    public class StringTableTests
    {
        [Fact]
        public void EveryTextTheCodeLoadsIsInTheStringTable()
        {
            string[] keys =
            {
                "UNKNOWN", "BI_DIRECTION", "UNI_DIRECTION", "_COLORS", "GLOBAL_DONE_READ_JOB", "GLOBAL_DONE_PRINT_POINT",
                "FAILED_LOAD_SOMETHING", "JOB_DOCPARAM_STRUCT", "JOB_READPARAM", "JOB_STRING_3", "READY", "WAITING",
                "FINISHED_4", "MANUAL_STOP", "JOB_STATUS_PAUSING", "JOB_STATUS_COMPETED_PAUSED", "JOB_STATUS_PRINTING",
                "Err_OpenSpoolerJob", "PrintFinished"
            };
            foreach (string key in keys)
            {
                Assert.False(string.IsNullOrEmpty(StringTable.LoadString(key)), key);
            }
            // Because fields are found by reflection, a new STR_ constant without a table entry
            // fails here. The field name serves as the failure message.
            foreach (FieldInfo field in typeof(GlobalPreferences).GetFields())
            {
                if (field.Name.StartsWith("STR_"))
                {
                    Assert.False(string.IsNullOrEmpty(StringTable.LoadString((string)field.GetValue(null))), field.Name);
                }
            }

            // One table text is formatted inside another, with the file name as the second
            // argument.
            Assert.Equal("Failed to load the document parameters from a.prt.",
                string.Format(StringTable.LoadString("FAILED_LOAD_SOMETHING"), StringTable.LoadString("JOB_READPARAM"), "a.prt"));
            Assert.Equal("2.000 x 1.000 mm", string.Format(StringTable.LoadString("JOB_STRING_3"), "2.000", "1.000", "mm"));
        }
    }
}
