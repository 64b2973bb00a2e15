namespace CalvaNo.Models
{
    public class SignInParams
    {
        public string Email { get; set; }
        public string PW { get; set; }
        /// <summary>
        /// one of the AuthMethods values, as an int
        /// </summary>
        public int AuthMethod { get; set; }
        public string AppleUserID { get; set; }
        public string ImgUrl { get; set; }
    }
}
