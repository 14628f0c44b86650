/*
 * Holds a name together with a list of BarcodeDocument entries.
 */
namespace QuaraNo.Common.Pdf.Barcode
{
  public class BarcodeDocumentContainer
  {
    public string Name { get; set; }
    public List<BarcodeDocument> Documents { get; set; }
  }
}
