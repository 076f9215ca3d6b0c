/*
 * Groups a pointer to image data with its width, height and integer format code.
 */
using System;
namespace EvraVia.Model.FaceEntity
{
    public class ImageInfo
    {
        public IntPtr imgData { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int format { get; set; }
    }
}
