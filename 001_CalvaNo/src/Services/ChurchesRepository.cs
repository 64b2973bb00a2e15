/*
 * Syncs church data from the server into local settings and the local SQLite database, and reads
 * it back as a Church. FoundChurchByCodeAsync and GetChurchAsync fetch from ChurchSyncV2 and pass
 * any returned church to SetChurchSettings, which updates only the sections the server flags as
 * new: church data, banned text and features. Feature images that drop out are queued in OldImages
 * instead of being deleted at once. GetChurchSettings deletes those queued files and clears the
 * table, then builds a Church from settings and the Features table. SetChurchSettings must
 * therefore finish before GetChurchSettings for the result to reflect a sync. When offline,
 * GetChurchAsync skips the server and returns local state only.
 */
using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Text;
using Plugin.Connectivity;
using Com.OneSignal;
using Xamarin.Forms;

namespace CalvaNo.Services
{
    public class ChurchesRepository : IChurchesRepository
    {
        public async Task<string> FoundChurchByCodeAsync(string code)
        {
            string sErrMsg = "";
            // The mg pair is added only when Settings.MG is set; with MG "abc" and code "X" the
            // query becomes "mg=abc&code=X", and with an empty MG it is just "code=X".
            string sMG = Settings.MG.Length == 0 ? "" : "mg=" + Settings.MG + "&";

            Church church = await SermonNotesAPI.GetDataAsync<Church>("/api/Churches/ChurchSyncV2?" + sMG + "code=" + code);

            // The returned message is empty only when the church was found and not banned, and in
            // that case the settings have already been stored.
            if (church == null)
                sErrMsg = "Invalid church code";

            else if (church.IsMemberBanned)
                sErrMsg = "You have been blocked from this church! Please contact them to be unblocked...";

            else
                await SetChurchSettings(church);

            return sErrMsg;
        }

        public async Task<Church> GetChurchByCGAsync(string cg)
        {
            return await GetChurchAsync("cg=" + cg);
        }

        public async Task<Church> GetChurchByMGAsync()
        {
            return await GetChurchAsync("mg=" + Settings.MG);
        }

        public async Task<List<ChurchListItem>> GetChurchesAsync(ChurchSearchParams p)
        {
            return await SermonNotesAPI.GetListAsync<ChurchListItem, ChurchSearchParams>("/api/Churches/ChurchesV2", p);
        }

        public async Task<Church> GetChurchSettings()
        {
            //remove the local copies of images that are no longer used by any feature
            var oldImages = await App.LocalAsyncDB.Table<OldImage>().ToListAsync().ConfigureAwait(false);

            // The image repository is only resolved when there are queued files to remove.
            if (oldImages.Count > 0)
            {
                IImageRepository imgRepo = new RepositoryLocator().GetService<IImageRepository>();

                // DeleteLocalImg skips empty names, missing files and names that resolve outside
                // the app data folder.
                for (int i = 0, cnt = oldImages.Count; i < cnt; i++)
                    imgRepo.DeleteLocalImg(oldImages[i].ImgName);

                // The table is cleared after the files are removed, so the same names are not
                // processed again on the next call.
                await App.LocalAsyncDB.ExecuteAsync("DELETE FROM OldImages").ConfigureAwait(false);
            }

            string sLogoName = Settings.LogoName;
            // An empty logo name means no logo was downloaded, so LogoFile stays empty rather than
            // pointing at the bare data folder.
            bool bHasNonDefaultLogo = sLogoName.Length > 0;

            var features = await App.LocalAsyncDB.Table<Feature>().OrderBy(x => x.DisplayOrder).ToListAsync().ConfigureAwait(false);

            return new Church
            {
                CG = Settings.ActiveCG,
                Name = Settings.CName,
                LogoName = sLogoName,
                HasLogo = bHasNonDefaultLogo,
                LogoFile = bHasNonDefaultLogo ? Path.Combine(FileSystem.AppDataDirectory, sLogoName) : "",
                ApprovePrayerRequest = Settings.ApprovePrayerRequest,
                HasAnnouncementComments = Settings.HasAnnouncementComments,
                HasPrayerComments = Settings.HasPrayerComments,
                IsSubscriptionExpired = Settings.IsSubscriptionExpired,
                Features = features
            };
        }

