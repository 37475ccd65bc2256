namespace BelnoRo.Logic.Measurement
{
    public delegate void DeltaUpdatedHandler(object sender, DeltaUpdatedEventArgs args);
}
