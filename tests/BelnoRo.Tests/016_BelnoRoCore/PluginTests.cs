using System.IO;
using System.Linq;
using System.Reflection;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Plugins;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public interface ITestPlugin : IPlugin
    {
    }

    /// <summary>
    /// A plugin of this unsigned test assembly, which lies in the folder the plugins are searched in.
    /// </summary>
    public class UnsignedTestPlugin : ITestPlugin
    {
        public string Name => "Unsigned";
        public string SettingsGUID => "";
        public string Description => "";
        public string Author => "";
        public string Version => "1";
        public bool DebugLogging { get; set; }
        public string GetSettingsXML() => null;
        public bool ParseSettingsXML(string settings) => true;
    }

    public class PluginTests
    {
        private static readonly Assembly Core = typeof(PluginServices<>).Assembly;

        [Fact]
        public void UnsignedPluginInTheProgramFolderIsListedInvalidAndNotLoaded()
        {
            var plugins = new PluginServices<ITestPlugin>();

            var info = Assert.Single(plugins.PluginsInfo);
            Assert.Equal("Unsigned", info.Name);
            Assert.False(info.Signed);
            Assert.False(info.Validated);
            Assert.Empty(plugins);
        }

        [Fact]
        public void OnlyModulesSignedWithTheApplicationKeyAreValid()
        {
            Assert.True(PluginValidator.ValidPlugin(Core, typeof(BelnoRo.Text.Languages).Assembly).Valid);

            var foreign = PluginValidator.ValidPlugin(Core, typeof(Assert).Assembly);
            Assert.True(foreign.IsSigned);
            Assert.False(foreign.HasPublicKey);
            Assert.False(foreign.Valid);

            Assert.False(PluginValidator.ValidPlugin(Core, typeof(PluginTests).Assembly).Valid);
        }

        [Fact]
        public void AlteredModuleWithTheApplicationKeyIsInvalid()
        {
            var copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dll");
            var bytes = File.ReadAllBytes(new System.Uri(typeof(BelnoRo.Text.Languages).Assembly.CodeBase).LocalPath);
            // one letter of a resource name, read byte for byte as Latin-1
            var latin1 = System.Text.Encoding.GetEncoding(28591);
            bytes[latin1.GetString(bytes).IndexOf("G\0e\0n\0e\0r\0a\0l\0N\0o\0n\0e", System.StringComparison.Ordinal)] ^= 0x20;
            File.WriteAllBytes(copy, bytes);

            var check = PluginValidator.ValidPlugin(Core, Assembly.LoadFile(copy));

            Assert.True(check.HasPublicKey);
            Assert.False(check.ProperlySigned);
            Assert.False(check.Valid);
        }

        [Fact]
        public void RangedValueOutsideItsRangeIsInvalid()
        {
            Assert.True(new ValidatableValue(DynamicDataTypes.Resistance, "0.050", true, 0.05, 0, 0.08).Valid);
            Assert.False(new ValidatableValue(DynamicDataTypes.Resistance, "0.090", true, 0.09, 0, 0.08).Valid);
            Assert.False(new ValidatableValue(DynamicDataTypes.Resistance, "0.050", false, 0.05, 0, 0.08).Valid);
            Assert.True(new ValidatableValue("12.6").Valid);
        }
    }
}
