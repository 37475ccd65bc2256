using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.Core.Logging
{
    /// <summary>
    /// The lowest level logged per source; every Source value starts at Info.
    /// </summary>
    public class LogFilter
    {
        public Dictionary<Source, Level> Filter { get; } =
            Enum.GetValues(typeof(Source)).Cast<Source>().Distinct().ToDictionary(s => s, s => Level.Info);

        public void SetSourceLevel(Source source, Level level)
        {
            Filter[source] = level;
        }
    }
}
