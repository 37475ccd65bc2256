using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Container of the plugins of one kind: the assemblies in the program folder (the folder of
    /// BelnoRo.Core.dll) are searched once, on first use, for public classes implementing T. Every class found is listed in PluginsInfo
    /// with its signature state; only classes from assemblies that carry this core's strong-name key
    /// are handed out.
    /// </summary>
    public class PluginServices<T> : IEnumerable<T> where T : IPlugin
    {
        private readonly bool _sharedInstances;
        private readonly Lazy<Tuple<AvailablePlugin<T>[], IPluginInfo[]>> _plugins;
        private readonly Lazy<T[]> _instances;

        public PluginServices() : this(false)
        {
        }

        /// <summary>
        /// With sharedInstances each plugin class is created once and the same objects are handed
        /// out on every enumeration; otherwise every enumeration creates new objects.
        /// </summary>
        public PluginServices(bool sharedInstances)
        {
            _sharedInstances = sharedInstances;
            _plugins = new Lazy<Tuple<AvailablePlugin<T>[], IPluginInfo[]>>(() => Discover(ProgramFolder));
            _instances = new Lazy<T[]>(() => CreateInstances().ToArray());
        }

        public IPluginInfo[] PluginsInfo => _plugins.Value.Item2;

        /// <summary>
        /// Taken from the code base, the file the assembly was loaded from before any shadow copy.
        /// </summary>
        private static string ProgramFolder => Path.GetDirectoryName(new Uri(typeof(PluginServices<T>).Assembly.CodeBase).LocalPath);

        public IEnumerator<T> GetEnumerator()
        {
            return (_sharedInstances ? _instances.Value : CreateInstances()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerable<T> CreateInstances()
        {
            foreach (var plugin in _plugins.Value.Item1)
            {
                T instance;
                try
                {
                    instance = plugin.CreateNewInstance();
                }
                catch (Exception e)
                {
                    Logger.Log(Source.PluginManager, e, Utils.Format("Can't create plugin {0}", plugin.PluginType));
                    continue;
                }
                yield return instance;
            }
        }

        private static Tuple<AvailablePlugin<T>[], IPluginInfo[]> Discover(string folder)
        {
            var core = typeof(PluginServices<T>).Assembly;
            var valid = new List<AvailablePlugin<T>>();
            var infos = new List<IPluginInfo>();
            foreach (var assembly in LoadAssemblies(folder))
            {
                Type[] types;
                try
                {
                    types = GetPluginTypes(assembly);
                }
                catch (Exception e)
                {
                    Logger.Log(Source.PluginManager, e, Utils.Format("Can't read the types of {0}", assembly.Location), Level.Debug);
                    continue;
                }
                if (types.Length == 0) continue;

                var validation = PluginValidator.ValidPlugin(core, assembly);
                foreach (var type in types)
                {
                    var plugin = new AvailablePlugin<T>(type);
                    try
                    {
                        infos.Add(new PluginInfo<T>(plugin, validation.IsSigned, validation.Valid));
                    }
                    catch (Exception e)
                    {
                        Logger.Log(Source.PluginManager, e, Utils.Format("Can't create plugin {0}", type));
                        continue;
                    }

                    if (validation.Valid)
                        valid.Add(plugin);
                    else
                        Logger.Warning(Source.PluginManager, "Plugin {0} in {1} is not signed with the application's key and is not loaded", type, assembly.Location);
                }
            }
            return Tuple.Create(valid.ToArray(), infos.ToArray());
        }

        private static IEnumerable<Assembly> LoadAssemblies(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception e) when (e is BadImageFormatException || e is IOException)
                {
                    // native libraries and assemblies of another runtime hold no plugins
                    continue;
                }
                yield return assembly;
            }
        }

        private static Type[] GetPluginTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsPublic && t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)
                                    && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
        }
    }
}
