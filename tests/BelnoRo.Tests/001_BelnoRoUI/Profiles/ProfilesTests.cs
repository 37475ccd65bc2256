using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Text;
using Xunit;

namespace BelnoRo.Tests.UI.Profiles
{
    /// <summary>
    /// The Options menu's jobs: administrator mode, the profile licence, battery profiles, the
    /// preferences with every plug-in's page, and the company information.
    /// </summary>
    [Collection("Demo program")]
    public class ProfilesTests
    {
        private readonly ProfilesRunner _run;

        public ProfilesTests(DemoProgramFixture fixture) => _run = fixture.Runner<ProfilesRunner>();

        [Fact]
        public void AdministratorModeSwitchesOnOnlyAfterItsConfirmationAndEnablesProfileManagement()
        {
            Assert.Equal(new[] { false, false }, _run.ClickAdministratorMode(DialogResult.No));
            Assert.Equal(new[] { true, true }, _run.ClickAdministratorMode(DialogResult.Yes));
            Assert.Equal(new[] { false, false }, _run.ClickAdministratorMode(DialogResult.None));
        }

        [Fact]
        public void ResetToDefaultModeEndsAdministratorModeAndSavesTheDefaultProfileSelection()
        {
            Assert.Equal(new[] { "False", "False", "False", "StandardTest" }, _run.ResetToDefaultMode());
        }

        [Fact]
        public void TheLicenceManagerRefusesAWrongLicenceAndProfileManagementStaysBehindIt()
        {
            var refused = _run.EnterLicence("workshop-user-01", "0123456789abcdef0123456789abcdef");
            Assert.Equal(new[] { Strings.InvalidPasswordMessage, "True", "False" }, refused);

            _run.ClickAdministratorMode(DialogResult.Yes);
            try
            {
                Assert.Equal(new[] { "ProfileLicenseManager", "False" }, _run.ClickManageBatteryProfiles());
            }
            finally
            {
                _run.ClickAdministratorMode(DialogResult.None);
            }
        }

        [Fact]
        public void ABatteryProfileIsAddedEditedAndDeletedAndAnEmptyNameIsRefused()
        {
            var name = "Profiles test " + Guid.NewGuid().ToString("N").Substring(0, 8);
            _run.OpenManageProfiles();

            Assert.Equal(Strings.NoBatteryNameProvided, _run.AddProfile(name));
            Assert.Contains(name, _run.ListedProfiles());
            Assert.Equal(new[] { "30", "3.5" }, _run.EditProfile(name, 30, 3.5m));
            Assert.False(_run.DeleteProfile(name));
        }

        [Fact]
        public void UpdateBatteryProfilesInstallsAShippedProfileThatIsNotStored()
        {
            Assert.Equal(new[] { Strings.NewProfilesInstalled, "True" }, _run.UpdateBatteryProfiles("Demo 24V 10Ah FENRETO"));
        }

        [Fact]
        public void EverySettingsPageKeepsAChangedValueAfterSaveAndReopen()
        {
            var changed = _run.ChangeEverySettingsPage(false);
            string[][] restored;
            try
            {
                // the saved settings file holds each page's changed values
                Assert.All(changed, page =>
                {
                    Assert.Equal(page[2], page[3]);
                    Assert.NotEqual(page[1], page[3]);
                });
                Assert.Contains(changed, page => page[0].EndsWith("CSV Generator"));
                Assert.Contains(changed, page => page[0].EndsWith("Torlerio"));
                Assert.Contains(changed, page => page[0].EndsWith("File Copier"));
            }
            finally
            {
                restored = _run.ChangeEverySettingsPage(true);
            }

            // reopened, each page shows the saved values
            Assert.Equal(changed.Select(page => page[2]), restored.Select(page => page[1]));
        }

        [Fact]
        public void TheCompanyInformationAndLogoAreSavedAndShownAgain()
        {
            var info = _run.CompanyInformation();
            var logo = _run.CompanyLogo();
            var image = Path.Combine(Path.GetTempPath(), "profiles-test-logo.png");
            new System.Drawing.Bitmap(60, 30).Save(image, System.Drawing.Imaging.ImageFormat.Png);
            try
            {
                Assert.Equal(new[] { "Profiles Test Co", "test@example.org", "https://example.org", "True", "True" },
                    _run.SaveCompanyInformation("Profiles Test Co", "test@example.org", "https://example.org", image));
            }
            finally
            {
                _run.RestoreCompanyInformation(info, logo);
                File.Delete(image);
            }
        }
    }
}
