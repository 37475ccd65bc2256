/*
 * Contract for register sets exposing a tag format, storage allocation and sub-sets.
 */
namespace BelnoRo.BMS.Briletec.RegisterSets
{
  internal interface IDynamicRegisterSet : IRegisterSet
  {
    string DynamicTagFormat { get; }

    void CreateStorageArray(int count);

    IRegisterSet[] DynamicRegisterSets { get; }
  }
}
