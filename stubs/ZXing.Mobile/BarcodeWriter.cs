// Stand-in for ZXing.Net.Mobile on Android (not served): a barcode writer to an Android-style Bitmap, drawn and encoded with SkiaSharp.
using System.IO;
using SkiaSharp;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
    /// <summary>
    /// Paints each barcode module as one black or white pixel of an SKBitmap, and wraps it in a
    /// Bitmap whose Compress encodes it as JPEG or PNG.
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Android.Graphics.Bitmap>
    {
        public BarcodeWriter() => Renderer = new BitmapRenderer();
    }

    public class BitmapRenderer : IBarcodeRenderer<Android.Graphics.Bitmap>
    {
        public Android.Graphics.Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Android.Graphics.Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = new SKBitmap(matrix.Width, matrix.Height);
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
            return new Android.Graphics.Bitmap(bitmap);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat { Jpeg, Png }

        public Bitmap(SKBitmap pixels) => Pixels = pixels;

        public SKBitmap Pixels { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality))
                data.SaveTo(stream);
            return true;
        }
    }
}
