/*
 * Chooses which page corner gets the code and how far it sits inset, in centimetres, from both
 * edges.
 */
namespace QuaraNo.Common.Pdf.Barcode
{
  public enum BarcodeLocation
  {
    NorthEast,
    /// <summary>
    /// Bottom-right corner.
    /// </summary>
    EastSouth,
    SouthWest,
    NorthWest,
    Absolute
  }
  public class BarcodePosition
  {
    public BarcodeLocation Location { get; set; }
    public float? MarginXCm { get; set; } = 1.25f;
    public float? MarginYCm { get; set; } = 1.25f;
    public float? X { get; set; }
    public float? Y { get; set; }
  }
}
