/*
 * Holds a set of distinct T values kept in sort order by a SortedList that uses each item as its
 * own key, and saves or loads them as XML through the Items property. Members that read or change
 * the list take _mutex. StaticLoad builds an instance for a file path with a ".bak" backup path
 * and loads it, falling back to the backup on malformed XML. Save copies the file to the backup
 * before writing and copies it back if writing throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Logic
{
    [Serializable]
    public class SerializableSortedList<T>
    {
        #region Fields

        private string _path;
        private readonly string _backupPath;
        /// <summary>
        /// Each item is both key and value. T must be orderable by the default comparer, and items
        /// that compare equal to a stored one are dropped.
        /// </summary>
        private readonly SortedList<T, T> _list = new SortedList<T, T>();
        private readonly object _mutex = new object();

        #endregion Fields

        #region Constructors

        public SerializableSortedList()
        {
        }

        public SerializableSortedList(string path, string backupPath)
        {
            _path = path;
            _backupPath = backupPath;
        }

        #endregion Constructors

        #region Properties

        [XmlIgnore]
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// This is the serialized member. The setter adds to the current items instead of replacing
        /// them, and deserialization fills the list through it.
        /// </summary>
        public T[] Items
        {
            get
            {
                return GetItems();
            }

            set
            {
                Add(value);
            }
        }

        #endregion Properties

        #region Methods

        public T[] GetItems()
        {
            lock (_mutex)
            {
                return _list.Values.ToArray();
            }
        }

        public void Add(T item)
        {
            lock (_mutex)
            {
                pAdd(item);
            }
        }

        /// <summary>
        /// Takes no lock itself, and callers in this class hold _mutex around it.
        /// </summary>
        public void pAdd(T item)
        {
            // check if the item can be stored
            if (_list.ContainsKey(item))
                // the item already exists
                return;
            _list.Add(item, item);
        }

        public void Add(T[] items)
        {
            lock (_mutex)
            {
                pAdd(items);
            }
        }

        private void pAdd(T[] items)
        {
            foreach (var item in items)
            {
                pAdd(item);
            }
        }

        public void Remove(T item)
        {
            lock (_mutex)
            {
                _list.Remove(item);
            }
        }

        /// <summary>
        /// saves the sortedlist
        /// </summary>
        public void Save()
        {
            // The backup copy happens outside _mutex, before the locked write.
            Utils.TryCopyFile(_path, _backupPath, true);

            //Save the recent files
            try
            {
                Save(_path);
            }
            catch (Exception)
            {
                // Restores the previous file, then rethrows so the caller still sees the failure.
                Utils.TryCopyFile(_backupPath, _path, true);
                throw;
            }
        }
        private void Save(string path)
        {
            lock (_mutex)
            {
                if (path == null)
                    throw new System.IO.IOException("Can't save the SerializedSortedList because no path to save to is given.");


                this.SerializeToFile(path, System.IO.FileMode.Create);
            }
        }

        private void Load()
        {
            if (_path == null)
                throw new InvalidOperationException("No path specified to load from");

            Load(_path);
        }

        private void LoadBackup()
        {
            if (_backupPath == null)
                throw new InvalidOperationException("No backup path specified");

            Load(_backupPath);
            // The backup is copied over the main file only after the backup has loaded without
            // throwing.
            Utils.TryCopyFile(_backupPath, _path, true);
        }

        private void Load(string path)
        {
            lock (_mutex)
            {
                try
                {
                    // A fresh instance is read from the file and its items replace the current
                    // ones; a missing file leaves the list unchanged.
                    var syncList = path.DeserializesFromFile<SerializableSortedList<T>>(System.IO.FileMode.Open);

                    _list.Clear();
                    pAdd(syncList.GetItems());
                }
                catch (System.IO.FileNotFoundException)
                {
                }
            }
        }

        /// <summary>
        /// For example, path "recent.xml" uses "recent.xml.bak" as its backup.
        /// </summary>
        public static SerializableSortedList<T> StaticLoad(string path)
        {
            return StaticLoad(path, path + ".bak");
        }

        private static SerializableSortedList<T> StaticLoad(string path, string backupPath)
        {
            var mlist = new SerializableSortedList<T>(path, backupPath);
            try
            {
                // The InvalidOperationException that Load raises for a null path has no inner
                // XmlException, so it is rethrown instead of trying the backup.
                mlist.Load();
            }
            catch (InvalidOperationException e)
            {
                //Try load the backup
                if (e.InnerException is System.Xml.XmlException && backupPath != null)
                    mlist.LoadBackup();
                else
                    throw;
            }

            return mlist;
        }

        #endregion Methods
    }
}
