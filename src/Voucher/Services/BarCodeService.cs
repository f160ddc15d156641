/*
 * Renders a text as a QR code bitmap with ZXing on Android and hands it to Xamarin.Forms as an
 * ImageSource whose stream factory encodes that bitmap to JPEG on each request.
 */
using System;
using System.IO;
using Android.Graphics;
using BasicApp.Policies.Exceptions;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace BasicApp.Voucher.Services
{
    public class BarCodeService : IBarCodeService
    {
        public ImageSource GenerateQrCode(string code, int width, int height, int margin = 0)
        {
            try
            {
                var QrCodeWriter = new BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.QR_CODE,
                    Options = new EncodingOptions() { Width = width, Height = height, Margin = margin }
                };

                var barcode = QrCodeWriter.Write(code);

                return ImageSource.FromStream(() =>
                {
                    var ms = new MemoryStream();
                    barcode.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    // Compress leaves the position at the end, so without rewinding the reader
                    // would get no bytes.
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms;
                });
            }
            catch (Exception ex)
            {
                // Only the inner message survives, and failures inside the stream lambda are not
                // caught here.
                throw new QrCodeException(ex.Message);
            }


        }
    }
}
