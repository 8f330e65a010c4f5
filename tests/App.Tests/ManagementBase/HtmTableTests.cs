/*
 * Builds an HTML table and checks that a second Init replaces the first column styles and that
 * only the first column gets a numbered class.
 */
using ManagementBase;
using Xunit;

namespace App.Tests.Management
{
    public class HtmTableTests
    {
        [Fact]
        public void InitStartsANewTableWhoseColumnStylesCountFromOne()
        {
            var table = new HtmTable();
            table.Init(new[] { "color: red;" });
            // Only this second Init's single style should appear, as col1.
            table.Init(new[] { "color: blue;" });
            table.AppendRow("Milch", "Fett");
            var html = table.Html();
            Assert.Contains("td.col1 { color: blue;}", html);
            Assert.DoesNotContain("col2", html);
            // The second cell has no numbered class because only one column style was given.
            Assert.Contains("<td class=\" col1 left\">Milch</td><td class=\" left\">Fett</td>", html);
        }
    }
}
