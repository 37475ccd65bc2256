namespace BelnoRo.Logic.Preferences
{
    /// <summary>
    /// How the profile of a new measurement is chosen; stored by its number
    /// (ApplicationSettings.ProfileSelectionTypeIndex).
    /// </summary>
    public enum ProfileSelectionType
    {
        StandardTest,
        BySerialOrBarcode,
        ByVoltageAndCapacity
    }
}
