/*
 * Command-line entry point with two modes. "stamp" copies a PDF through a PdfStamper, and
 * BarcodeStamper.TagPdf adds codes for the given candidate and document, optionally at a named
 * location. "read" loads an image and prints the decoded QR text. Any other argument shape prints
 * usage and returns 1.
 */
using iTextSharp.text.pdf;
using QuaraNo.Common.Pdf.Barcode.Reader;
using SixLabors.ImageSharp;

namespace QuaraNo.Common.Pdf.Barcode.Example
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length is 5 or 6 && args[0] == "stamp")
      {
        var doc = new BarcodeDocument { FkDocument = uint.Parse(args[4]) };
        if (args.Length == 6)
        {
          doc.DefaultPosition = new BarcodePosition { Location = Enum.Parse<BarcodeLocation>(args[5]) };
        }

        var pdfReader = new PdfReader(args[1]);
        using (var output = File.Create(args[2]))
        {
          var stamper = new PdfStamper(pdfReader, output);
          new BarcodeStamper().TagPdf(pdfReader, stamper, doc, uint.Parse(args[3]), 1);
          // Closing the stamper writes the stamped PDF into output, so it has to run before the
          // using block disposes the file.
          stamper.Close();
        }
        return 0;
      }

      if (args.Length == 2 && args[0] == "read")
      {
        var helper = new BarcodeReaderHelper();
        using (Image image = Image.Load(args[1]))
        {
          Console.WriteLine(helper.GetQrCodeBarcodeReader().Decode(helper.CreateLuminanceSource(image))?.Text ?? "No code found.");
        }
        return 0;
      }

      Console.Error.WriteLine("usage: stamp IN.pdf OUT.pdf CANDIDATE DOCUMENT [LOCATION] | read IMAGE");
      return 1;
    }
  }
}
