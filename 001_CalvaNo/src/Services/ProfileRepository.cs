/*
 * Loads, saves and changes the signed-in member's profile, working mostly from values held in
 * Settings. Reads start concurrent API requests and lay the member's saved data over the default
 * profile form. Saves pack the form back into a ConnectMember for the API. The image methods keep
 * cloud storage, the server record and the Settings image name and URL in step. Other repositories
 * are reached through a fresh RepositoryLocator.
 */
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalvaNo.Services
{
    public class ProfileRepository : IProfileRepository
    {
        /// <summary>
        /// Inserts at index 0, so a new blank child appears first in the list.
        /// </summary>
        public void AddChild(List<Child> children)
        {
            children.Insert(0, new Child());
        }

        /// <summary>
        /// RemoveAt throws ArgumentOutOfRangeException when idx is outside the list.
        /// </summary>
        public void DeleteChild(List<Child> children, int idx)
        {
            children.RemoveAt(idx);
        }
        public async Task<ProfileMenu> GetMenuAsync()
        {
            // The sermon count is the number of rows in the local SQLite sermon table; 3 rows
            // gives "3 Completed Sermons".
            int completedSermons = await App.LocalAsyncDB.Table<SQLiteSermon>().CountAsync();

            // MenuItems uses a collection initializer, which calls Add on the collection
            // ProfileMenu already holds rather than assigning a new one.
            ProfileMenu model = new ProfileMenu()
            {
                Name = Settings.FirstName + " " + Settings.LastName,
                ProfileURL = Settings.ImgURL,
                HasProfileImg = new ProfileImg().HasImg,
                CompletedSermons = string.Format("{0} Completed Sermons", completedSermons),
                MenuItems =
                {
                    new MenuOption() { Value = 1, Text = "My Account", Description = "Change name and password" },
                    new MenuOption() { Value = 2, Text = "Church", Description = "Select your home church" },
                    new MenuOption() { Value = 3, Text = "Profile Information", Description = "Change profile information" },
                    new MenuOption() { Value = 4, Text = "Notification Preferences", Description = "Choose when to be notified about events and more" },
                    new MenuOption() { Value = 5, Text = "Help", Description = "Search help articles and videos or contact us" },
                    new MenuOption() { Value = 6, Text = "About App", Description = "App version and other helpful information" }
                }
            };

            return model;
        }
        public async Task<Connect> GetAsync()
        {
            //get data 
            var getProfile = SermonNotesAPI.GetDataAsync<Connect>($"/api/Connect/Profile?cg={Settings.ActiveCG}");
            // Both requests are started before either is awaited, so they run concurrently.
            var getMemberProfile = SermonNotesAPI.GetDataAsync<ConnectMember>($"/api/Connect/MemberProfile?cg={Settings.ActiveCG}&mg={Settings.MG}");
            await Task.WhenAll(getProfile, getMemberProfile);

            //return combined model
            var profile = getProfile.Result;
            // Result does not block here, because WhenAll has already completed both tasks.
            var member = getMemberProfile.Result;

            // With no saved member data, the profile goes back with only its server defaults.
            if(member != null)
            {
                //update defaults with existing data
                profile.Address.Adr1 = member.Address.Adr1;
                profile.Address.Adr2 = member.Address.Adr2;
                profile.Address.City = member.Address.City;
                profile.Address.St = member.Address.St;
                profile.Address.Zip = member.Address.Zip;
                // Saved children are appended after any children already in the default profile.
                if(member.Children.Count > 0) //only append children that already exist
                    profile.Children.AddRange(member.Children);
                profile.Phone = member.Phone;
                profile.BirthDay = member.BirthDay;
                profile.Occupation = member.Occupation;

                //update connect items with existing data
                for (int i = 0; i < profile.ConnectItems.Count; i++)
                {
                    // Connect items are matched to saved answers by ID; for example, an item with
                    // ID 5 whose answer sits at index 2 copies from index 2, and an item with no
                    // saved answer keeps its default.
                    var idx = member.ConnectItemData.FindIndex(x => x.ID == profile.ConnectItems[i].ID);
                    if (idx > -1)
                    {
                        profile.ConnectItems[i].BoolValue = member.ConnectItemData[idx].BoolValue;
                        profile.ConnectItems[i].Value = member.ConnectItemData[idx].Value;
                        // the text box of a choice binds EnteredText
                        if (profile.ConnectItems[i].HasTextBox)
                            profile.ConnectItems[i].EnteredText = member.ConnectItemData[idx].Value;
                    }
                }
            }

            return profile;
        }

        /// <summary>
        /// Turns the edited profile form into a ConnectMember and sends it to the MemberProfile
        /// endpoint.
        /// </summary>
        public async Task UpdateAsync(Connect data)
        {
            //ConnectMember model clean up
            for (int i = 0, l = data.Children.Count; i < l; i++)
            {
                // A child with no Birthday gets the current local time as a string, so every child
                // is sent with a value.
                if (data.Children[i].Birthday == null) //only set date if user has not selected one
                    data.Children[i].Birthday = DateTime.Now.ToString();
            }
            // The document ID is the member's MG plus "_Profile"; an MG of "abc" gives
            // "abc_Profile".
            var member = new ConnectMember()
            {
                ID = Settings.MG + "_Profile",
                DocType = 102,
                CG = Settings.ActiveCG,
                MG = Settings.MG,
                Address = data.Address,
                Children = data.Children,
                Phone = data.Phone,
                BirthDay = data.BirthDay,
                Occupation = data.Occupation,
                ConnectItemData = data.ConnectItems.Where(x => x.CtrlType > 0 &&
                                                    x.QuestionType != 1 &&
                                                    x.QuestionType != 2 &&
                                                    x.QuestionType != 3 &&
                                                    x.QuestionType != 6 &&
                                                    x.QuestionType != 7
                                                ).Select(x => new ConnectItemData()
                                                {
                                                    ID = x.ID,
                                                    BoolValue = x.BoolValue,
                                                    //value was pre-populated on Android after 2.8 upgrade and EnteredText was never set
                                                    Value = x.EnteredText ?? x.Value
                                                }).ToList()
            };

            await SermonNotesAPI.UpdateDataAsync("/api/Connect/MemberProfile", member);
        }
        /// <summary>
        /// Returns the current image URL in every case, and changes it only when a custom image
        /// exists.
        /// </summary>
        public async Task<string> ClearImgAsync()
        {
            //only set default if user currently has img
            if (Settings.ImgURL.IndexOf(Settings.StorageDefaultProfPic) < 0)
            {
                var imgRepoService = new RepositoryLocator().GetService<IImageRepository>();
                var model = new ProfileImg();
                // ProfileImg reports whether an image exists; when it does not, nothing is deleted
                // or changed.
                if (model.HasImg)
                {
                    await imgRepoService.DeleteImgFromCloudAsync(model.ImgNm);
                    // The server is told about the default image before Settings changes, so a
                    // failed request leaves Settings unchanged.
                    await UpdateImgStatusAsync(Settings.StorageDefaultProfPic);
                    Settings.ImgName = Settings.StorageDefaultProfPic;
                    Settings.ImgURL = Settings.StorageProfPicBaseURL + Settings.StorageDefaultProfPic;
                }
            }

            return Settings.ImgURL;
        }

        public async Task<string> GetImgBlobSasUriAsync(string imgNm)
        {
            // Returns the string the ImgBlobSasUri endpoint gives for the named image.
            return await SermonNotesAPI.GetAzureImageStringAsync<string>($"/api/Members/ImgBlobSasUri?imgNm={imgNm}");
        }
        public async Task UpdateImgStatusAsync(string imgName)
        {
            // Sends an anonymous object with mg and imgName properties, which is used for both a
            // new upload name and the default picture.
            await SermonNotesAPI.UpdateDataAsync("/api/Members/Image", new { mg = Settings.MG, imgName });
        }

        /// <summary>
        /// Returns the unchanged URL when the platform image handler gives a null stream.
        /// </summary>
        public async Task<string> UpdateImgAsync()
        {
            var imgRepo = new RepositoryLocator().GetService<IImageRepository>();

            //user selects and image then size is reduced for storage and speed
            using (var stream = await DependencyService.Get<IImageHandler>().GetImageStreamAsync())
            {
                if (stream != null)
                {
                    // The picked image is resized to fit 300 by 300 before upload.
                    var resizedImg = imgRepo.ResizeAndGetImgAsByteArray(stream, 300, 300);
                    // ProfileImg is read before the upload, so it still describes the previous
                    // image that is about to be deleted.
                    var model = new ProfileImg();

                    //previous image is cleared to not hit storage limitations
                    if (model.HasImg)
                    {
                        await imgRepo.DeleteImgFromCloudAsync(model.ImgNm);
                    }

                    // The name returned by the upload is stored on the server and in Settings, and
                    // the full URL is built as base URL plus that name.
                    var profileURL = await imgRepo.UploadImgFromByteArrayAsync(resizedImg);

                    await UpdateImgStatusAsync(profileURL);
                    //set new global variables
                    Settings.ImgName = profileURL;
                    Settings.ImgURL = Settings.StorageProfPicBaseURL + profileURL;
                }
            }
            return Settings.ImgURL;
        }
    }
}
