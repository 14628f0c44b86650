/*
 * Stamps QR codes identifying candidate, document and page onto the pages of a PDF. TagPdf builds
 * one BarcodeModel per page and, when the document's Tag is set, passes it through the
 * TagPageWithBarcode overloads, which read the page size, fix a 2 cm square and place it by
 * DefaultPosition. CreateCode renders the model as a PNG in a MemoryStream, which WriteImage draws
 * onto the page's over-content layer.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace QuaraNo.Common.Pdf.Barcode
{
  public class BarcodeStamper
  {
    /// <summary>
    /// Shared by every CreateCode call; built once in the constructor.
    /// </summary>
    protected JsonSerializerSettings JsonSettings;

    public BarcodeStamper()
    {
      JsonSettings = new JsonSerializerSettings();

      // Null members are omitted, so a BarcodeModel with no FkDocument serializes without a "dc"
      // key.
      JsonSettings.NullValueHandling = NullValueHandling.Ignore;
      JsonSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
      JsonSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;

      JsonSettings.ContractResolver = new DefaultContractResolver();

      JsonSettings.Converters.Add(new StringEnumConverter()
      {
        NamingStrategy = new DefaultNamingStrategy(),
        AllowIntegerValues = true
      });
    }

    public virtual void TagPdf(PdfReader pdfReader, PdfStamper stamper, BarcodeDocument doc, uint candidate, uint docCount)
    {
      int numberOfPages = pdfReader.NumberOfPages;
      // Pages are 1-based in iTextSharp, hence page = i + 1 below.
      for (int i = 0; i < numberOfPages; i++)
      {
        int page = i + 1;
        var currentBarcode = new BarcodeModel { Candidate = candidate, Page = page, FkDocument = doc.FkDocument };

        using (MemoryStream ms = new MemoryStream())
        {
          // Documents with Tag false get no code on any page.
          if (doc.Tag)
          {
            TagPageWithBarcode(ms, pdfReader, stamper, currentBarcode, page, doc);
          }
        }
      }
    }

    public virtual void TagPageWithBarcode(MemoryStream ms, PdfReader pdfReader, PdfStamper stamper, BarcodeModel currentBarcode, int pageNumber, BarcodeDocument doc)
    {
      Rectangle pageSize = pdfReader.GetPageSize(pageNumber);
      // Every code is drawn as a 2 cm square, whatever the page size.
      float barcodeDimension = ConvertExtension.CmToDots(2);

      TagPageWithBarcode(ms, stamper, pageSize, barcodeDimension, currentBarcode, pageNumber, doc);
    }

    public virtual void TagPageWithBarcode(MemoryStream ms, PdfStamper stamper, Rectangle pageSize, float barcodeDimension, BarcodeModel currentBarcode, int page, BarcodeDocument doc)
    {
      CreateCode(ms, currentBarcode);

      float left = 0;
      float right = 0;
      float top = 0;
      float bottom = 0;

      // Without a DefaultPosition the default margins of 1.25 cm and the NorthEast corner apply.
      BarcodePosition position = doc.DefaultPosition ?? new BarcodePosition();
      BarcodeLocation location = doc.DefaultPosition?.Location ?? BarcodeLocation.NorthEast;

      switch (location)
      {
        case BarcodeLocation.NorthEast:
          // With default margins the square spans from width minus 3.25 cm to width minus 1.25 cm,
          // converted to dots; a null margin makes the cast throw InvalidOperationException.
          left = pageSize.Width - ((float)position.MarginXCm).CmToDots() - barcodeDimension;
          bottom = pageSize.Height - ((float)position.MarginYCm).CmToDots() - barcodeDimension;
          right = pageSize.Width - ((float)position.MarginXCm).CmToDots();
          top = pageSize.Height - ((float)position.MarginYCm).CmToDots();
          break;
        case BarcodeLocation.NorthWest:
          left = ((float)position.MarginXCm).CmToDots();
          bottom = pageSize.Height - ((float)position.MarginYCm).CmToDots() - barcodeDimension;
          right = ((float)position.MarginXCm).CmToDots() + barcodeDimension;
          top = pageSize.Height - ((float)position.MarginYCm).CmToDots();
          break;
        // EastSouth is the bottom-right corner: inset from the right edge and from the bottom.
        case BarcodeLocation.EastSouth:
          left = pageSize.Width - ((float)position.MarginXCm).CmToDots() - barcodeDimension;
          bottom = ((float)position.MarginYCm).CmToDots();
          right = left + barcodeDimension;
          top = bottom + barcodeDimension;
          break;
        case BarcodeLocation.SouthWest:
          left = ((float)position.MarginXCm).CmToDots();
          bottom = ((float)position.MarginYCm).CmToDots();
          right = left + barcodeDimension;
          top = bottom + barcodeDimension;
          break;
        case BarcodeLocation.Absolute:
          throw new NotImplementedException();
        // An undefined enum value keeps all edges at 0, giving a zero-size image at the page
        // origin.
        default:
          break;
      }

      WriteImage(stamper, ms, page, left, bottom, right, top);
    }

    public virtual void WriteImage(PdfStamper stamper, MemoryStream imageStream, int page, float left, float bottom, float right, float top)
    {
      iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(imageStream.ToArray());

      PdfContentByte overContent = stamper.GetOverContent(page);

      // The matrix scales the 500-pixel PNG to the rectangle's width and height and moves it to
      // the lower-left corner.
      overContent.AddImage(image, right - left, 0, 0, top - bottom, left, bottom);
    }

    /// <summary>
    /// Accepts either a ready string or any object to serialize, and returns the pixel size ZXing
    /// produced.
    /// </summary>
    public virtual (int Width, int Height) CreateCode(MemoryStream stream, object model)
    {
      int width = 500;
      int height = 500;
      string stringToEncode;

      if (model is string)
      {
        stringToEncode = (string)model;
      }
      else
      {
        // Example: Candidate 7, Page 2 and no FkDocument become {"c":7,"p":2}.
        stringToEncode = JsonConvert.SerializeObject(model, JsonSettings);
      }

      var qrCodeWriter = new BarcodeWriterPixelData
      {
        Format = BarcodeFormat.QR_CODE,

        Options = new QrCodeEncodingOptions
        {
          DisableECI = true,
          CharacterSet = "UTF-8",
          Width = width,
          Height = height
        },
      };

      ZXing.Rendering.PixelData pixelData = qrCodeWriter.Write(stringToEncode);

      // creating the bitmap image by the pixel data and returning
      // from here

      using (SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32> image =
        SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Rgba32>(
          pixelData.Pixels, pixelData.Width, pixelData.Height
        ))
      {
        image.Save(stream, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
        // Rewinds so the PNG can be read from its first byte; WriteImage uses ToArray, which
        // ignores the position.
        stream.Position = 0;
      }

      return (pixelData.Width, pixelData.Height);
    }
  }
}
