/*
 * Tests BarcodeStamper.TagPdf on a two-page A4 PDF built in memory. Each stamped page is reparsed,
 * and its image placement is found by matching the cm operator in its content stream. The tests
 * check one code per page, with its side and its lower-left corner for the default and four named
 * locations. RecordingStamper captures each PNG passed to WriteImage, so its decoded text can be
 * compared page by page. A document with Tag false gets no images, and the Absolute location
 * throws.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace QuaraNo.Common.Pdf.Barcode.Tests
{
  public class BarcodeStamperTests
  {
    // The image matrix that PdfContentByte.AddImage writes: width 0 0 height left bottom cm.
    static readonly Regex ImageMatrix = new Regex(@"([\d.]+) 0 0 ([\d.]+) ([\d.]+) ([\d.]+) cm");

    public class RecordingStamper : BarcodeStamper
    {
      public List<byte[]> Images = new List<byte[]>();

      public override void WriteImage(PdfStamper stamper, MemoryStream imageStream, int page, float left, float bottom, float right, float top)
      {
        Images.Add(imageStream.ToArray());
        // Calling the base keeps the image on the page, so recording does not change the stamped
        // output.
        base.WriteImage(stamper, imageStream, page, left, bottom, right, top);
      }
    }

    /// <summary>
    /// Stamps a two-page A4 PDF and returns the image matrices found on each page.
    /// </summary>
    public static List<MatchCollection> Stamp(BarcodeDocument doc, BarcodeStamper barcodeStamper = null)
    {
      var source = new MemoryStream();
      var document = new Document(PageSize.A4);
      PdfWriter.GetInstance(document, source);
      document.Open();
      document.Add(new Paragraph("one"));
      document.NewPage();
      document.Add(new Paragraph("two"));
      document.Close();

      var stamped = new MemoryStream();
      var pdfReader = new PdfReader(source.ToArray());
      var stamper = new PdfStamper(pdfReader, stamped);
      (barcodeStamper ?? new BarcodeStamper()).TagPdf(pdfReader, stamper, doc, 7, 1);
      stamper.Close();

      var result = new PdfReader(stamped.ToArray());
      // PdfReader numbers pages from 1. Latin1 maps each content byte to one char, so the regex
      // sees the operators unchanged.
      return Enumerable.Range(1, result.NumberOfPages)
        .Select(page => ImageMatrix.Matches(Encoding.Latin1.GetString(result.GetPageContent(page))))
        .ToList();
    }

    [Theory]
    [InlineData(null, 502.88f, 749.88f)]
    [InlineData(BarcodeLocation.NorthEast, 509.96f, 728.62f)]
    [InlineData(BarcodeLocation.NorthWest, 28.35f, 728.62f)]
    [InlineData(BarcodeLocation.EastSouth, 509.96f, 56.69f)]
    [InlineData(BarcodeLocation.SouthWest, 28.35f, 56.69f)]
    public void TagPdfPutsOneTwoCentimetreCodeOnEachPageAtItsPosition(BarcodeLocation? location, float left, float bottom)
    {
      var doc = new BarcodeDocument { FkDocument = 42 };
      if (location != null)
      {
        doc.DefaultPosition = new BarcodePosition { Location = location.Value, MarginXCm = 1, MarginYCm = 2 };
      }

      var pages = Stamp(doc);

      Assert.Equal(2, pages.Count);
      foreach (MatchCollection images in pages)
      {
        float[] matrix = images.Single().Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
        // The side is 2 cm through CmToDots, 2 / 2.54 * 72 = 56.69 points. On A4 (595 by 842
        // points), NorthEast with margins of 1 and 2 cm gives left 595 - 28.35 - 56.69 = 509.96
        // and bottom 842 - 56.69 - 56.69 = 728.62. The tolerance absorbs rounding in the written
        // matrix.
        Assert.Equal(new[] { 56.69f, 56.69f, left, bottom }, matrix, (a, b) => Math.Abs(a - b) < 0.05f);
      }
    }

    [Fact]
    public void TagPdfEncodesCandidateDocumentAndPageOfEachPage()
    {
      var recorder = new RecordingStamper();

      Stamp(new BarcodeDocument { FkDocument = 42 }, recorder);

      Assert.Equal(new[] { "{\"c\":7,\"dc\":42,\"p\":1}", "{\"c\":7,\"dc\":42,\"p\":2}" }, recorder.Images.Select(BarcodeReaderTests.Decode));
    }

    [Fact]
    public void TagPdfStampsNothingWithoutTagAndThrowsForAbsolute()
    {
      Assert.All(Stamp(new BarcodeDocument { Tag = false }), images => Assert.Empty(images));

      var absolute = new BarcodeDocument { DefaultPosition = new BarcodePosition { Location = BarcodeLocation.Absolute } };
      Assert.Throws<NotImplementedException>(() => Stamp(absolute));
    }
  }
}
