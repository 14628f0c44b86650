namespace QuaraNo.Common.Pdf.Barcode
{
  public static class ConvertExtension
  {
    /// <summary>
    /// Centimetres to PDF points: 72 points to the inch, 2.54 cm to the inch.
    /// </summary>
    public static float CmToDots(this float cm)
    {
      return cm / 2.54f * 72f;
    }
  }
}
