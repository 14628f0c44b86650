/*
 * Tests that QR codes from BarcodeStamper.CreateCode decode back to their content through
 * BarcodeReaderHelper's luminance source and QR reader. The tests cover the compact JSON of a
 * BarcodeModel, omitted null fields, plain strings, a grey pixel format, and a blank image that
 * yields no result.
 */
using Newtonsoft.Json;
using QuaraNo.Common.Pdf.Barcode.Reader;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace QuaraNo.Common.Pdf.Barcode.Tests
{
  public class BarcodeReaderTests
  {
    /// <summary>
    /// Decodes a PNG as the library reads a page image; null when it holds no code.
    /// </summary>
    public static string Decode(byte[] png)
    {
      using (Image<Rgba32> image = Image.Load<Rgba32>(png))
      {
        var helper = new BarcodeReaderHelper();
        return helper.GetQrCodeBarcodeReader().Decode(helper.CreateLuminanceSource(image))?.Text;
      }
    }

    static byte[] CreateCode(object model)
    {
      var stream = new MemoryStream();
      // CreateCode writes the PNG into the stream and returns its pixel size. ToArray copies the
      // whole buffer whatever the stream position, so no rewind is needed before Identify.
      var (width, height) = new BarcodeStamper().CreateCode(stream, model);
      IImageInfo png = Image.Identify(stream.ToArray());
      Assert.Equal((png.Width, png.Height), (width, height));
      return stream.ToArray();
    }

    [Fact]
    public void ModelRoundTripsThroughCompactJson()
    {
      string text = Decode(CreateCode(new BarcodeModel { Candidate = 7, FkDocument = 42, Page = 3 }));

      // The expected text fixes both the short property names c, dc and p and their order, and it
      // shows that the numbers are written as JSON numbers.
      Assert.Equal("{\"c\":7,\"dc\":42,\"p\":3}", text);
      var model = JsonConvert.DeserializeObject<BarcodeModel>(text);
      Assert.Equal((7u, 42u, 3), (model.Candidate.Value, model.FkDocument.Value, model.Page.Value));
    }

    [Fact]
    public void NullFieldsAreLeftOutAndStringsEncodedAsTheyAre()
    {
      Assert.Equal("{\"p\":1}", Decode(CreateCode(new BarcodeModel { Page = 1 })));
      Assert.Equal("c:7 p:1", Decode(CreateCode("c:7 p:1")));
    }

    [Fact]
    public void AnyPixelFormatDecodesAndAnImageWithoutCodeGivesNull()
    {
      var helper = new BarcodeReaderHelper();
      // CloneAs<L8> gives a single-channel grey image, so the luminance source must convert from a
      // pixel type other than Rgba32.
      using (Image grey = Image.Load<Rgba32>(CreateCode("grey")).CloneAs<L8>())
      {
        Assert.Equal("grey", helper.GetQrCodeBarcodeReader().Decode(helper.CreateLuminanceSource(grey))?.Text);
      }

      using (var blank = new Image<Rgba32>(300, 300, Color.White))
      {
        Assert.Null(helper.GetQrCodeBarcodeReader().Decode(helper.CreateLuminanceSource(blank)));
      }
    }
  }
}
