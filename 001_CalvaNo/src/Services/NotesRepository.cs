/*
 * Keeps sermon notes in the local SQLite store and exchanges them with the server through
 * SermonNotesAPI. Each sermon is spread over three tables, Sermons, NoteFragments and SermonTags,
 * all keyed by the sermon ID. Local writes build that set, and reads put it back together into a
 * Sermon. Two fields drive sync: IsModified marks rows edited on the device, and the largest
 * UnixTimeStamp in Sermons tells the server what has already been pulled. The private helpers
 * build sermon and fragment inserts as SQL text, adding a column and its value only when the value
 * is non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using System.Text;


namespace CalvaNo.Services
{
	public class NotesRepository : INotesRepository
	{

		/// <summary>
		/// Writes the Sermons row with IsModified 0, then its fragments, then one SermonTags row
		/// per tag, each awaited in turn. The column list and the value list are built in step.
		/// Each nullable string column is named only when its value is non-null, and AddStringValue
		/// skips the same nulls, so both lists stay the same length. For example, ID 7 with only
		/// Title set gives INSERT INTO Sermons (ID,Title,UnixTimeStamp,IsModified) VALUES
		/// (7,'...',ts,0).
		/// </summary>
		public async Task AddLocalSermonAsync(Sermon data)
        {
			var sb = new StringBuilder();
			var sermonID = data.ID.ToString();
			sb.Append("INSERT INTO Sermons (ID");
            AddFldNm(sb, "CG", data.CG != null);
            AddFldNm(sb, "Church", data.Church != null);
            AddFldNm(sb, "Title", data.Title != null);
            AddFldNm(sb, "SubTitle", data.SubTitle != null);
            AddFldNm(sb, "DateGiven", data.DateGiven != null);
            AddFldNm(sb, "FirstNoteIntro", data.FirstNoteIntro != null);
			// UnixTimeStamp is always named because AddIntValue always appends a value; naming it
			// conditionally would put the two lists out of step.
			AddFldNm(sb, "UnixTimeStamp", true);
			sb.Append(",IsModified) VALUES (");
			sb.Append(sermonID);
			AddStringValue(sb, data.CG);
            AddStringValue(sb, data.Church);
			AddStringValue(sb, data.Title);
            AddStringValue(sb, data.SubTitle);
			AddStringValue(sb, data.DateGiven);
			AddStringValue(sb, data.FirstNoteIntro);
			AddIntValue(sb, data.UnixTimeStamp);
			sb.Append(",0)");
			await App.LocalAsyncDB.ExecuteAsync(sb.ToString());
			// data.NoteFragments and data.Tags must be non-null, since both loops read Count.
			await AddLocalNoteFragmentsAsync(sermonID, data.NoteFragments);

            for (int i = 0, l = data.Tags.Count; i < l; i++)
            {
				string tag = data.Tags[i];
				sb.Clear();
				sb.Append("INSERT INTO SermonTags(Tag,SermonID) VALUES (");
				// The tag goes in as a bound parameter, while the sermon ID is written into the
				// SQL text.
				sb.Append("?," + sermonID + ")");
				await App.LocalAsyncDB.ExecuteAsync(sb.ToString(), tag);
            }
		}
        /// <summary>
        /// Removes fragments, tags and the sermon row for one ID. The three deletes are started
        /// together and awaited with Task.WhenAll, so their order is not fixed. An ID with no rows
        /// changes nothing.
        /// </summary>
        public async Task DeleteLocalSermonNotesAsync(string sermonID)
        {
			var deleteNoteFragTask =  App.LocalAsyncDB.ExecuteAsync("DELETE FROM NoteFragments WHERE SermonID = ?", sermonID);
			var deleteTagsTask =  App.LocalAsyncDB.ExecuteAsync("DELETE FROM SermonTags WHERE SermonID = ?", sermonID);
            var deleteSermonTask = App.LocalAsyncDB.ExecuteAsync("DELETE FROM Sermons WHERE ID = ?", sermonID);
            await Task.WhenAll(deleteNoteFragTask, deleteTagsTask, deleteSermonTask);
		}
        public async Task DeleteRemoteSermonNotesAsync(string sermonID)
        {
			// The document id has the form MG + "_sermon_" + ID, the same form used by
			// UpdateRemoteSermonNotesAsync and the PDF request.
			await SermonNotesAPI.DeleteAsync("/api/Sermons/DeleteSermonNotes?mg=" + Settings.MG + "&id=" + Settings.MG + "_sermon_" + sermonID);
		}
        /// <summary>
        /// Starts the three reads together, then builds a Sermon after Task.WhenAll. If no Sermons
        /// row has this ID, FirstOrDefaultAsync yields null and reading its fields throws a
        /// NullReferenceException. UnixTimeStamp is not copied from the row.
        /// </summary>
        public async Task<Sermon> GetLocalSermonAsync(int sermonID)
        {
			var sqliteSermon =  App.LocalAsyncDB.Table<SQLiteSermon>().Where(i => i.ID == sermonID).FirstOrDefaultAsync();
			var noteFragments = App.LocalAsyncDB.Table<NoteFragment>().Where(i => i.SermonID == sermonID).ToListAsync();
			var sermonTags = App.LocalAsyncDB.Table<SermonTag>().Where(i => i.SermonID == sermonID).ToListAsync();

			await Task.WhenAll(sqliteSermon, noteFragments, sermonTags);


			// Fragments with (NoteOrder, FragmentIdx) of (2,0), (1,1) and (1,0) come out as (1,0),
			// (1,1), (2,0).
			var noteFragmentSorted = noteFragments.Result.OrderBy(i => i.NoteOrder).ThenBy(i => i.FragmentIdx).ToList();
			var tags = sermonTags.Result.Select(i => i.Tag).ToList();


			var sermon = new Sermon()
			{
				ID = sermonID,

				CG = sqliteSermon.Result.CG,
				Church = sqliteSermon.Result.Church,
				Title = sqliteSermon.Result.Title,
				SubTitle = sqliteSermon.Result.SubTitle,
				DateGiven = sqliteSermon.Result.DateGiven,
				FirstNoteIntro = sqliteSermon.Result.FirstNoteIntro,
				IsModified = sqliteSermon.Result.IsModified,
				NoteFragments = noteFragmentSorted,
				Tags = tags
			};

			return sermon;
		}
        public async Task<Sermon> GetRemoteSermonAsync(int sermonID)
        {
			// Unlike the MG-based ids, this request uses Settings.ActiveCG both as the cg argument
			// and as the id prefix.
			var sermon = await SermonNotesAPI.GetDataAsync<Sermon>("/api/Sermons/NewSermon?cg=" + Settings.ActiveCG + "&id=" + Settings.ActiveCG + "_sermon_" + sermonID.ToString());
			// The fetched sermon is stamped with today's time from AppUtilities, which
			// AddLocalSermonAsync then stores as its UnixTimeStamp.
			sermon.UnixTimeStamp = AppUtilities.GetTodaysUnixTimeStamp();
			return sermon;
        }
        public async Task<List<SermonNotesDoc>> GetRemoteSermonNotesDocsAsync()
        {

            return await SermonNotesAPI.GetListAsync<SermonNotesDoc>("/api/Sermons/SermonNotesList?mg=" + Settings.MG + "&email=" + Settings.Email);

        }
		public async Task<FileContentResult> GetRemoteSermonNotesPDFByteArrayAsync(int sermonID)
		{
			var id = Settings.MG + "_sermon_" + sermonID.ToString();
			string relativeURL = "/api/Sermons/MemberSermonNotesPDF?mg=" + Settings.MG + "&id=" + id;
			// A new FileContentResult is handed to GetByteArrayAsync, which returns the filled
			// result.
			return await SermonNotesAPI.GetByteArrayAsync(new FileContentResult(), relativeURL);
 		}
        public async Task<string> GetSermonVideoURLAsync(Sermon sermon)
        {
			// A sermon without its own CG falls back to Settings.ActiveCG for both the query value
			// and the id prefix.
			var cg = sermon.CG == null ? Settings.ActiveCG : sermon.CG;
            return await SermonNotesAPI.GetURLAsync<string>("/api/Sermons/VideoURL?cg=" + cg + "&id=" + cg + "_sermon_" + sermon.ID.ToString());
        }
        /// <summary>
        /// Returns whole rows, not just IDs, for sermons flagged by
        /// UpdateLocalSermonNotesModifiedAsync and not yet cleared by
        /// UpdateLocalSermonNotesSyncedAsync.
        /// </summary>
        public async Task<List<SQLiteSermon>> GetUnsyncedLocalSermonIDsAsync()
        {
			return await App.LocalAsyncDB.Table<SQLiteSermon>().Where(x => x.IsModified == 1).ToListAsync();
        }
        /// <summary>
        /// Asks the server for documents newer than the latest local UnixTimeStamp. The count comes
        /// first because SQL MAX over an empty table is NULL; with no rows, ts is 0 and every
        /// document is requested. With rows stamped 100 and 250, ts=250 is sent.
        /// </summary>
        public async Task<List<SermonNotesDoc>> GetUnsyncedRemoteSermonNotesDocsAsync()
        {
            long ts;
            var cnt = await App.LocalAsyncDB.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Sermons");
            if (cnt == 0)
                ts = 0;
            else
                ts = await App.LocalAsyncDB.ExecuteScalarAsync<long>("SELECT MAX(UnixTimeStamp) FROM Sermons");

            return await SermonNotesAPI.GetListAsync<SermonNotesDoc>("/api/Sermons/UnsyncedSermonNotes?mg=" + Settings.MG + "&ts=" + ts.ToString());
        }
		/// <summary>
		/// Stores each document from GetUnsyncedRemoteSermonNotesDocsAsync. A sermon missing
		/// locally is inserted whole through AddLocalSermonAsync, with the server's timestamp and
		/// IsModified 0. Each stored timestamp can raise the MAX, so a later call asks only for
		/// newer documents.
		/// </summary>
		public async Task SyncRemoteSermonNotesDocsAsync()
        {
			var noteDocs = await GetUnsyncedRemoteSermonNotesDocsAsync();
            if (noteDocs != null && noteDocs.Count > 0)
            {
                foreach (SermonNotesDoc noteDoc in noteDocs)
                {
                    // A sermon that already exists has its fragments replaced and takes the server's
                    // timestamp, so it is not pulled again; its title and tags stay as they were.
                    // This path does not look at IsModified, so unsynced local edits to fragments
                    // are overwritten.
                    var sermon  = await App.LocalAsyncDB.Table<SQLiteSermon>().Where(x => x.ID == noteDoc.SermonID).FirstOrDefaultAsync();
					if (sermon != null)
                    {
						// Old fragments are deleted before the new ones are inserted, so the
						// sermon does not end up with both sets.
						await App.LocalAsyncDB.ExecuteAsync("DELETE FROM NoteFragments WHERE SermonID = " + noteDoc.SermonID.ToString());
                        await AddLocalNoteFragmentsAsync(noteDoc.SermonID.ToString(), noteDoc.NoteFragments);
                        await App.LocalAsyncDB.ExecuteAsync("UPDATE Sermons SET UnixTimeStamp = ? WHERE ID = ?", noteDoc.UnixTimeStamp, noteDoc.SermonID);
                    }
                    else
                    {
                        var s = new Sermon()
                        {
                            ID = noteDoc.SermonID,
                            CG = noteDoc.CG,
                            Church = noteDoc.Church,
                            Title = noteDoc.Title,
                            SubTitle = noteDoc.SubTitle,
                            DateGiven = noteDoc.DateGiven,
                            FirstNoteIntro = noteDoc.FirstNoteIntro,
                            UnixTimeStamp = noteDoc.UnixTimeStamp,
                            NoteFragments = noteDoc.NoteFragments,
                            Tags = noteDoc.Tags
                        };

                        await AddLocalSermonAsync(s);
                    }

                }
            }

        }
        /// <summary>
        /// Both update methods write the whole object with SQLite UpdateAsync and leave IsModified
        /// alone; UpdateLocalSermonNotesModifiedAsync sets that flag separately.
        /// </summary>
        public async Task UpdateLocalNoteAsync(NoteFragment data)
        {
			await App.LocalAsyncDB.UpdateAsync(data);
		}
        public async Task UpdateLocalSermonAsync(SQLiteSermon data)
        {
			await App.LocalAsyncDB.UpdateAsync(data);
		}
        /// <summary>
        /// After this call, GetUnsyncedLocalSermonIDsAsync includes the sermon.
        /// </summary>
        public async Task UpdateLocalSermonNotesModifiedAsync(int sermonID)
        {
			var sb = new StringBuilder();
			sb.Append("UPDATE Sermons SET IsModified = 1 ");
			sb.Append(" WHERE ID = ");
			sb.Append(sermonID.ToString());
			await App.LocalAsyncDB.ExecuteAsync(sb.ToString());
		}
        /// <summary>
        /// Clears the flag and records ts. The sermon then drops out of
        /// GetUnsyncedLocalSermonIDsAsync, and its stamp counts toward the MAX that
        /// GetUnsyncedRemoteSermonNotesDocsAsync sends.
        /// </summary>
        public async Task UpdateLocalSermonNotesSyncedAsync(int sermonID, long ts)
        {
			var sb = new StringBuilder();
			sb.Append("UPDATE Sermons SET IsModified = 0, UnixTimeStamp = ");
			sb.Append(ts.ToString());
			sb.Append(" WHERE ID = ");
			sb.Append(sermonID.ToString());
			await App.LocalAsyncDB.ExecuteAsync(sb.ToString());
		}
        /// <summary>
        /// Wraps the sermon into a SermonNotesDoc with DocType 101, the MG-based id and
        /// Settings.Email, using Settings.ActiveCG when CG is null. Returns the long the API sends
        /// back.
        /// </summary>
        public async Task<long> UpdateRemoteSermonNotesAsync(Sermon data)
        {
            string cg = (data.CG == null) ? Settings.ActiveCG : data.CG;
            var noteDoc = new SermonNotesDoc() { ID = Settings.MG + "_sermon_" + data.ID.ToString(), MG = Settings.MG, DocType = 101, Email = Settings.Email,
                SermonID = data.ID, CG = cg, Church = data.Church, Title = data.Title, SubTitle = data.SubTitle, DateGiven = data.DateGiven,
                FirstNoteIntro = data.FirstNoteIntro, NoteFragments = data.NoteFragments, Tags = data.Tags                    
                                                   
            };

			return await SermonNotesAPI.UpdateDataReturnTypeAsync<SermonNotesDoc, long>("/api/Sermons/SermonNotes", noteDoc);
		}

        #region private methods
        /// <summary>
        /// Inserts each fragment as its own statement, in list order; an empty list inserts
        /// nothing. SermonID, NoteOrder, FragmentIdx, CharCount and HasData are always written,
        /// while Text and the four style columns appear only when non-null. sermonID is placed
        /// unquoted, so it must be numeric text.
        /// </summary>
        private async Task AddLocalNoteFragmentsAsync(string sermonID, List<NoteFragment> noteFragments)
        {
			var sb = new StringBuilder();
			for (int i = 0, l = noteFragments.Count; i < l; i++)
			{
				var n = noteFragments[i];
				sb.Clear();
				sb.Append("INSERT INTO NoteFragments(SermonID,NoteOrder,FragmentIdx");
                AddFldNm(sb, "Text", n.Text != null);
                sb.Append(",CharCount,HasData");
				AddFldNm(sb, "FontStyle", n.FontStyle != null);
				AddFldNm(sb, "FontColor", n.FontColor != null);
				AddFldNm(sb, "BGColor", n.BGColor != null);
				AddFldNm(sb, "FragType", n.FragType != null);
				sb.Append(") VALUES (");
                
				sb.Append(sermonID);
				AddIntValue(sb, n.NoteOrder);
				AddIntValue(sb, n.FragmentIdx);
				AddStringValue(sb, n.Text);
				AddIntValue(sb, n.CharCount);
				AddIntValue(sb, n.HasData);
				AddStringValue(sb, n.FontStyle);
				AddStringValue(sb, n.FontColor);
				AddStringValue(sb, n.BGColor);
				AddStringValue(sb, n.FragType);
				sb.Append(")");
				await App.LocalAsyncDB.ExecuteAsync(sb.ToString());
			}
		}
		/// <summary>
		/// Appends ",name" only when the flag is true. Callers pass the same null test that the
		/// matching AddStringValue call applies.
		/// </summary>
		private void AddFldNm(StringBuilder sb, string fldNm, bool addFldNm)
        {
            if (addFldNm)
            {
                sb.Append("," + fldNm);
            }
        }
		/// <summary>
		/// Appends ,'value' with each single quote doubled, as SQL string literals require; O'Neil
		/// becomes ,'O''Neil'. A null appends nothing, so its column must also have been left out.
		/// </summary>
		private void AddStringValue(StringBuilder sb, string value)
		{
			if (value != null)
            {
				value = value.Replace("'", "''");
				sb.Append(",'" + value + "'");
			}
		}
		/// <summary>
		/// Always appends, with no quotes, which is why numeric columns are named without a
		/// condition.
		/// </summary>
		private void AddIntValue(StringBuilder sb, long value)
		{
			sb.Append("," + value.ToString());
		}

		#endregion
	}
}
