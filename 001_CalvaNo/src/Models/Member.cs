/*
 * Holds a member's account and profile: church and member GUIDs, name, contact details, image,
 * marriage and spouse email, terms agreement, sign-in method, current, new and confirmed password
 * fields, and Apple user ID.
 */
namespace CalvaNo.Models
{
    public class Member
    {
        public string MG { get; set; }
        public string CG { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ImgName { get; set; }
        public string ImgURL { get; set; }
        public bool IsMarried { get; set; }
        public string SpouseEmail { get; set; }
        public bool AgreedToTermsAndPrivacy { get; set; }
        public int AuthMethod { get; set; } // 0 Default = email, 1 = apple, 2 = google, 3 = twitter
        public string PW { get; set; }
        public string NewPW { get; set; }
        public string ConfirmPW { get; set; }
        public string AppleUserID { get; set; }

    }
}
