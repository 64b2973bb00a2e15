using CalvaNo.Helpers;

namespace CalvaNo.Models
{
    /// <summary>
    /// A snapshot, taken when constructed, of the member's current profile picture.
    /// </summary>
    public class ProfileImg
    {
        public ProfileImg()
        {
            ImgNm = Settings.ImgName;
            HasImg = !string.IsNullOrEmpty(ImgNm) && ImgNm != Settings.StorageDefaultProfPic;
        }

        /// <summary>
        /// the blob name of the picture
        /// </summary>
        public string ImgNm { get; }

        /// <summary>
        /// true when the member has an uploaded picture other than the default one
        /// </summary>
        public bool HasImg { get; }
    }
}
