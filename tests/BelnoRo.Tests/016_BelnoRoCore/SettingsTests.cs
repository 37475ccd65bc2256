using System;
using BelnoRo.Core.Data;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class SettingsTests
    {
        [Fact]
        public void StoredObjectsReadBackEqual()
        {
            var message = new LogMessage(7, MessageType.Warning, "Discharging", TimeSpan.FromSeconds(90), "Battery hot");
            Assert.True(message.Serialize().Deserialize(out LogMessage read));
            Assert.Equal(message.ToString(), read.ToString());

            var step = new DischargePluginPoint { PluginGuid = "A5D4", PluginSettings = "<Settings><Current>2.5</Current></Settings>" };
            Assert.True(step.Serialize().Deserialize(out DischargePluginPoint readStep));
            Assert.Equal(step, readStep);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<LogMessage><ID>not a number</ID></LogMessage>")]
        public void MissingOrUnreadableTextGivesFalseAndANewDefaultObject(string xml)
        {
            Assert.False(xml.Deserialize(out LogMessage read));
            Assert.NotNull(read);
        }
    }
}
