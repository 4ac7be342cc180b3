/*
 * Identifies an image format by comparing the first bytes of a buffer with fixed signatures, then
 * turns the resulting enum value into a MIME type string. The checks run in a fixed order and the
 * first match wins. GetImageFormat's result feeds GetMimeFromFormat, which yields an empty string
 * for Unknown.
 */
using System;
using System.Linq;
using System.Text;

namespace ZalreLia.Helpers
{
    public static class ImageFormatHelpers
    {

        /// <summary>
        /// Take yields fewer bytes than the signature when the buffer is short, so SequenceEqual
        /// simply fails instead of throwing, and an empty array falls through to Unknown. A null
        /// array throws from Take.
        /// </summary>
        public static ImageFormat GetImageFormat(byte[] bytes)
        {
            // BMP: 42-4D, ASCII - "BM"
            var bmp = Encoding.ASCII.GetBytes("BM");
            // GIF: 47-49-46, ASCII - "GIF"
            var gif = Encoding.ASCII.GetBytes("GIF");
            // PNG: 89-50-4E-47, Hex - \211 P N G
            var png = new byte[] { 137, 80, 78, 71 };
            // TIFF: 49-49-2A, ASCII - "II*"
            var tiff1 = new byte[] { 73, 73, 42 };
            // TIFF: 4D-4D-2A, ASCII - "MM*"
            var tiff2 = new byte[] { 77, 77, 42 };
            // JPEG: FF-D8-FF-E0, Unicode - "ÿØÿà"
            var jpeg = new byte[] { 255, 216, 255, 224 };
            // JPEG: FF-D8-FF-E1, Unicode - "ÿØÿá"
            var jpeg2 = new byte[] { 255, 216, 255, 225 };

            if (bmp.SequenceEqual(bytes.Take(bmp.Length)))
                return ImageFormat.Bmp;

            if (gif.SequenceEqual(bytes.Take(gif.Length)))
                return ImageFormat.Gif;

            if (png.SequenceEqual(bytes.Take(png.Length)))
                return ImageFormat.Png;

            if (tiff1.SequenceEqual(bytes.Take(tiff1.Length)))
                return ImageFormat.Tiff;

            if (tiff2.SequenceEqual(bytes.Take(tiff2.Length)))
                return ImageFormat.Tiff;

            // JPEG data is recognised only when its fourth byte is E0 or E1; other JPEG markers in
            // that position return Unknown.
            if (jpeg.SequenceEqual(bytes.Take(jpeg.Length)))
                return ImageFormat.Jpeg;

            if (jpeg2.SequenceEqual(bytes.Take(jpeg2.Length)))
                return ImageFormat.Jpeg;

            return ImageFormat.Unknown;
        }

        public static string GetMimeFromFormat(ImageFormat format)
        {

            switch(format)
            {
                case ImageFormat.Bmp:
                    return "image/bmp";                    
                case ImageFormat.Gif:
                    return "image/gif";                   
                case ImageFormat.Jpeg:
                    return "image/jpeg";                   
                case ImageFormat.Png:
                    return "image/png";                   
                case ImageFormat.Tiff:
                    return "image/tiff";                    
                // Unknown, and any value not listed above, gives an empty string rather than a
                // generic type, so callers must check for it.
                default:
                    return string.Empty;
            }

        }


        public enum ImageFormat
        {
            Bmp,
            Jpeg,
            Gif,
            Tiff,
            Png,
            Unknown
        }

    }
}
