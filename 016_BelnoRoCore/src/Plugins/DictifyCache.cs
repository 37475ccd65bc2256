using System.Collections.Generic;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Output generators already found per plugin GUID, kept for the time one table or report is
    /// built, so each GUID is searched among the plugins once.
    /// </summary>
    public class DictifyCache : Dictionary<string, IDictifyableOutput>
    {
    }
}
