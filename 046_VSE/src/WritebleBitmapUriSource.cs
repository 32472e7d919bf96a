/*
 * Item model for the startup dialog's list boxes. Each entry pairs a thumbnail image with the Uri
 * of the file it stands for, both stored as dependency properties so templates can bind to them. A
 * one-way converter turns such a Uri into a bare file name for display.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace VSE
{
    //imagesource example , uri works
    public class WriteableBitmapUriSource : DependencyObject
    {
        public WriteableBitmapUriSource () { }

        public WriteableBitmapUriSource(WriteableBitmap bit, Uri u) 
        {
            writeablebitmap = bit;
            uri= u;
        }

        /// <summary>
        /// Registered with type ImageSource, so a BitmapImage like those from MakeUnlockedIcon is
        /// accepted despite the property name; the default is null.
        /// </summary>
        public static readonly DependencyProperty writeablebitmapProperty =
            DependencyProperty.Register("writeablebitmap",
            typeof(ImageSource),
            typeof(WriteableBitmapUriSource),
            new UIPropertyMetadata(null));

        public ImageSource writeablebitmap
        {
            get { return (ImageSource)GetValue(writeablebitmapProperty); }
            set { SetValue(writeablebitmapProperty, value); }
        }

        
        public static readonly DependencyProperty uriProperty =
            DependencyProperty.Register("uri",
            typeof(Uri),
            typeof(WriteableBitmapUriSource),
            new UIPropertyMetadata(null));

        public Uri uri
        {
            get { return (Uri)GetValue(uriProperty); }
            set { SetValue(uriProperty, value); }
        }
    }

    /// <summary>
    /// Provides connection between binding and the TextBlock
    /// </summary>
    public class UriSourceToJustFileNameConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns the file name without folder or extension; for example, a Uri for C:\Sets\Studio
        /// A.lsproj shows as Studio A. Any value that is not a Uri, including null or UnsetValue,
        /// gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != DependencyProperty.UnsetValue &&
                    value is Uri )
            {
                return System.IO.Path.GetFileNameWithoutExtension(((Uri)value).LocalPath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Conversion is one-way only: converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
