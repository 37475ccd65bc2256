using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.UI
{
    /// <summary>
    /// The most recently opened files, newest first, at most <c>maximum</c> of them. It is stored
    /// as one string, the paths separated by '|' (a character no path may hold).
    /// </summary>
    internal class RecentFileList
    {
        private const char Separator = '|';
        private readonly int _maximum;
        private readonly List<string> _files;

        public event Action<RecentFileList> Changed;

        public RecentFileList(int maximum, string serialized)
        {
            _maximum = Math.Max(0, maximum);
            _files = (serialized ?? "").Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries)
                .Distinct(StringComparer.OrdinalIgnoreCase).Take(_maximum).ToList();
        }

        public IEnumerable<string> FileList => _files.ToArray();

        /// <summary>
        /// Puts the path at the top; a path already listed moves up instead of standing twice.
        /// </summary>
        public void AddFilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            _files.RemoveAll(f => string.Equals(f, path, StringComparison.OrdinalIgnoreCase));
            _files.Insert(0, path);
            if (_files.Count > _maximum)
                _files.RemoveRange(_maximum, _files.Count - _maximum);
            Changed?.Invoke(this);
        }

        public override string ToString() => string.Join(Separator.ToString(), _files);
    }
}
