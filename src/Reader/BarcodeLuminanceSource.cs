using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;

namespace QuaraNo.Common.Pdf.Barcode.Reader
{
  /// <summary>
  /// ZXing luminance source over an ImageSharp image: one grey byte per pixel.
  /// </summary>
  public class BarcodeLuminanceSource<TPixel> : BaseLuminanceSource where TPixel : unmanaged, IPixel<TPixel>
  {
    public BarcodeLuminanceSource(Image<TPixel> image) : base(image.Width, image.Height)
    {
      Rgba32 pixel = default;
      for (int y = 0; y < image.Height; y++)
      {
        for (int x = 0; x < image.Width; x++)
        {
          image[x, y].ToRgba32(ref pixel);
          // ITU-R BT.601 weights.
          luminances[y * image.Width + x] = (byte)((pixel.R * 299 + pixel.G * 587 + pixel.B * 114) / 1000);
        }
      }
    }

    protected BarcodeLuminanceSource(byte[] luminances, int width, int height) : base(luminances, width, height)
    {
    }

    /// <summary>
    /// Used by ZXing for the rotated and cropped copies that AutoRotate and TryHarder make.
    /// </summary>
    protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
    {
      return new BarcodeLuminanceSource<TPixel>(newLuminances, width, height);
    }
  }
}
