namespace BelnoRo.Logic
{
    /// <summary>
    /// Application wide actions that GlobalEventManager hands to the callbacks registered for them.
    /// </summary>
    public enum ActionEvents
    {
        SettingsChanged,
        ProgramInAdministratorMode,
        UpdateChanged,
        UpdateUserPermissions
    }
}
