/*
 * Keeps the current member's profile in Settings and syncs it with the Members API. Get builds a
 * Member from settings, and Update writes one back and sets IsMemberModified. UpdateCloudAsync
 * posts the member, clears that flag and adopts the server's MG when none is stored yet. Push tags
 * are resent through OneSignal when CG, MG or the staff prayer-notification state changes.
 */
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Plugin.Connectivity;
using Com.OneSignal;

namespace CalvaNo.Services
{
    public class MemberRepository : IMemberRepository
    {
        public async Task AddToEmailListAsync()
        {
            var listParams = new
            {
                cName = Settings.CName,
                cg = Settings.ActiveCG,
                fname = Settings.FirstName,
                lname = Settings.LastName,
                email = Settings.Email
            };

            await SermonNotesAPI.UpdateDataAsync("/api/Members/MailList", listParams);
        }

        public async Task<bool> EmailExists(string email)
        {
            // The email is escaped so characters such as "+" or "&" reach the server as part of
            // the value instead of altering the query.
            return await SermonNotesAPI.GetDataAsync<bool>("/api/Members/EmailExists?email=" + Uri.EscapeDataString(email));
        }

        public async Task ForgotPW(string email)
        {
            await SermonNotesAPI.GetAsync("/api/Members/ForgotPW?email=" + Uri.EscapeDataString(email));
        }

        public Member Get()
        {
            Member curMember = new Member
            {
                MG = Settings.MG,
                CG = Settings.ActiveCG,
                FirstName = Settings.FirstName,
                LastName = Settings.LastName,
                Email = Settings.Email,
                Phone = Settings.Phone,
                IsMarried = Settings.IsMarried,
                SpouseEmail = Settings.SpouseEmail,
                ImgName = Settings.ImgName,
                ImgURL = Settings.ImgURL,
                PW = Settings.PW,
                AuthMethod = Settings.AuthMethod,
                AppleUserID = Settings.AppleUserID
            };

            return curMember;
        }

        public async Task<string> GetAppleEmail(string appleUserID)
        {
            return await SermonNotesAPI.GetStringAsync("/api/Members/AppleEmail?appleUserID=" + appleUserID);
        }

        public async Task GetMemberStatsAsync()
        {
            // When offline, the stored roles and leader IDs are left as they were.
            if (CrossConnectivity.Current.IsConnected)
            {
                var memberStats = await SermonNotesAPI.GetDataAsync<MemberStats>("/api/Members/MemberStats?mg=" + Settings.MG);

                Settings.IsAdmin = memberStats.IsAdmin;
                Settings.IsPastor = memberStats.IsPastor;
                Settings.IsStaff = memberStats.IsStaff;
                Settings.IsMuted = memberStats.IsMuted;
                Settings.TeamLeaderIDs = memberStats.TeamLeaderIDs;
                Settings.EventLeaderIDs = memberStats.EventLeaderIDs;

                // The "SP" tag is "1" only when prayer notifications are on and the member is
                // staff; otherwise it is "0".
                OneSignal.Current.SendTag("SP", Settings.PrayerNotificationsYN && Settings.IsStaff ? "1" : "0");
            }
        }

        public async Task<Member> SignInAsync(SignInParams data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<SignInParams, Member>("/api/Members/SignInMobile", data);
        }

        public void Update(Member data)
        {
            //only want to update if not null (at some point we got new church data and primed param with
            //it), otherwise reset it in our app since we aren't telling mobile about any CG/MG changes
            if (!string.IsNullOrEmpty(data.CG))
            {
                Settings.ActiveCG = data.CG;
                OneSignal.Current.SendTag("cg", Settings.ActiveCG);
            }

            if (!string.IsNullOrEmpty(data.MG))
            {
                Settings.MG = data.MG;
                OneSignal.Current.SendTag("mg", Settings.MG);
            }

            Settings.FirstName = data.FirstName;
            Settings.LastName = data.LastName;
            Settings.Email = data.Email;
            Settings.Phone = data.Phone;

            //data.ImgName will NEVER be "empty" - at worst we need to resend default image and re-set data.ImgURL
            if (!string.IsNullOrEmpty(data.ImgURL))
            {
                Settings.ImgURL = data.ImgURL;
                string sImgNm = Settings.ImgURL.Remove(0, Settings.StorageProfPicBaseURL.Length);    //remove the base URL, leave the actual image file name
                Settings.ImgName = sImgNm.Length == 0 ? Settings.StorageDefaultProfPic : sImgNm;       //for faster compares later
            }
            else
            {
                Settings.ImgName = Settings.StorageDefaultProfPic;
                Settings.ImgURL = Settings.StorageProfPicBaseURL + Settings.StorageDefaultProfPic;
            }

            // A non-empty NewPW replaces the stored password; otherwise the current PW is kept.
            Settings.PW = string.IsNullOrEmpty(data.NewPW) ? data.PW : data.NewPW;
            Settings.AuthMethod = data.AuthMethod;
            Settings.AppleUserID = data.AppleUserID;
            Settings.IsMarried = data.IsMarried;
            Settings.SpouseEmail = data.SpouseEmail;

            // Marks the local profile as changed; UpdateCloudAsync clears the flag after a
            // successful post.
            Settings.IsMemberModified = true;
        }

        public async Task UpdateCloudAsync(Member data)
        {
            var ret = await SermonNotesAPI.UpdateDataReturnTypeAsync<Member, MemberKey>("/api/Members/Member", data);

            // The flag is cleared only after the call returns, so a throwing post leaves it set.
            Settings.IsMemberModified = false;

            // An existing MG is never replaced by the server value; only an empty one is filled,
            // and its tag is sent.
            if (Settings.MG.Length == 0)
            {
                Settings.MG = ret.MG;
                OneSignal.Current.SendTag("mg", Settings.MG);
            }
        }
    }
}
