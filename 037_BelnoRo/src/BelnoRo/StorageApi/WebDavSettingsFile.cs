/*
 * Serializable container for a list of WebDAV settings entries; the constructor makes the list
 * start empty rather than null.
 */
namespace BelnoRo.StorageApi
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class WebDavSettingsFile
    {
        public WebDavSettingsFile()
        {
            Settings = new List<WebDavSettings>();
        }

        public List<WebDavSettings> Settings { get; set; }
    }
}
