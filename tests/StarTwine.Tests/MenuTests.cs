/*
 * Tests the options screen. Accept writes Settings.xml, and the new value loads back from it.
 * Cancel leaves the file byte-for-byte unchanged, puts back the in-memory setting, and resets what
 * the switcher shows.
 */
using System.IO;
using System.Linq;
using LSystemSpace;
using Xunit;

namespace StarTwine.Tests
{
    public class MenuTests : GameTest
    {
        public MenuTests(GameFixture fixture) : base(fixture)
        {
        }

        static string SettingsFile
        {
            get { return GameFixture.DataFile("Settings.xml"); }
        }

        [Fact]
        public void SoundVolumeAcceptedInOptionsIsSavedAndLoadedBack()
        {
            float before = Settings.Instance.SOUND_VOLUME;
            Click(UIID.ID.Options);
            Assert.Same(Screens.Options, Screens.currentScreen);
            Slider sound = All(Screens.Options).OfType<Slider>().First(s => s.ID == UIID.ID.SoundSlider);
            sound.value = 0.25f;
            sound.DoAction();
            Click(UIID.ID.OptionsAcceptButton);

            Assert.Same(Screens.MainMenu, Screens.currentScreen);
            Assert.Contains("<SOUND_VOLUME>0.25</SOUND_VOLUME>", File.ReadAllText(SettingsFile));
            Assert.Equal(0.25f, Settings.Load().SOUND_VOLUME);

            // Restores and saves the old volume so later tests start from the file as it was.
            Settings.Instance.SOUND_VOLUME = before;
            Settings.Save();
        }

        [Fact]
        public void SwitcherShowsItsNewValueAndCancelLeavesTheSavedSettings()
        {
            // Saved first so the file exists and matches the current settings before the byte
            // comparison.
            Settings.Save();
            byte[] saved = File.ReadAllBytes(SettingsFile);
            Click(UIID.ID.Options);
            Switcher camera = FindSwitcher(Screens.Options, UIID.ID.CameraSwitcher);
            // Assumes the saved camera setting is the oriented one.
            Assert.Equal("Oriented", Shown(camera));

            Choose(camera, "Free");
            // The switcher writes to Settings.Instance at once, before Accept or Cancel.
            Assert.True(Settings.Instance.FREE_CAMERA);
            Click(UIID.ID.OptionsCancelButton);

            Assert.Same(Screens.MainMenu, Screens.currentScreen);
            Assert.Equal(saved, File.ReadAllBytes(SettingsFile));
            Assert.False(Settings.Instance.FREE_CAMERA);
            Assert.Equal("Oriented", Shown(camera));
        }
    }
}
