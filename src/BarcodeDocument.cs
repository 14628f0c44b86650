/*
 * Describes one PDF to stamp: Tag, true by default, enables stamping; FkDocument goes into every
 * page's code; DefaultPosition sets its corner.
 */
namespace QuaraNo.Common.Pdf.Barcode
{
  public class BarcodeDocument
  {
    public string Name { get; set; }
    public int Order { get; set; }
    public string Path { get; set; }
    public int Version { get; set; }
    public DateTime ReleaseOn { get; set; }
    public bool DoubleSided { get; set; }
    public uint? FkDocument { get; set; }
    public bool Tag { get; set; } = true;
    public BarcodePosition DefaultPosition { get; set; }
  }
}
