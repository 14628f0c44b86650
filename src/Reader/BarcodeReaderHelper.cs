using SixLabors.ImageSharp.PixelFormats;
using ZXing;

namespace QuaraNo.Common.Pdf.Barcode.Reader
{
  public class BarcodeReaderHelper
  {
    public virtual BarcodeReaderGeneric GetQrCodeBarcodeReader()
    {
      // TryHarder and auto-rotation help with scanned, skewed pages; PureBarcode off allows the
      // code anywhere in the image.
      return new BarcodeReaderGeneric
      {
        AutoRotate = true,
        Options =
        {
          TryHarder = true,
          PureBarcode = false,
          PossibleFormats = new List<BarcodeFormat>
          {
            BarcodeFormat.QR_CODE
          }
        }
      };
    }

    public virtual BaseLuminanceSource CreateLuminanceSource(SixLabors.ImageSharp.Image image)
    {
      // Converts any pixel format to Rgba32 first; the luminance source copies the pixels, so the
      // clone is disposed here.
      using (var clone = image.CloneAs<Rgba32>())
      {
        return new BarcodeLuminanceSource<Rgba32>(clone);
      }
    }

    /// <summary>
    /// Uses the image directly without a copy, so it must stay alive while decoding.
    /// </summary>
    public virtual BaseLuminanceSource CreateLuminanceSource(SixLabors.ImageSharp.Image<Rgba32> image)
    {
      return new BarcodeLuminanceSource<Rgba32>(image);
    }
  }
}