        public async Task SetChurchSettings(Church data)
        {
            var imgRepo = new RepositoryLocator().GetService<IImageRepository>();

            if (data.HasNewChurchData)
            {
                // The comparison has to happen before ActiveCG is overwritten, so the "cg" tag is
                // sent only when the church actually changes.
                bool bIsNewCG = Settings.ActiveCG != data.CG;

                Settings.ActiveCG = data.CG;
                Settings.CName = data.Name;

                // An unchanged or empty logo name downloads nothing. For a new name, the new file
                // is saved first, then the old one is removed, and only then is the setting
                // updated; if the download throws, the old logo and its setting stay in place.
                if (data.LogoName.Length > 0 && data.LogoName != Settings.LogoName)
                {
                    await imgRepo.SaveToLocalImgAsync(data.LogoBaseURL, data.LogoName);
                    // At this point Settings.LogoName still holds the previous name, which is the
                    // file being removed.
                    imgRepo.DeleteLocalImg(Settings.LogoName);
                    Settings.LogoName = data.LogoName;
                }

                Settings.ApprovePrayerRequest = data.ApprovePrayerRequest;
                Settings.HasAnnouncementComments = data.HasAnnouncementComments;
                Settings.HasPrayerComments = data.HasPrayerComments;
                Settings.IsSubscriptionExpired = data.IsSubscriptionExpired;

                if (bIsNewCG)
                    OneSignal.Current.SendTag("cg", Settings.ActiveCG);
            }

            if (data.HasNewBannedText)
            {
                Settings.BannedPhrases = data.BannedPhrases;
                Settings.BannedText = data.BannedText;
            }

            if (data.HasNewFeatureData)
            {
                // On tablets and desktops, features whose ContentType is Phone are dropped, so
                // they are neither stored nor have their images downloaded.
                var remoteFeatures = Device.Idiom != TargetIdiom.Phone ? data.Features.Where(x => x.ContentType != (byte)PDHelper.ContentType.Phone).ToList() : data.Features;

                // Image names are read from the existing Features rows before the table is cleared
                // on the following lines.
                var localImgs = (await App.LocalAsyncDB.Table<Feature>().ToListAsync().ConfigureAwait(false)).Select(x => x.ImgName);
                var remoteImgs = remoteFeatures.Select(x => x.ImgName);

                // Except is a set difference. With local {a, b} and remote {b, c}, a is queued for
                // removal, c is downloaded, and b is kept as is.
                var localImgsToDelete = localImgs.Except(remoteImgs).ToList();
                var remoteImgsToAdd = remoteImgs.Except(localImgs).ToList();

                // The table is emptied and then refilled from remoteFeatures, so afterwards it
                // mirrors the server list.
                await App.LocalAsyncDB.ExecuteAsync("DELETE FROM Features").ConfigureAwait(false);

                var tasks = new List<Task>();

                // Outdated names go into OldImages rather than being deleted now;
                // GetChurchSettings removes the files on its next call.
                localImgsToDelete.ForEach(x => { tasks.Add(AddLocalOldImageAsync(x)); });

                remoteImgsToAdd.ForEach(x => { tasks.Add(imgRepo.SaveToLocalImgAsync(data.FeatureImgsBaseURL, x)); });

                remoteFeatures.ForEach(x => { tasks.Add(AddLocalFeaturesAsync(x)); });

                // Queueing, downloads and inserts run concurrently, and WhenAll waits for all of
                // them before the sync counts as finished.
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds one literal INSERT statement with the StringBuilder helpers. Values are appended
        /// in the same order as the column list, and only the first one is passed false as its
        /// second argument.
        /// </summary>
        private async Task AddLocalFeaturesAsync(Feature data)
        {
            StringBuilder sb = new StringBuilder(1024);

            sb.Append("INSERT INTO Features (ID,FeatureID,Title,ImgName,ContentType,Content,DisplayOrder) VALUES(");
            sb.AddIntValue(data.ID, false);
            sb.AddIntValue(data.FeatureID);
            sb.AddStringValue(data.Title);
            sb.AddStringValue(data.ImgName);
            sb.AddIntValue(data.ContentType);
            sb.AddStringValue(data.Content);
            sb.AddIntValue(data.DisplayOrder);
            sb.Append(")");

            await App.LocalAsyncDB.ExecuteAsync(sb.ToString()).ConfigureAwait(false);
        }

        private async Task AddLocalOldImageAsync(string imgNm)
        {
            StringBuilder sb = new StringBuilder(1024);

            sb.Append("INSERT INTO OldImages (ImgName) VALUES(");
            sb.AddStringValue(imgNm, false);
            sb.Append(")");

            await App.LocalAsyncDB.ExecuteAsync(sb.ToString()).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared path for GetChurchByCGAsync and GetChurchByMGAsync, which differ only in the
        /// query pair they pass.
        /// </summary>
        private async Task<Church> GetChurchAsync(string queryStr)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Church newChurch = await SermonNotesAPI.GetDataAsync<Church>("/api/Churches/ChurchSyncV2?" + queryStr);

                // No church (an unknown or removed code) keeps the local settings.
                if (newChurch != null)
                    await SetChurchSettings(newChurch);

                // The result is always read from local state, so after a sync the caller sees the
                // stored values rather than the raw server object.
                return await GetChurchSettings();
            }
            else
                return await GetChurchSettings();
        }
    }
}
