using Newtonsoft.Json;

namespace QuaraNo.Common.Pdf.Barcode
{
  /// <summary>
  /// Prop's are serialized with an short version to minimize the size of the QR code
  /// </summary>
  public class BarcodeModel
  {
    /// <summary>
    /// Null values are left out of the JSON by the stamper's settings, so the code only carries set
    /// fields.
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public uint? Candidate { get; set; }

    [JsonProperty(PropertyName = "dc")]
    public uint? FkDocument { get; set; }

    /// <summary>
    /// One-based page number, matching the PDF reader's page indexing.
    /// </summary>
    [JsonProperty(PropertyName = "p")]
    public int? Page { get; set; }
  }
}
