/*
 * Prepares pictures for the face engine. readFromFile decodes a file's bytes into a Bitmap, and
 * ScaleImage redraws an image into a new 24-bit bitmap of a given size. ReadBMP turns any image
 * into an ImageInfo whose imgData is unmanaged memory from MemoryUtil.Malloc, holding rows of
 * width*3 bytes with no padding. Each method logs its exception through ExceptionHelper and gives
 * back null instead of throwing; ScaleImage gives back the input image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CynoNia.Model.Wins;
using EvraVia.Model.FaceEntity;
using EvraVia.SDK.FaceSDKModels;

namespace EvraVia.Util.FaceUtils
{
    /// <summary>
    /// Images for the face engine: read from a file, scale, and copy out as a packed
    /// RGB24 (B8G8R8) buffer.
    /// </summary>
    public static class ImageUtil
    {
        #region Image
        /// <summary>
        /// Reads an image file into memory (the file is not kept open); null when it can't be read.
        /// </summary>
        public static Image readFromFile(string sImagePath)
        {
            try
            {
                // A missing path is answered with null here, before ReadAllBytes could throw and
                // be logged as an exception.
                if (string.IsNullOrEmpty(sImagePath) || !File.Exists(sImagePath))
                {
                    return null;
                }
                byte[] arrImageBytes = File.ReadAllBytes(sImagePath);
                using (MemoryStream objStream = new MemoryStream(arrImageBytes))
                {
                    return new Bitmap(objStream);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// A copy of objImage drawn at nDstWidth x nDstHeight.
        /// </summary>
        public static Image ScaleImage(Image objImage, int nDstWidth, int nDstHeight)
        {
            try
            {
                // On a null image, or a zero or negative size, the input comes back unchanged, so
                // the caller may get the same instance it passed in rather than a copy.
                if (objImage == null || nDstWidth <= 0 || nDstHeight <= 0)
                {
                    return objImage;
                }
                Bitmap objDstBitmap = new Bitmap(nDstWidth, nDstHeight, PixelFormat.Format24bppRgb);
                using (Graphics objGraphics = Graphics.FromImage(objDstBitmap))
                {
                    // The whole source rectangle is stretched into the destination, so the aspect
                    // ratio is not kept: 640x480 scaled to 100x100 is squeezed to a square.
                    objGraphics.DrawImage(objImage, new Rectangle(0, 0, nDstWidth, nDstHeight), new Rectangle(0, 0, objImage.Width, objImage.Height), GraphicsUnit.Pixel);
                }
                return objDstBitmap;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objImage;
        }

        /// <summary>
        /// Copies the pixels of objImage, rows packed without padding, into unmanaged memory
        /// (free imgData with MemoryUtil.Free); null on failure.
        /// </summary>
        public static ImageInfo ReadBMP(Image objImage)
        {
            try
            {
                if (objImage == null)
                {
                    return null;
                }
                int nWidth = objImage.Width;
                int nHeight = objImage.Height;
                Bitmap objBitmap = objImage as Bitmap;
                bool bIsOwnCopy = false;
                // Only a Bitmap already in Format24bppRgb is read in place. Any other image, such
                // as a 32-bit PNG, is first drawn onto a new 24-bit bitmap, which the finally
                // block disposes because this method made it.
                if (objBitmap == null || objBitmap.PixelFormat != PixelFormat.Format24bppRgb)
                {
                    objBitmap = new Bitmap(nWidth, nHeight, PixelFormat.Format24bppRgb);
                    using (Graphics objGraphics = Graphics.FromImage(objBitmap))
                    {
                        objGraphics.DrawImage(objImage, new Rectangle(0, 0, nWidth, nHeight));
                    }
                    bIsOwnCopy = true;
                }

                // GDI+ stores 24bppRgb pixels as blue, green, red bytes, the B8G8R8 order named in
                // the format below.
                int nRowLength = nWidth * 3;
                byte[] arrPixels = new byte[nRowLength * nHeight];
                BitmapData objData = objBitmap.LockBits(new Rectangle(0, 0, nWidth, nHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    // Stride is the row length padded to a multiple of 4: for width 101 a row has
                    // 303 pixel bytes but a stride of 304. Each row is copied whole and only its
                    // first nRowLength bytes are kept, which drops the padding; Math.Abs and Scan0
                    // + nRow * Stride also walk bitmaps stored bottom-up, whose stride is
                    // negative.
                    byte[] arrRow = new byte[Math.Abs(objData.Stride)];
                    for (int nRow = 0; nRow < nHeight; nRow++)
                    {
                        MemoryUtil.Copy(objData.Scan0 + nRow * objData.Stride, arrRow, 0, arrRow.Length);
                        Array.Copy(arrRow, 0, arrPixels, nRow * nRowLength, nRowLength);
                    }
                }
                finally
                {
                    objBitmap.UnlockBits(objData);
                    if (bIsOwnCopy)
                    {
                        objBitmap.Dispose();
                    }
                }

                ImageInfo objImageInfo = new ImageInfo();
                objImageInfo.width = nWidth;
                objImageInfo.height = nHeight;
                objImageInfo.format = ASF_ImagePixelFormat.ASVL_PAF_RGB24_B8G8R8;
                // The packed array is copied once more into unmanaged memory because the engine
                // calls take the pixels as an IntPtr.
                objImageInfo.imgData = MemoryUtil.Malloc(arrPixels.Length);
                MemoryUtil.Copy(arrPixels, 0, objImageInfo.imgData, arrPixels.Length);
                return objImageInfo;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        #endregion
    }
}
