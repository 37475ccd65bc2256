namespace BelnoRo.Logic.Data
{
    /// <summary>
    /// Checks the results of a finished cycle (AnalysisCycleFinished); stored by its Name.
    /// </summary>
    public interface ICustomValidator
    {
        string Name { get; }
        bool Validate(BatterySlot slot);
    }
}
