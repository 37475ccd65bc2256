namespace BelnoRo.Logic.Data
{
    /// <summary>
    /// Tolerances the operator changes for a generated profile (see the Generate methods of the
    /// parameter classes).
    /// </summary>
    public interface IToleranceModification
    {
        int BatteryCooldownPeriod { get; }
        float CapacityTolerance { get; }
        float ChargerVoltageTolerance { get; }
        float Impedance { get; }
    }
}
