using CynoNia.Model.Wins;
using QRCoder;
using System;
using System.Drawing;

namespace EvraVia.Views.AddDevice.AddDevToWiFi
{
    /// <summary>
    /// Draws QR code images (Wi-Fi setup codes shown to the camera), through the QRCoder package.
    /// </summary>
    public static class QRCodeHelper
    {
        #region Fields

        /// <summary>
        /// Pixels per QR module.
        /// </summary>
        private const int _nPixelsPerModule = 10;

        #endregion

        #region Methods

        /// <summary>
        /// Encodes the text as a QR code bitmap; null when it can't be drawn.
        /// </summary>
        public static Bitmap CreateQRimg(string sQRContext)
        {
            Bitmap objQrCodeBitmap = null;
            try
            {
                using (QRCodeGenerator objGenerator = new QRCodeGenerator())
                using (QRCodeData objQrCodeData = objGenerator.CreateQrCode(sQRContext ?? string.Empty, QRCodeGenerator.ECCLevel.M))
                using (QRCode objQrCode = new QRCode(objQrCodeData))
                {
                    objQrCodeBitmap = objQrCode.GetGraphic(_nPixelsPerModule);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objQrCodeBitmap;
        }

        #endregion
    }
}
