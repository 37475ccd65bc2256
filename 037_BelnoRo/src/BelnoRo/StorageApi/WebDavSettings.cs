/*
 * Serializable WebDAV settings type that adds nothing to the base settings.
 */
namespace BelnoRo.StorageApi
{
    using System;

    [Serializable]
    public class WebDavSettings : StorageSettingsBase
    {
    }
}
