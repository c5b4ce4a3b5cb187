/*
 * Unit tests that pin down the behaviour of the shared helper library: value conversion and
 * arithmetic, number-to-words text, moving rows between DataTables, readers and lists by property,
 * string, hash and encryption helpers, the Akavache cache extensions, and small extension and
 * model helpers. Each test calls the helpers directly and asserts exact results, so a change to
 * any expected value here is a change in what callers can rely on. Only the cache test touches
 * outside state, through a cache file with a fresh name in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Akavache;
using RennoTra.Common;
using RennoTra.Common.Extensions;
using RennoTra.Core;
using RennoTra.Extensions;
using Xunit;

namespace Lorrorix.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Plain property bag used as the element type for the table, reader, cache and clone
        /// helpers; Rank is nullable so the table test can check how a Nullable&lt;int&gt; property
        /// becomes a column.
        /// </summary>
        public class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int? Rank { get; set; }
        }

        [Fact]
        public void ConvertsValuesAndDoesArithmetic()
        {
            // Out-of-range text gives zero rather than an exception: 200 fits a byte, 300 does
            // not. Null-like input such as DBNull or null also falls back to a default (0, false
            // or an empty string).
            Assert.Equal(200, AppCommon.ToByte("200"));
            Assert.Equal(0, AppCommon.ToByte("300"));
            Assert.Equal(-12, AppCommon.ToInt16((object)"-12"));
            Assert.Equal(0, AppCommon.ToInt32(DBNull.Value));
            Assert.Equal(5000000000L, AppCommon.ToInt64("5000000000"));
            Assert.Equal(2.5m, AppCommon.ToDecimal("2.5"));
            Assert.Equal(0.25, AppCommon.ToDouble((object)0.25));
            Assert.Equal(1.5f, AppCommon.ToSingle("1.5"));
            Assert.True(AppCommon.ToBoolean("true"));
            Assert.False(AppCommon.ToBoolean((object)null));
            Assert.Equal(new DateTime(2024, 3, 1), AppCommon.ToDateTime("2024-03-01"));
            Assert.Equal(string.Empty, AppCommon.ToString(null));
            // Each expected value is a worked case: 2.345 to two places gives 2.35, 14 with step 5
            // gives 15, and DateDiff on dates two days apart with the flag set gives 3.
            Assert.Equal(2.35, AppCommon.Round(2.345, 2));
            Assert.Equal(15, AppCommon.RoundInMultipleOf(14, 5));
            Assert.Equal(9, AppCommon.GetMaximumValue(3, 9, 4));
            Assert.Equal(-1.5, AppCommon.GetMinimumValue(2.0, -1.5));
            Assert.Equal(DayOfWeek.Friday, AppCommon.NumToEnum<DayOfWeek>(5));
            Assert.Equal(3, AppCommon.DateDiff(new DateTime(2024, 1, 3), new DateTime(2024, 1, 1), true));
            // Compare treats a null array as unequal instead of throwing, and IsNumeric accepts a
            // decimal point but rejects a trailing letter.
            Assert.True(AppCommon.Compare(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
            Assert.False(AppCommon.Compare(new byte[] { 1, 2 }, null));
            Assert.True(AppCommon.IsNumeric("12.5"));
            Assert.False(AppCommon.IsNumeric("12a"));
        }

        [Fact]
        public void WritesNumbersInWords()
        {
            // NumberToWords puts "and" before the last part and ends with a trailing space; for
            // -12.5 the sign becomes Negative and the fraction 5 is read after another "and".
            // NumberToGenericWords has neither the "and" nor the trailing space.
            Assert.Equal("One Thousand Two Hundred and Thirty Four ", AppCommon.NumberToWords(1234));
            Assert.Equal("Negative Twelve and Five ", AppCommon.NumberToWords(-12.5));
            Assert.Equal("One Hundred Twenty Five", AppCommon.NumberToGenericWords(125));
            Assert.Equal("Hello World", AppCommon.ToProperCase("hello world"));
        }

        [Fact]
        public void FillsTablesAndReadsThemBack()
        {
            // DataTable columns cannot hold Nullable<T>, so the int? Rank property must become an
            // int column.
            var table = AppCommon.CreateTable<Row>();
            Assert.Equal(typeof(int), table.Columns["Rank"].DataType);
            // The rows are written into the table and then read back both through the table and
            // through a data reader over it, so both read paths are checked against the same rows.
            AppCommon.FillDataTableFromList(new List<Row> { new Row { Id = 1, Name = "a" }, new Row { Id = 2, Name = "b" } }, table);
            Assert.Equal(2, table.Rows.Count);

            var rows = AppCommon.GetListFromDataTable<Row>(table);
            Assert.Equal("b", rows[1].Name);
            var fromReader = AppCommon.GetListFromDataReader<Row>(table.CreateDataReader());
            Assert.Equal(2, fromReader[1].Id);
            Assert.Equal("a", AppCommon.GetValueByProperty(rows[0], "Name"));
            // An unknown property name gives null rather than an exception.
            Assert.Null(AppCommon.GetValueByProperty(rows[0], "Missing"));
        }

        [Fact]
        public void HandlesTextValidationAndHashes()
        {
            Assert.Equal("cba", AppCommon.Reverse("abc"));
            // Whitespace-only input gives null, not an empty string.
            Assert.Null(AppCommon.Reverse(" "));
            Assert.Equal("   ", AppCommon.Space(3));
            // With a one-character alphabet the output is fully determined, so the exact string
            // can be checked; with two characters only the length and the alphabet are checked.
            Assert.Equal("xxxx", AppCommon.GetRandomValue("x", 4));
            Assert.Matches("^[ab]{6}$", AppCommon.GetRandomValue("ab", 6));
            Assert.True(AppCommon.IsValidEmail("someone@mail.test"));
            Assert.False(AppCommon.IsValidEmail("someone@@mail"));
            // SHA-256 yields 32 bytes, which is 64 characters as hex text.
            Assert.Equal(64, AppCommon.HashSHA256Stream("abc").Length);
            Assert.NotEqual(AppCommon.HashSHA1Stream("abc"), AppCommon.HashSHA1Stream("abd"));

            var encrypted = AppCommon.EncryptStream("my own text");
            Assert.NotEqual("my own text", encrypted);
            Assert.Equal("my own text", AppCommon.DecryptStream(encrypted));
            // An empty input gives null instead of a ciphertext.
            Assert.Null(AppCommon.EncryptStream(""));

            // Both codes are left out of the result whatever case they are passed in, which is why
            // the returned data values are compared in upper case.
            var regions = AppCommon.GetLanguageRegions("en", "KO");
            Assert.Equal(8, regions.Count);
            Assert.DoesNotContain(regions, r => r.Data == "EN" || r.Data == "KO");
        }

        [Fact]
        public async Task CacheExtensionsReadAndWriteTheCache()
        {
            // A new file name per run keeps this test from reading entries written by an earlier
            // run; the same object is used through both interfaces because some extensions take
            // ISecureBlobCache and others IBlobCache.
            ISecureBlobCache cache = new FileBlobCache(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
            IBlobCache plain = cache;

            // Missing keys give null for single items and for the first match, but an empty list,
            // not null, for GetList.
            Assert.Null(await cache.Fetch<Row>("Row"));
            Assert.Empty(await plain.GetList<Row>("Rows"));
            Assert.Null(await cache.GetSetting("Missing"));
            Assert.Null(await plain.GetFirst<Row>("Rows", r => r.Id == 1));

            // AppendList takes either one item or a list and adds to what is stored, so after
            // these two calls the key holds three rows.
            Assert.True(await plain.AppendList("Rows", new Row { Id = 1, Name = "one" }));
            Assert.True(await plain.AppendList("Rows", new List<Row> { new Row { Id = 2 }, new Row { Id = 3 } }));
            Assert.Equal(3, (await plain.GetList<Row>("Rows")).Count);
            Assert.Equal("one", (await plain.GetFirst<Row>("Rows", r => r.Id == 1)).Name);
            Assert.Null(await plain.GetFirst<Row>("Rows", r => r.Id == 9));

            // ReAssign replaces the stored value, so the second write wins.
            await cache.ReAssign("Row", new Row { Id = 7 });
            await cache.ReAssign("Row", new Row { Id = 8 });
            Assert.Equal(8, (await cache.Fetch<Row>("Row")).Id);

            // The boolean is stored as its string form, so the setting reads back as "False";
            // calling the extension on a null cache gives false instead of throwing.
            Assert.True(await cache.SaveSetting("EnableSound", (object)false));
            Assert.Equal("False", await cache.GetSetting("EnableSound"));
            Assert.False(await ((ISecureBlobCache)null).SaveSetting("x", "y"));
        }

        [Fact]
        public void SmallHelpersGiveTheirResults()
        {
            // Each case falls into a different age band: seconds, about an hour, days, and an old
            // date that is shown as month and day in the current culture, which the expected value
            // also uses.
            Assert.Equal("just now", DateTime.Now.AddSeconds(-5).ToMomentString());
            Assert.Equal("an hour ago", DateTime.Now.AddMinutes(-90).ToMomentString());
            Assert.Equal("few days ago", DateTime.Now.AddDays(-3).ToMomentString());
            Assert.Equal(new DateTime(2020, 2, 3).ToString("MMM dd"), new DateTime(2020, 2, 3).ToMomentString());

            // A country code maps to a language code, and the case of the input does not change
            // the result.
            Assert.Equal("ko", CountryToLanguageConverter.Convert("kr"));
            Assert.Equal("fr", CountryToLanguageConverter.Convert("FR"));

            var endpoint = new AppUrlEndpointModel { IP = "127.0.0.1:8080", IP2 = null };
            Assert.Equal("http://127.0.0.1:8080", endpoint.AllowedUrl);
            Assert.Null(endpoint.AllowedUrl2);
            Assert.Equal(string.Empty, new AppUrlEndpointModel().AllowedUrl);

            // Clone fills a null target list through the ref parameter with copies of the rows.
            List<Row> copies = null;
            new List<Row> { new Row { Id = 4, Name = "x" } }.Clone(ref copies);
            Assert.Equal("x", Assert.Single(copies).Name);

            var dest = new Row();
            // The names after the target are properties to skip, so Id is copied and Name stays
            // null; CloneSource then copies a matching property from an anonymous object.
            new Row { Id = 5, Name = "five" }.Clone(ref dest, "Name");
            Assert.Equal(5, dest.Id);
            Assert.Null(dest.Name);
            dest.CloneSource(new { Name = "n" });
            Assert.Equal("n", dest.Name);
            Assert.Equal(5, dest.GetPropertyValue("Id"));
        }
    }
}
