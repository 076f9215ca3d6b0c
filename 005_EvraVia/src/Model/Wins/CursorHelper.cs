using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CynoNia.Model.Wins;

namespace EvraVia.Model.Wins
{
    /// <summary>
    /// Mouse cursors made from image files.
    /// </summary>
    public static class CursorHelper
    {
        /// <summary>
        /// Builds a cursor from a PNG file; the point (nHotSpotX, nHotSpotY) of the image is the
        /// click point. Null when the file cannot be read.
        /// </summary>
        public static Cursor ReplaceToPathCursor(string sImagePath, int nHotSpotX, int nHotSpotY)
        {
            Cursor objCursor = null;
            try
            {
                byte[] byteImage = File.ReadAllBytes(sImagePath);
                BitmapDecoder objDecoder = BitmapDecoder.Create(new MemoryStream(byteImage), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                int nWidth = objDecoder.Frames[0].PixelWidth;
                int nHeight = objDecoder.Frames[0].PixelHeight;

                // A .cur file holding one PNG image: 6 byte header, one 16 byte entry, the image.
                MemoryStream objCurStream = new MemoryStream();
                BinaryWriter objWriter = new BinaryWriter(objCurStream);
                objWriter.Write((ushort)0);
                objWriter.Write((ushort)2);
                objWriter.Write((ushort)1);
                objWriter.Write((byte)(nWidth >= 256 ? 0 : nWidth));
                objWriter.Write((byte)(nHeight >= 256 ? 0 : nHeight));
                objWriter.Write((byte)0);
                objWriter.Write((byte)0);
                objWriter.Write((ushort)nHotSpotX);
                objWriter.Write((ushort)nHotSpotY);
                objWriter.Write(byteImage.Length);
                objWriter.Write(22);
                objWriter.Write(byteImage);
                objWriter.Flush();
                objCurStream.Position = 0;
                objCursor = new Cursor(objCurStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objCursor;
        }
    }
}
