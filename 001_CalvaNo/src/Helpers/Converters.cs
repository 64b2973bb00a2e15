/*
 * Value converters for XAML bindings: inverting a bool, collapsing grid rows to height 0, turning
 * image names into storage URLs or local file paths, reporting whether a string has content, and
 * naming an announcement's publish code. Each holds no state, and all but InverseBoolConverter
 * convert one way only and throw on ConvertBack.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws on null or a non-bool, so the bound property must be a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverting undoes itself, so two-way bindings work: a false written back from the
            // view stores true.
            return !(bool)value;
        }
    }

    /// <summary>
    /// Collapses a grid row when the bound bool equals the parameter (the resource true or false).
    /// </summary>
    public class GridHeightZeroIfBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides are unboxed as bool, so the parameter must be a bool resource rather than
            // the text "True"; value false with parameter false gives height 0, value true with
            // parameter false gives Auto.
            return (bool)value == (bool)parameter ? new GridLength(0) : GridLength.Auto;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class GridHeightZeroIfFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike the converter above, null or a non-bool counts as false and collapses the
            // row, so null gives GridLength(0).
            return value is bool b && b ? GridLength.Auto : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Turns an image name into its storage URL; the parameter is 1 for a profile picture and 2
    /// for an announcement image.
    /// </summary>
    public class ImgURLConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imgNm = value as string;
            // Null, non-string and empty names all give null, so no image source is set.
            if (string.IsNullOrEmpty(imgNm))
                return null;

            // Convert.ToByte takes a boxed number or a numeric string such as "2"; any other
            // value, 1 included, picks the profile picture base, and a null parameter converts to
            // 0 and picks it too.
            var baseURL = System.Convert.ToByte(parameter) == 2 ? Settings.StorageAnnouncementImgBaseURL : Settings.StorageProfPicBaseURL;
            // Plain concatenation with nothing inserted between, so the base URL has to end in its
            // own separator.
            return baseURL + imgNm;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class VisibleIfHasContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not strings count as empty, so a number bound here gives false.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Announcement PublishCode: 0 draft, 1 scheduled, 2 published.
    /// </summary>
    public class AnnouncementPublishStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 takes any boxed integer or numeric string; null gives 0 and so reads
            // as Draft, while a non-numeric string throws.
            switch (System.Convert.ToInt32(value))
            {
                case 0:
                    return "Draft";
                case 1:
                    return "Scheduled";
                case 2:
                    return "Published";
                default:
                    // Unknown codes show as their own text, so 5 shows "5".
                    return value?.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Full path of an image saved in the app data folder (see ImageRepository.SaveToLocalImgAsync).
    /// </summary>
    public class FullFileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imgNm = value as string;
            if (string.IsNullOrEmpty(imgNm))
                return null;

            // Joins the name onto the app data folder, so "a.jpg" becomes that folder's path plus
            // "a.jpg"; whether the file exists is not checked.
            return Path.Combine(FileSystem.AppDataDirectory, imgNm);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
