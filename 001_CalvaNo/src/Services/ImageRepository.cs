/*
 * Manages images in cloud blob storage and as local copies under the app data folder. Blob access
 * goes through SAS URIs fetched from the API. Overloads without a controller name use the Members
 * endpoint and also update the profile image settings; overloads with one use
 * /api/{controllerNm}/. New blobs are named with a fresh GUID plus ".jpg". Every local path goes
 * through GetLocalImgPath, and both save and delete do nothing when it returns null.
 */
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalvaNo.Services
{
    public class ImageRepository : IImageRepository
    {
        public async Task DeleteImgFromCloudAsync(string imgNm)
        {
            // Any name containing the default profile picture name is never deleted from storage.
            if (imgNm.IndexOf(Settings.StorageDefaultProfPic) < 0)
            {
                try
                {
                    CloudBlockBlob destBlob = new CloudBlockBlob(new Uri(await GetImgBlobSasUriAsync(imgNm)));
                    await destBlob.DeleteAsync();
                }
                catch (Exception)
                {
                    //couldn't find it online anyway, so discard error and make default image pic active
                    Settings.ImgURL = Settings.StorageProfPicBaseURL + Settings.StorageDefaultProfPic;
                    Settings.ImgName = Settings.StorageDefaultProfPic;
                }
            }
        }

        public async Task<bool> DeleteImgFromCloudAsync(string controllerNm, string imgNm)
        {
            bool bSuccess = true;

            try
            {
                CloudBlockBlob destBlob = new CloudBlockBlob(new Uri(await GetImgBlobSasUriAsync(controllerNm, imgNm)));
                await destBlob.DeleteAsync();
            }
            catch (Exception)
            {
                // Failures are reported as false instead of being thrown, and unlike the
                // single-argument overload no settings are changed.
                bSuccess = false;
            }

            return bSuccess;
        }

        public void DeleteLocalImg(string imgNm)
        {
            if(imgNm.Length > 0)
            {
                string sLocalFile = GetLocalImgPath(imgNm);
                if (sLocalFile != null && File.Exists(sLocalFile))
                    File.Delete(sLocalFile);
            }
        }

        /// <summary>
        /// Resolves imgNm against the app data folder and returns null when the result lands
        /// outside it. With folder "/data/app", "logo.png" gives "/data/app/logo.png", while
        /// "../x.png" resolves to "/data/x.png" and yields null. The trailing separator on the
        /// prefix keeps a sibling such as "/data/appX" from matching.
        /// </summary>
        private static string GetLocalImgPath(string imgNm)
        {
            string baseDir = Path.GetFullPath(FileSystem.AppDataDirectory);
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(baseDir, imgNm));
            return path.StartsWith(prefix, StringComparison.Ordinal) ? path : null;
        }

        public async Task<string> GetImgBlobSasUriAsync(string imgNm)
        {
            return await SermonNotesAPI.GetAzureImageStringAsync<string>("/api/Members/ImgBlobSasUri?imgNm=" + imgNm);
        }

        public async Task<string> GetImgBlobSasUriAsync(string controllerNm, string imgNm)
        {
            return await SermonNotesAPI.GetAzureImageStringAsync<string>("/api/" + controllerNm + "/ImgBlobSasUri?imgNm=" + imgNm);
        }

        /// <summary>
        /// The whole stream is buffered into memory before the platform IImageHandler resizes it;
        /// null width and height are passed through unchanged.
        /// </summary>
        public byte[] ResizeAndGetImgAsByteArray(Stream stream, float? width = null, float? height = null)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                stream.CopyTo(memStream);
                byte[] imgIn = memStream.ToArray();
                return DependencyService.Get<IImageHandler>().ResizeImage(imgIn, width, height);
            }
        }

        public async Task SaveToLocalImgAsync(string baseURL, string imgNm)
        {
            //save small image to app local folder for User w/o going back to server for each load
            var path = GetLocalImgPath(imgNm);
            // A name that resolves outside the app data folder is neither downloaded nor written.
            if (path == null)
                return;

            using (Stream stream = await SermonNotesAPI.GetStreamAsync(baseURL + imgNm).ConfigureAwait(false))
            {
                // FileMode.Create overwrites an existing file with the same name.
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    await stream.CopyToAsync(fs).ConfigureAwait(false);
            }
        }

        public async Task<string> UploadImgFromByteArrayAsync(byte[] img)
        {
            string sNewImgNm = Guid.NewGuid().ToString() + ".jpg";

            CloudBlockBlob destBlob = new CloudBlockBlob(new Uri(await GetImgBlobSasUriAsync(sNewImgNm)));
            await destBlob.UploadFromByteArrayAsync(img, 0, img.Length);
            // The profile URL and name are updated only after the upload call returns.
            Settings.ImgURL = Settings.StorageProfPicBaseURL + sNewImgNm;
            Settings.ImgName = sNewImgNm;

            return sNewImgNm;
        }

        public async Task<string> UploadImgFromByteArrayAsync(string controllerNm, byte[] img)
        {
            string sNewImgNm = Guid.NewGuid().ToString() + ".jpg";

            CloudBlockBlob destBlob = new CloudBlockBlob(new Uri(await GetImgBlobSasUriAsync(controllerNm, sNewImgNm)));
            await destBlob.UploadFromByteArrayAsync(img, 0, img.Length);

            return sNewImgNm;
        }
    }
}
