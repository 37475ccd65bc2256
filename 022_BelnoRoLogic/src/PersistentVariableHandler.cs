/*
 * Keeps plugin settings as string key/value pairs grouped per settings GUID and stores them in one
 * XML file under the application settings path. The static constructor gives PluginManager the
 * plugin-facing get and set delegates, Load reads the file, and every change that alters a value
 * rewrites the whole file. Saving first copies the current file to a .bak path and copies it back
 * if writing fails. Loading falls back to that backup when the main file fails to deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;
using Source = BelnoRo.Core.Logging.Source;

namespace BelnoRo.Logic
{
    public static class PersistentVariableHandler
    {
        #region Static Fields

        private static readonly string VarPath =
            Path.Combine(Settings.ApplicationSettingsPath, "presistent_variables.xml");

        private static readonly string BackupVarPath =
            Path.Combine(Settings.ApplicationSettingsPath, "presistent_variables.xml.bak");

        static PersistentVariableHandler()
        {
            // The static constructor runs before the first use of any member of the class, so
            // plugins only get these delegates once something touches the handler.
            PluginManager.RegPresistentSet(SetValue);
            PluginManager.RegPresistentGet(GetValue);
        }

        #endregion Static Fields

        #region Static Members
        /// <summary>
        /// Maps each settings GUID to its store; InternalLoad replaces it wholesale and ToXml
        /// writes it whole.
        /// </summary>
        private static Dictionary<string, PersistentVariable> _dict = new Dictionary<string, PersistentVariable>();

        public static void Load()
        {
            InternalLoad();
        }

        private static string GetValue(IPlugin p, string key)
        {
            return GetValue(p.SettingsGUID, key);
        }

        private static void SetValue(IPlugin p, string key, string value)
        {
            SetValue(p.SettingsGUID, key, value);
        }

        /// <summary>
        /// Returns null for an unknown GUID or key, and swallowed exceptions, such as from a null
        /// GUID, also give null.
        /// </summary>
        public static string GetValue(string guid, string key)
        {
            try
            {
                PersistentVariable persistentVariable;
                if (_dict.TryGetValue(guid, out persistentVariable))
                {
                    string val;
                    if (persistentVariable.TryGetValue(key, out val))
                    {
                        return val;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static bool TryGetValue(string guid, string key, out string value)
        {
            try
            {
                // The indexer throws for an unknown GUID, which turns into false with a null
                // value.
                return _dict[guid].TryGetValue(key, out value);
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        public static void SetValue(string guid, string key, string value)
        {
            // The store is created first. For a new GUID with an empty value, nothing is stored,
            // Count is 0, and Clear removes the store again and saves.
            if (!_dict.ContainsKey(guid))
            {
                _dict[guid] = new PersistentVariable(guid);
            }

            try
            {
                // The store reports whether the text differs, treating missing and null as empty,
                // so setting "5" over "5" returns false and skips the save.
                var valueChanged = _dict[guid].SetValue(key, value);
                //clear the module variable store if there are no keys left
                if (_dict[guid].Count == 0)
                {
                    Clear(guid);
                }

                if (valueChanged)
                    Save();
            }
            catch (Exception ex)
            {
                Logger.Log(Source.PluginManager, ex);
            }
        }

        /// <summary>
        /// SetValue logs its own failures inside its try, so this returns false only for exceptions
        /// raised before that block.
        /// </summary>
        public static bool TrySetValue(string guid, string key, string value)
        {
            try
            {
                SetValue(guid, key, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RemoveValue(string guid, string key)
        {
            try
            {
                // The key is removed in memory only and reaches the file on the next Save; an
                // unknown GUID gives false.
                return _dict[guid].RemoveKey(key);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Clear(string guid)
        {
            try
            {
                _dict.Remove(guid);
                Save();
            }
            catch (Exception ex)
            {
                Logger.Log(Source.PluginManager, ex);
            }
        }

        private static void Save()
        {
            // The backup is taken before the write. If writing or the access change throws, the
            // backup is copied back so the file keeps its previous content.
            Utils.TryCopyFile(VarPath, BackupVarPath, true);
            try
            {
                using (var writer = new StreamWriter(VarPath))
                {
                    writer.Write(ToXml());
                }
                Utils.AddFullAccessToEveryone(VarPath);
            }
            catch (Exception ex)
            {
                // An UnauthorizedAccessException is not logged, but the backup is still restored
                // and the user is told.
                if (!(ex is UnauthorizedAccessException))
                    Logger.Log(Source.PluginManager, ex);

                Utils.TryCopyFile(BackupVarPath, VarPath, true);
                UserInteractions.TrySendMessage(MessageType.Error, ex.Message, Strings.FailedToSaveVariables, false);
            }
        }

        private static void InternalLoad()
        {
            try
            {
                try
                {
                    // _dict is replaced only when loading succeeds, so a failed load leaves the
                    // current contents in place.
                    _dict = Load(VarPath);
                }
                catch (Exception e)
                {
                    //Try load the backup
                    if ((e is InvalidOperationException && e.InnerException is System.Xml.XmlException) ||
                        e.GetType() == typeof(Exception))
                    {
                        // Only an InvalidOperationException with an inner XmlException, or the
                        // plain Exception from FromXml, leads to the backup, which is then copied
                        // over the main file; any other error goes to the outer handler.
                        _dict = Load(BackupVarPath);
                        Utils.TryCopyFile(BackupVarPath, VarPath, true);
                    }
                    else
                        throw;
                }
            }
            catch (Exception ex)
            {
                // A missing file is not logged, but the user is still told and Save writes the
                // current, possibly empty, dictionary, which creates the file.
                if (ex.GetType() != typeof(FileNotFoundException))
                    Logger.Log(Source.PluginManager, ex);
                UserInteractions.TrySendMessage(MessageType.Error, ex.Message, Strings.FailedToLoadVariables, false);
                Save();
            }
        }

        private static Dictionary<string, PersistentVariable> Load(string path)
        {
            using (var reader = new StreamReader(path))
            {
                return FromXml(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Writes the persistent variables to a xml string.
        /// </summary>
        public static string ToXml()
        {
            var serializer = new PresistentVariablesSerializer
            {
                Dictionary = _dict
            };

            return serializer.Serialize();
        }

        /// <summary>
        /// Reads in the specified XML.
        /// </summary>
        /// <exception cref="System.Exception">Failed to load the presistent variables</exception>
        private static Dictionary<string, PersistentVariable> FromXml(string xml)
        {
            PresistentVariablesSerializer serializer;
            // Deserialize signals failure by returning false, and the plain Exception thrown here
            // is one of the two cases that make InternalLoad try the backup.
            if (!xml.Deserialize(out serializer))
                throw new Exception("Failed to load the persistent variables");

            return serializer.Dictionary;
        }

        #endregion Static Members
    }
}
