/*
 * Exercises LogPara and LogHelper end to end against a live database. Entries are written through
 * LogPara and then read back through LogHelper.Get, using a SearchDto deserialized from JSON. They
 * are also read through GetDtls by master GUID, or pruned with CleanUp. Record back-dates an entry
 * by setting its creation time before it is written, which the paging, time-range and cleanup
 * tests rely on.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ZENDARIX.TOOLS.LOG.Tests
{
    /// <summary>
    /// Runs against the stand-in MongoDB server (see README). The tests share it, so each one
    /// tags its entries with a title of its own and searches by that.
    /// </summary>
    public class LogTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own tag.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N");

        #region 工具

        /// <summary>
        /// The condition is spliced in as raw JSON, so the string null leaves SearchCondition null;
        /// Json.NET accepts the unquoted names and single-quoted strings used here.
        /// </summary>
        private static List<TN_AB_LOGMSTEntity> Get(string condition, out int total, int pageIndex = 1, int pageSize = 100)
        {
            SearchDto searchModel = JsonConvert.DeserializeObject<SearchDto>(
                "{ PageIndex: " + pageIndex + ", PageSize: " + pageSize + ", SearchCondition: " + condition + " }");
            return LogHelper.Get(searchModel, out total);
        }

        /// <summary>
        /// Records an entry of one line created at the given time and returns its GUID.
        /// </summary>
        private string Record(string title, DateTime create, string type = "INFO")
        {
            LogPara log = new LogPara(tag + title, type);
            string guid = log.logMst.CN_S_GUID;
            // Both the LogPara field and the master's CN_T_CREATE are overwritten before
            // PushAndAdd writes anything, so the stored entry carries the given time.
            log.create = create;
            log.logMst.CN_T_CREATE = create;
            log.PushAndAdd("line of " + title);
            return guid;
        }

        private static string Time(DateTime time)
        {
            // Milliseconds are kept so the inclusive bounds in the range test fall exactly on the
            // recorded times.
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        #endregion

        #region 记录

        [Fact]
        public void PushThenAddWritesOneMasterAndItsLines()
        {
            LogPara log = new LogPara(tag, "OP", "SYS");
            string guid = log.logMst.CN_S_GUID;
            log.Push("first");
            log.Push("second");
            log.Add();
            log.PushAndAdd("third");
            // This second Add has nothing queued, and the test expects the entry to still have one
            // master with three lines.
            log.Add();

            List<TN_AB_LOGMSTEntity> msts = Get("{ CN_S_LOG_TITLE: '" + tag + "' }", out int total);
            Assert.Equal(1, total);
            Assert.Equal(new[] { guid, "OP", "SYS" }, new[] { msts[0].CN_S_GUID, msts[0].CN_S_LOG_TYPE, msts[0].CN_S_LOG_FROM });
            Assert.Equal(new[] { "first", "second", "third" }, LogHelper.GetDtls(guid).Select(d => d.CN_S_LOG_CONTENT));
        }

        [Fact]
        public void AddContentWritesEachLineOnce()
        {
            LogPara log = new LogPara(tag, "ERR");
            string guid = log.logMst.CN_S_GUID;
            log.Add("step one");
            log.Add("step two");
            log.Add("step three");

            Get("{ CN_S_LOG_TITLE: '" + tag + "' }", out int total);
            Assert.Equal(1, total);
            List<TN_AB_LOGDTLEntity> dtls = LogHelper.GetDtls(guid);
            // Line indexes start at 1 and rise by one with each Add.
            Assert.Equal(new[] { 1, 2, 3 }, dtls.Select(d => d.CN_S_LOG_INDEX));
            Assert.Equal(new[] { "step one", "step two", "step three" }, dtls.Select(d => d.CN_S_LOG_CONTENT));
        }

        [Fact]
        public void PushAndAddExceptionRecordsPrefixedMessage()
        {
            LogPara log = new LogPara(tag, "ERR");
            string guid = log.logMst.CN_S_GUID;
            log.PushAndAdd(new InvalidOperationException("disk full"));

            Assert.Equal("系统执行异常，原因：disk full", LogHelper.GetDtls(guid).Single().CN_S_LOG_CONTENT);
        }

        #endregion

        #region 查询

        [Fact]
        public void GetFiltersPagesNewestFirstAndCountsAll()
        {
            DateTime now = DateTime.Now;
            Record("-a", now.AddMinutes(-3), "ERR");
            Record("-b", now.AddMinutes(-2), "ERR");
            Record("-c", now.AddMinutes(-1), "ERR");
            Record("-d", now, "INFO");

            // Record gives no source, yet the entries are expected to match AP. The three ERR
            // entries sort newest first as c, b, a, so page 2 of size 2 holds only a while total
            // still counts all three.
            List<TN_AB_LOGMSTEntity> page = Get("{ CN_S_LOG_TYPE: 'ERR', CN_S_LOG_FROM: 'AP', CN_S_LOG_TITLE: '" + tag + "' }", out int total, 2, 2);

            Assert.Equal(3, total);
            Assert.Equal(tag + "-a", page.Single().CN_S_LOG_TITLE);
        }

        [Fact]
        public void GetMatchesRegexCharactersLiterally()
        {
            Record("[x]", DateTime.Now);
            Record("x", DateTime.Now);

            // As a regular expression, [x] would be a character class matching the title tag+x.
            // Expecting one hit shows that the title and content conditions match their text
            // literally, and that the content condition matches part of a line.
            List<TN_AB_LOGMSTEntity> msts = Get("{ CN_S_LOG_TITLE: '" + tag + "[x]' }", out int total);
            List<TN_AB_LOGMSTEntity> byContent = Get("{ CN_S_LOG_TITLE: '" + tag + "', CN_S_LOG_CONTENT: 'of [x]' }", out int contentTotal);

            Assert.Equal(1, total);
            Assert.Equal(tag + "[x]", msts.Single().CN_S_LOG_TITLE);
            Assert.Equal(1, contentTotal);
            Assert.Equal(tag + "[x]", byContent.Single().CN_S_LOG_TITLE);
        }

        [Fact]
        public void GetStartAndEndAreInclusive()
        {
            DateTime now = DateTime.Now;
            // Truncating to whole seconds keeps the one-millisecond offsets exact at the bounds;
            // the result lists -end before -start because the newest entry comes first.
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddMinutes(-10);
            Record("-before", start.AddMilliseconds(-1));
            Record("-start", start);
            Record("-end", start.AddMinutes(1));
            Record("-after", start.AddMinutes(1).AddMilliseconds(1));

            List<TN_AB_LOGMSTEntity> msts = Get("{ CN_S_LOG_TITLE: '" + tag + "', CN_T_START: '" + Time(start)
                + "', CN_T_END: '" + Time(start.AddMinutes(1)) + "' }", out int total);

            Assert.Equal(new[] { tag + "-end", tag + "-start" }, msts.Select(m => m.CN_S_LOG_TITLE));
        }

        [Fact]
        public void GetWithoutConditionReturnsEveryEntry()
        {
            string guid = Record("", DateTime.Now);

            // A page of 100000 is meant to hold the whole collection, so the page length should
            // equal the total.
            List<TN_AB_LOGMSTEntity> msts = Get("null", out int total, 1, 100000);

            Assert.Equal(msts.Count, total);
            Assert.Contains(msts, m => m.CN_S_GUID == guid);
        }

        [Fact]
        public void GetDtlsReturnsOneEntrysLinesByIndex()
        {
            LogPara log = new LogPara(tag);
            string guid = log.logMst.CN_S_GUID;
            log.Push("one");
            log.Push("two");
            log.Push("three");
            log.Add();
            // A second entry under the same tag checks that GetDtls keeps only the lines of the
            // requested parent.
            new LogPara(tag).PushAndAdd("other entry");

            List<TN_AB_LOGDTLEntity> dtls = LogHelper.GetDtls(guid);

            Assert.Equal(new[] { 1, 2, 3 }, dtls.Select(d => d.CN_S_LOG_INDEX));
            Assert.All(dtls, d => Assert.Equal(guid, d.CN_S_PARENT_GUID));
        }

        #endregion

        #region 清除

        [Fact]
        public void CleanUpRemovesWhatIsOlderThanHourPlusDay()
        {
            DateTime now = DateTime.Now;
            string old = Record("-old", now.AddHours(-26).AddMinutes(-1));
            string recent = Record("-recent", now.AddHours(-25));

            // The test name reads the arguments as 2 hours and 1 day, a 26-hour cutoff. The entry
            // at 26 hours 1 minute goes, along with its lines, and the one at 25 hours stays.
            LogHelper.CleanUp(2, 1);

            List<TN_AB_LOGMSTEntity> msts = Get("{ CN_S_LOG_TITLE: '" + tag + "' }", out int total);
            Assert.Equal(recent, msts.Single().CN_S_GUID);
            Assert.Empty(LogHelper.GetDtls(old));
            Assert.Single(LogHelper.GetDtls(recent));
        }

        #endregion
    }
}
