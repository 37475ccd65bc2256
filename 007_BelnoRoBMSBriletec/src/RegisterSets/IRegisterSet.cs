namespace BelnoRo.BMS.Briletec.RegisterSets
{
  /// <summary>
  /// A set of registers read by the RegisterWalker and exported by the Exporter, which find the
  /// registers in its fields.
  /// </summary>
  public interface IRegisterSet
  {
  }
}
