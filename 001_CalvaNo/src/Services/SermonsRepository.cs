/*
 * Builds the sermon menus the app shows, drawing on a local SQLite store and the web API, and sets
 * up that store. Every list, whether read locally, fetched as new from the server or found by
 * search, passes through GetSermonMenuItems to become menu items; all but search results then go
 * through GetMenu to gain the empty and has-data flags. The reads expect the tables for sermons,
 * their tags and note fragments that InitializeLocalTablesAsync creates and, when no sermon is
 * stored, seeds with test or demo rows. Settings.SermonsSortCode decides both the menu order and
 * the sort date text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Services
{
    public class SermonsRepository : ISermonsRepository
    {
        /// <summary>
        /// Posts the active CG and the ID of every locally stored sermon to /api/Sermons/NewSermons
        /// and turns the returned sermons into a menu; sort dates are not computed, so each
        /// SortDate is empty and the list keeps the order the server sent.
        /// </summary>
        public async Task<SermonsMenu> GetNewSermonsAsync()
        {
            // Reads the whole table synchronously through App.LocalDB only to collect IDs; an
            // empty table sends an empty ID list.
            MemberSermonIDs ids = new MemberSermonIDs()
            {
                CG = Settings.ActiveCG,
                IDs = App.LocalDB.Table<SQLiteSermon>().ToList().Select(x => x.ID).ToList()
            };

            List<SQLiteSermon> sermons = await SermonNotesAPI.GetListAsync<SQLiteSermon, MemberSermonIDs>($"/api/Sermons/NewSermons", ids);
            List<SermonMenuItem> menuItems = GetSermonMenuItems(sermons, false);

            return GetMenu(menuItems);
        }

        /// <summary>
        /// Reads every stored sermon and orders it newest first by the rule in
        /// Settings.SermonsSortCode, computing sort dates under that same rule.
        /// </summary>
        public async Task<SermonsMenu> GetSermonsAsync()
        {
            // Uses the async connection, while GetNewSermonsAsync and Search use the synchronous
            // App.LocalDB.
            var sermons = await App.LocalAsyncDB.Table<SQLiteSermon>().ToListAsync();
            var menuItems = GetSermonMenuItems(sermons, true);

            // With sort code 2 items are ordered by DateGiven parsed month first, so among the
            // test rows "6/25/17" (ID 6) comes before "6/18/17" (ID 8) and "4/30/17" (ID 1) comes
            // last; any other code orders by UnixTimeStamp, largest first.
            if (sermons == null)
                return GetMenu(menuItems);
            else if (Settings.SermonsSortCode == 2)
                return GetMenu(menuItems.OrderByDescending(i => Convert.ToDateTime(i.DateGiven, System.Globalization.CultureInfo.InvariantCulture)).ToList());
            else
                return GetMenu(menuItems.OrderByDescending(i => i.UnixTimeStamp).ToList());
        }

        /// <summary>
        /// Makes sure the sermon, tag and note fragment tables exist and fills them when no sermon
        /// is stored. With Settings.SeedWithTestData on, all three tables are dropped first, so
        /// each call wipes local data and reseeds the test rows; otherwise existing rows are kept.
        /// </summary>
        public async Task InitializeLocalTablesAsync()
        {
            if (Settings.SeedWithTestData)
            {
                // The three drops run concurrently and are awaited together, so the tables are
                // only created again after all of them finish.
                var t1 = App.LocalAsyncDB.DropTableAsync<NoteFragment>();
                var t2 = App.LocalAsyncDB.DropTableAsync<SermonTag>();
                var t3 = App.LocalAsyncDB.DropTableAsync<SQLiteSermon>();
                await Task.WhenAll(t1, t2, t3);
            }

            // Each call targets a different table, so the three creations can run side by side and
            // are awaited together before the count check reads the sermon table.
            var t4 = App.LocalAsyncDB.CreateTableAsync<NoteFragment>();
            var t5 = App.LocalAsyncDB.CreateTableAsync<SermonTag>();
            var t6 = App.LocalAsyncDB.CreateTableAsync<SQLiteSermon>();
            await Task.WhenAll(t4, t5, t6);

            // Seeding depends only on the sermon table being empty; fragment and tag rows are
            // inserted without checking their own counts.
            if (await App.LocalAsyncDB.Table<SQLiteSermon>().CountAsync() == 0)
            {
                Task <int> nfTask;
                Task <int> stTask;
                Task <int> ssTask;

                if (Settings.SeedWithTestData)
                {
                    // Test fragments for sermons 5 and 8: within a note (NoteOrder) fragments are
                    // numbered from 1 by FragmentIdx, text pieces have FragType "T", HasData 0 and
                    // a FontStyle, pieces holding only a CharCount have HasData 1, and every note
                    // ends with a FragType "C" fragment.
                    nfTask = App.LocalAsyncDB.InsertAllAsync(new List<NoteFragment>(){
                    new NoteFragment (){ SermonID = 5, NoteOrder = 10, FragmentIdx = 1, Text = "Paradox: self-control is not", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 10, FragmentIdx = 2, CharCount = 22, HasData = 1 },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 10, FragmentIdx = 3, Text = ".", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 10, FragmentIdx = 4, HasData = 1, FragType = "C" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 11, FragmentIdx = 1, CharCount = 11, HasData = 1 },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 11, FragmentIdx = 2, Text = "is not who we are, ", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 11, FragmentIdx = 3, CharCount = 8, HasData = 1 },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 11, FragmentIdx = 4, Text = "is who we are. ", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 11, FragmentIdx = 5, HasData = 1, FragType = "C" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 12, FragmentIdx = 1, Text = "Self-control, along with the rest of the fruit of the Spirit, displays", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 5, NoteOrder = 12, FragmentIdx = 2, CharCount = 10, HasData = 1} ,
                    new NoteFragment (){ SermonID = 5, NoteOrder = 12, FragmentIdx = 3, HasData = 1, FragType = "C"} ,
                    new NoteFragment (){ SermonID = 8, NoteOrder = 13, FragmentIdx = 1, CharCount = 4, HasData = 1 },
                    new NoteFragment (){ SermonID = 8, NoteOrder = 13, FragmentIdx = 2, Text = "purity enaminates from", HasData = 0, FontStyle = "r", FragType = "T"} ,
                    new NoteFragment (){ SermonID = 8, NoteOrder = 13, FragmentIdx = 3, CharCount = 4, HasData = 1} ,
                    new NoteFragment (){ SermonID = 8, NoteOrder = 13, FragmentIdx = 4, Text = ".", HasData = 0, FontStyle = "r", FragType = "T"} ,
                    new NoteFragment (){ SermonID = 8, NoteOrder = 13, FragmentIdx = 5, HasData = 1, FragType = "C" },
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 1, Text = "The", HasData = 0, FontStyle = "r", FragType = "T" },
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 2, CharCount = 4, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 3, Text = "of God and the", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 4, CharCount = 5, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 5, Text = "of Jesus", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 6, CharCount = 8, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 7, Text = "us.", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 16, FragmentIdx = 8, HasData = 1, FragType = "C"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 17, FragmentIdx = 1, Text = "What does it mean to be", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 17, FragmentIdx = 2, CharCount = 4, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 17, FragmentIdx = 3, Text = "in Christ?", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 17, FragmentIdx = 4, HasData = 1, FragType = "C"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 1, Text = "How do you start", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 2, CharCount = 6, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 3, Text = "in that", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 4, CharCount = 6, HasData = 1},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 5, Text = "?", HasData = 0, FontStyle = "r", FragType = "T"},
                    new NoteFragment (){ SermonID = 8, NoteOrder = 18, FragmentIdx = 6, HasData = 1, FragType = "C"} });

                    // Tags link to sermons only through SermonID and a sermon can carry several,
                    // so a search for "se" matches both "Self-Control" and "Random Series" on
                    // sermon 5 and yields one joined row per tag until DISTINCT collapses them.
                    stTask = App.LocalAsyncDB.InsertAllAsync(new List<SermonTag>()
                    { new SermonTag() { SermonID = 5, Tag = "Self-Control"}, new SermonTag() { SermonID = 5, Tag = "Random Series"},
                    new SermonTag() { SermonID = 7, Tag = "Gentle"}, new SermonTag() { SermonID = 7, Tag = "Random Series"},
                    new SermonTag() { SermonID = 8, Tag = "Love"}, new SermonTag() { SermonID = 8, Tag = "Purity"}, new SermonTag() { SermonID = 8, Tag = "Random Series"},
                    new SermonTag() { SermonID = 9, Tag = "Justice"}, new SermonTag() { SermonID = 9, Tag = "Random Series"}});

                    // DateGiven values are month first with two-digit years, the form that
                    // GetSermonsAsync and GetSermonSortDate parse with the invariant culture.
                    ssTask = App.LocalAsyncDB.InsertAllAsync(new List<SQLiteSermon>()
                    {
                        new SQLiteSermon() { ID = 8, Church = "Awesome Church", Title="More Than Random - Purity", SubTitle = "Matthew 15:1-2 | Matthew 15:10-20", DateGiven = "6/18/17", FirstNoteIntro = "True purity emanates from love.", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 7, Church = "Awesome Church", Title="More Than Random - Gentleness", SubTitle = "Isaiah 40:1 | Ephesians 4:1-3", DateGiven = "6/11/17", FirstNoteIntro = "Gentleness is a strength esteemed by God.", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 6, Church = "Awesome Church", Title="More than Random - Joy.", SubTitle = "1 Peter 1:3-9", DateGiven = "6/25/17", FirstNoteIntro = "Joy is a defining and ever-growing aspect...", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 5, Church = "Awesome Church", Title="More Than Random - Self-Control", SubTitle = "Galations 5:16-25 | 1 Peter 1:13-19", DateGiven = "5/28/17", FirstNoteIntro = "Paradox: self-control is not", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 3, Church = "Awesome Church", Title="Theological Jukebox - Cult of Personality", SubTitle = "John 14:6 | John 1:14-16 | 2 Peter 3:17-18", DateGiven = "5/14/17", FirstNoteIntro = "Truth", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 2, Church = "Another Church", Title="Get your hopes up for love", SubTitle = "Romans 5:1-8", DateGiven = "5/7/17", FirstNoteIntro = "Hope for brotherly love.", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0},
                        new SQLiteSermon() { ID = 1, Church = "Another new church", Title="Get your hopes up for healing", SubTitle = "Exo 15:26, Ps 103:2-3, Mk 10:52", DateGiven = "4/30/17", FirstNoteIntro = "God is the author of healing.", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0}
                    });
                }
                else
                {
                    // Without test data a single demo sermon with ID 0 is seeded; its three notes
                    // follow the same fragment layout, here with FontStyle "i" on one text piece.
                    nfTask = App.LocalAsyncDB.InsertAllAsync(new List<NoteFragment>(){
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 1, Text = "For God so ", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 2, CharCount = 5, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 3, Text = "the world that he gave his only", HasData = 0, FontStyle = "i", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 4, CharCount = 3, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 5, Text = "that whoever believes in him shall not perish but have", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 6, CharCount = 12, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 7, Text = ".", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 1, FragmentIdx = 8, HasData = 1, FragType = "C" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 1, Text = "But God demonstrated his own", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 2, CharCount = 4, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 3, Text = "for us in this.  While we were still sinners, Christ", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 4, CharCount = 4, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 5, Text = "for us.", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 2, FragmentIdx = 6, HasData = 1, FragType = "C" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 1, Text = "if you", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 2, CharCount = 7, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 3, Text = "with your mouth the Lord Jesus Christ and ", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 4, CharCount = 7, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 5, Text = "in your heart God raised him from the dead, you will be", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 6, CharCount = 5, HasData = 1 },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 7, Text = ".", HasData = 0, FontStyle = "r", FragType = "T" },
                        new NoteFragment (){ SermonID = 0, NoteOrder = 3, FragmentIdx = 8, HasData = 1, FragType = "C" }});

                    // Five tags for the demo sermon, all linked by SermonID 0.
                    stTask = App.LocalAsyncDB.InsertAllAsync(new List<SermonTag>()
                    { new SermonTag() { SermonID = 0, Tag = "God"}, new SermonTag() { SermonID = 0, Tag = "Love"},
                    new SermonTag() { SermonID = 0, Tag = "Jesus"}, new SermonTag() { SermonID = 0, Tag = "Savior"},
                    new SermonTag() { SermonID = 0, Tag = "Saved"}});

                    ssTask = App.LocalAsyncDB.InsertAllAsync(new List<SQLiteSermon>()
                    {
                        new SQLiteSermon() { ID = 0, Church = "Awesome Church", Title="God Loves You Unconditionally - Demo", SubTitle = "John 3:16 | Romans 5:8 | Romans 10:9 ", DateGiven = "12/02/18", FirstNoteIntro = "For God so loved the world...", UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp(), IsModified = 0}
                    });
                }
                // The three inserts were started without awaiting, so this waits for all of them
                // at once, and a failure in any of them surfaces here.
                await Task.WhenAll(nfTask, stTask, ssTask);
            }
        }

        #region Search
        /// <summary>
        /// Returns an empty menu for the search page, leaving its items and flags at whatever
        /// defaults SermonsMenu gives them.
        /// </summary>
        public SermonsMenu InitSearch()
        {
            return new SermonsMenu();
        }

        /// <summary>
        /// Finds stored sermons whose tag, title or subtitle contains searchValue anywhere and maps
        /// them without sort dates; the query runs synchronously on App.LocalDB and relies on the
        /// tables being named Sermons and SermonTags.
        /// </summary>
        public List<SermonMenuItem> Search(string searchValue)
        {
            StringBuilder sb = new StringBuilder();
            // Only these five columns are selected, so Church, IsModified and UnixTimeStamp come
            // back at their defaults in the resulting items.
            sb.Append("SELECT DISTINCT t1.ID, t1.Title, t1.SubTitle, t1.DateGiven, t1.FirstNoteIntro");
            // The LEFT OUTER JOIN keeps sermons that have no tags; for them the tag test is null,
            // so only the title and subtitle tests can match.
            sb.Append(" FROM Sermons AS t1 LEFT OUTER JOIN SermonTags AS t2 ON t1.ID = t2.SermonID");
            sb.Append(" WHERE t2.Tag LIKE ? OR ");
            sb.Append(" t1.Title LIKE ? OR t1.SubTitle LIKE ?");

            // One pattern fills all three placeholders in order; for "love" it is "%love%", and
            // SQLite's LIKE ignores ASCII case, so the tag "Love" matches.
            var pattern = "%" + searchValue + "%";
            var srchSermons = App.LocalDB.Query<SQLiteSermon>(sb.ToString(), pattern, pattern, pattern);
            return GetSermonMenuItems(srchSermons, false);
        }

        #endregion

        #region helpers
        /// <summary>
        /// Copies each sermon's fields straight into a SermonMenuItem; only SortDate is derived,
        /// through GetSermonSortDate.
        /// </summary>
        private List<SermonMenuItem> GetSermonMenuItems(List<SQLiteSermon> l, bool calcSortDate)
        {
            List<SermonMenuItem> menuItems = l.Select(i => new SermonMenuItem
            {
                Church = i.Church,
                DateGiven = i.DateGiven,
                FirstNoteIntro = i.FirstNoteIntro,
                ID = i.ID,
                IsModified = i.IsModified,
                SortDate = GetSermonSortDate(i, calcSortDate),
                SubTitle = i.SubTitle,
                Title = i.Title,
                UnixTimeStamp = i.UnixTimeStamp
            }).ToList();

            return menuItems;
        }

        /// <summary>
        /// Returns "" unless calcSortDate is set. With sort code 2 it rewrites DateGiven as
        /// MM/dd/yy, so "5/7/17" becomes "05/07/17"; otherwise a positive UnixTimeStamp is turned
        /// into its UTC date, and a zero or negative one leaves "".
        /// </summary>
        private string GetSermonSortDate(SQLiteSermon sermon, bool calcSortDate)
        {
            string sortDate = "";
            if (calcSortDate)
            {
                if (Settings.SermonsSortCode == 2)
                {
                    // Dates are written month first, so "6/18/17" parses as 18 June 2017 in every
                    // culture.
                    sortDate = Convert.ToDateTime(sermon.DateGiven, System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yy");
                }
                else if (sermon.UnixTimeStamp > 0)
                {
                    // Adding the stamp's seconds to the UTC epoch gives the date: a stamp of 86400
                    // yields 2 January 1970.
                    var dt = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                    dt = dt.AddSeconds(sermon.UnixTimeStamp);
                    // Written as "01/02/70" for that example; the "/" in the format is the current
                    // culture's date separator, so the text can differ with the device culture.
                    sortDate = dt.ToString("MM/dd/yy");
                }
            }

            return sortDate;
        }

        /// <summary>
        /// Wraps the items in a SermonsMenu. NoMenuData is set only when the list is empty and the
        /// API reports being online, so an empty list while offline leaves both flags false.
        /// </summary>
        private SermonsMenu GetMenu(List<SermonMenuItem> menuItems)
        {
            var fullMenu = new SermonsMenu
            {
                MenuItems = menuItems,
                NoMenuData = menuItems.Count == 0 && SermonNotesAPI.IsOnline(),
                HasMenuData = menuItems.Count > 0
            };

            return fullMenu;
        }
        #endregion helpers
    }
}
