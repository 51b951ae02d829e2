/*
 * Checks the country and nationality arrays of CountryList and the sheet listing XLDataTier gives
 * for a CSV path.
 */
using HelperLib.DAL;
using HelperLib.Utils;
using Xunit;

namespace BackEnd.Tests.HelperLib
{
    public class UtilsTests
    {
        [Fact]
        public void CountryAndNationalityLists()
        {
            var list = new CountryList();
            string[] countries = list.GetCountryList();
            // Exact lengths and the null checks catch an array slot that was dropped or left
            // blank.
            Assert.Equal(244, countries.Length);
            Assert.Equal("United Arab Emirates", countries[0]);
            Assert.DoesNotContain(null, countries);
            string[] nations = list.GetNationality();
            Assert.Equal(201, nations.Length);
            Assert.DoesNotContain(null, nations);
            Assert.Contains("Maltese", nations);
            foreach (string once in new[] { "Central African Republic", "Chad", "Cook Islands", "Denmark", "Greece", "Greenland", "Seychelles", "Sierra Leone" })
                Assert.Single(nations, once);
        }

        [Fact]
        public void SheetNamesOfACsv()
        {
            var xl = new XLDataTier();
            // For a CSV path the single result row reports the file name itself as TABLE_NAME.
            var names = xl.GetSheetNames(@"C:\data\people.csv");
            Assert.Equal("people.csv", ((System.Data.DataRow)Assert.Single(names.Rows))["TABLE_NAME"]);
        }
    }
}
