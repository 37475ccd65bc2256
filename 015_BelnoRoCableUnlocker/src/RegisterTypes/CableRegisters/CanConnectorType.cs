namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The battery connector the cable has detected; each type has its own battery interface.
    /// </summary>
    public enum CanConnectorType : ushort
    {
        ConnectorType_NotConnected = 0,
        ConnectorType_BoschClassic = 1,
        ConnectorType_BoschActive = 2,
        ConnectorType_FENRETO = 3
    }
}
