/*
 * Creates the local SQLite tables. When seedWithTestData is true, the three sermon-related tables
 * are dropped first so they are recreated empty. The Feature and OldImage tables are never dropped
 * here.
 */
using CalvaNo.Models;
using SQLite;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalvaNo.Services
{
    public static class InitLocalDB
    {
        public static async Task InitTables(bool seedWithTestData)
        {
            if (seedWithTestData)
            {
                var t1 = App.LocalAsyncDB.DropTableAsync<NoteFragment>();
                var t2 = App.LocalAsyncDB.DropTableAsync<SermonTag>();
                var t3 = App.LocalAsyncDB.DropTableAsync<SQLiteSermon>();

                // All drops must finish before any create starts; otherwise a create could run
                // against a table that is about to be dropped.
                await Task.WhenAll(t1, t2, t3).ConfigureAwait(false);
            }

            var t5 = App.LocalAsyncDB.CreateTableAsync<Feature>(CreateFlags.None);
            var t6 = App.LocalAsyncDB.CreateTableAsync<NoteFragment>(CreateFlags.None);
            var t7 = App.LocalAsyncDB.CreateTableAsync<OldImage>(CreateFlags.None);
            var t8 = App.LocalAsyncDB.CreateTableAsync<SermonTag>(CreateFlags.None);
            var t9 = App.LocalAsyncDB.CreateTableAsync<SQLiteSermon>(CreateFlags.None);

            await Task.WhenAll(t6, t8, t9, t5, t7).ConfigureAwait(false);
        }
    }
}
