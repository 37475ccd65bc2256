namespace BelnoRo.BMS.Briletec
{
  /// <summary>
  /// Defines the list of supported BMS chips per device class.
  /// </summary>
  public enum EBMSChip
  {
    // ReSharper disable once InconsistentNaming
    Briletec
  }
}
