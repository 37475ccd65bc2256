using System.ComponentModel;
using BelnoRo.Text;
using BelnoRo.Text.Localization;
using Xunit;

namespace BelnoRo.Tests.Text
{
    public class LocalizedAttributeTests
    {
        private class Setting
        {
            [LocalizedCategory(ResourceStrings.CategoryUISettings, ResourceStrings.ResourcePath)]
            [LocalizedDisplayName(ResourceStrings.NameLanguage, ResourceStrings.ResourcePath)]
            [LocalizedDescription(ResourceStrings.DescLanguage, ResourceStrings.ResourcePath)]
            public Languages Language { get; set; }
        }

        [Fact]
        public void AttributesReadTheTextsFromTheAssemblyNamedByThePath()
        {
            var property = TypeDescriptor.GetProperties(typeof(Setting))[nameof(Setting.Language)];

            Assert.Equal("Language", property.DisplayName);
            Assert.Equal("User interface", property.Category);
            Assert.Equal(Strings.ResourceManager.GetString(ResourceStrings.DescLanguage), property.Description);
            Assert.NotEmpty(property.Description);
        }
    }
}
