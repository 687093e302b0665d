/*
 * Checks that Database.InsertParam overwrites the Status of existing Parameter0106 rows for three
 * named parameters.
 */
using Xunit;

namespace QrDisplayAndroidFileTray.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void InsertParamUpdatesEachNamedParameterRow()
        {
            App.Start();
            Database.Select11("Create table if not exists Parameter0106(Name TEXT, Status TEXT)", "", "");
            foreach (string name in new[] { "APPValidityDays", "IgnoredAppName", "SearchFileText" })
            {
                // Deleting before inserting leaves exactly one row for each name, so Rows[0] below
                // reads the only row and reruns add no duplicates.
                Database.Select11("Delete From Parameter0106 where Name = @s2", name, "");
                Database.Select11("Insert into Parameter0106(Name, Status) values (@s2, @s3)", name, "old");
            }

            Database.InsertParam();

            Assert.Equal("G", Database.Select("Select Status From Parameter0106 where Name = 'APPValidityDays'").Rows[0][0]);
            Assert.StartsWith("Facebook,Youtube", (string)Database.Select("Select Status From Parameter0106 where Name = 'IgnoredAppName'").Rows[0][0]);
            Assert.Equal("", Database.Select("Select Status From Parameter0106 where Name = 'SearchFileText'").Rows[0][0]);
        }
    }
}
