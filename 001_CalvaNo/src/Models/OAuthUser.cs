/*
 * Carries one user's id, token, names, email and image link; the empty constructor leaves every
 * property null, while the other fills all but ErrMsg.
 */
namespace CalvaNo.Models
{
    public class OAuthUser
    {
        public OAuthUser()
        {
        }

        public OAuthUser(string id, string token, string firstName, string lastName, string email, string imgUrl)
        {
            Id = id;
            Token = token;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            ImgUrl = imgUrl;
        }

        public string Id { get; set; }

        public string Token { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string ImgUrl { get; set; }

        /// <summary>
        /// Set by neither constructor, so it stays null until assigned.
        /// </summary>
        public string ErrMsg { get; set; }
    }
}
