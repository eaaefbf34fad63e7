/*
 * Drives the main menu, settings, pause and how-to-play popups through the Game host's commands
 * and checks the results through scene objects: open popups are found as UIPopupView objects, and
 * sounds as playing AudioSources matched by clip name. Tests that call Restart start a second run
 * on the same PlayerPrefs file, which checks what carries over between runs, such as the volumes
 * and whether how-to-play has already been shown. Timing checks read Time.time and Time.timeScale,
 * so they test how popups hold and release game time.
 */
using System.Linq;
using BeachChaos.Menu;
using BeachChaos.Services.Audio;
using BeachChaos.Services.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace BeachChaos.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// FindObjectsByType skips inactive objects by default, so a popup that is closed by
        /// deactivation or destruction drops out of the list.
        /// </summary>
        private static string[] OpenPopups()
        {
            return Object.FindObjectsByType<UIPopupView>(FindObjectsSortMode.None).Select(p => p.name).ToArray();
        }

        /// <summary>
        /// Gives the first source playing a clip of that name, or null; a source with no clip is
        /// filtered out before its name is read.
        /// </summary>
        private static AudioSource Playing(string clipName)
        {
            return Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None)
                .FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clipName);
        }

        private static Transform ButtonTransform(string name)
        {
            return Object.FindObjectsByType<Button>(FindObjectsSortMode.None).First(b => b.name == name).transform;
        }

        [Fact]
        public void Start_ShowsTheMenuButtonsAndPlaysTheDayMusic()
        {
            var buttons = Object.FindObjectsByType<Button>(FindObjectsSortMode.None).Select(b => b.name).ToArray();

            Assert.Equal(new[] { "NewGameButton", "SettingsButton", "ExitButton" }, buttons);
            Assert.NotNull(Playing("MusicDay"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Settings_ButtonsGrowAndClickSettingsSetAndKeepVolumesAndClose()
        {
            var button = ButtonTransform("SettingsButton");
            // Calls the widget's pointer-enter handler directly with a fresh event, as a hovering
            // mouse would; 0.3 s later its scale has grown past 1.01.
            button.GetComponent<MenuButtonWidget>().OnPointerEnter(new PointerEventData(EventSystem.current));
            Run("wait 0.3");
            Assert.True(button.localScale.x > 1.01f, "hovered scale " + button.localScale.x);

            Run("click SettingsButton");
            // The click sound is checked straight after the click, before any wait lets it end.
            Assert.NotNull(Playing("ButtonClick"));

            // Slider values become the audio service's volumes as they are and show as whole
            // percents, so 0.25 reads 25%.
            Run("wait 0.5", "slide MasterSlider 0.5", "slide MusicSlider 0.25", "slide SfxSlider 0.7");
            var audio = Resolve<IAudioService>();
            Assert.Equal(new[] { 0.5f, 0.25f, 0.7f }, new[] { audio.MasterVolume.Value, audio.MusicVolume.Value, audio.SfxVolume.Value });
            Assert.Equal(new[] { "50%", "25%", "70%" }, new[] { Text("MasterPercentText"), Text("MusicPercentText"), Text("SfxPercentText") });

            // The toggle flips the fullscreen flag from whatever it was, so the test holds in
            // either starting state.
            bool fullScreen = Screen.fullScreen;
            Run("click FullscreenToggle");
            Assert.Equal(!fullScreen, Screen.fullScreen);

            Run("click CloseButton", "wait 0.5");
            Assert.Empty(OpenPopups());

            // A second run on the same prefs opens settings with the music slider and its label
            // still at 0.25.
            Restart();
            Run("click SettingsButton", "wait 0.5");
            Assert.Equal(new[] { "SettingsPopup" }, OpenPopups());
            Assert.Equal(0.25f, Object.FindObjectsByType<Slider>(FindObjectsSortMode.None).First(s => s.name == "MusicSlider").value);
            Assert.Equal("25%", Text("MusicPercentText"));

            // Escape closes the settings popup in the menu as well.
            Run("press esc", "wait 0.5");
            Assert.Empty(OpenPopups());
            Assert.Empty(Errors);
        }

        [Fact]
        public void NewGame_FadesMusicAndMenuThenLocksTheCursorInTheLevel()
        {
            var music = Playing("MusicDay");
            float volume = music.volume;
            var menu = Object.FindObjectsByType<MainMenuView>(FindObjectsSortMode.None)[0].GetComponent<CanvasGroup>();

            // 0.15 s after New Game the music volume and the menu CanvasGroup's alpha have both
            // started to fall.
            Run("click NewGameButton", "wait 0.15");
            Assert.True(music.volume < volume, $"music {music.volume} of {volume}");
            Assert.True(menu.alpha < 1f, "menu alpha " + menu.alpha);

            Run("wait 3", "click CloseButton", "wait 0.5");
            // Once in the level with the first-start popup closed, the cursor is locked.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Exit_EndsTheRun()
        {
            Run("click ExitButton");

            // The end of the run is read from the host's HasQuit flag.
            Assert.True(Game.HasQuit);
        }

        [Fact]
        public void Pause_StopsTimeResumesSetsVolumesShowsHelpAndLeavesToTheMenu()
        {
            EnterLevel();
            // Escape opens the pause popup and stops time; Resume closes it and sets timeScale
            // back to 1.
            Run("press esc", "wait 0.5");
            Assert.Equal(new[] { "PausePopup" }, OpenPopups());
            Assert.Equal(0f, Time.timeScale);

            Run("click ResumeButton", "wait 0.5");
            Assert.Empty(OpenPopups());
            Assert.Equal(1f, Time.timeScale);

            // The pause popup's settings tab sets the music volume and its label the same way the
            // menu's popup does.
            Run("press esc", "wait 0.5", "click SettingsTabButton", "slide MusicSlider 0.4");
            Assert.Equal(0.4f, Resolve<IAudioService>().MusicVolume.Value);
            Assert.Equal("40%", Text("MusicPercentText"));

            Run("click HowToPlayButton", "wait 0.5");
            Assert.Contains("HowToPlayPopup", OpenPopups());

            // Leaving for MainMenu from the pause popup and starting again lands in SampleScene
            // with timeScale at 1, although the level was left while paused.
            Run("click CloseButton", "wait 0.5", "click MainMenuButton", "wait 3");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            StartLevel();
            Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Music_PlaysInTheMenuAfterAQuickReturn_AndKeepsAVolumeSetWhileItFades()
        {
            // Leaves the level after opening and closing pause; 5 s later the menu must still be
            // playing the day music.
            Run("click NewGameButton", "wait 1", "press esc", "wait 0.2", "press esc", "click MainMenuButton", "wait 5");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.NotNull(Playing("MusicDay"));

            // The day starts 3 s into the level and fades the music out and in again.
            Run("click NewGameButton", "wait 4", "press esc", "wait 0.5", "click SettingsTabButton", "slide MusicSlider 0",
                "click ResumeButton", "wait 5");
            // The music was set to 0 while the fade at day start was running, and it must still be
            // 0 after that fade ends.
            Assert.Equal(0f, Playing("MusicDay").volume);
            Assert.Empty(Errors);
        }

        [Fact]
        public void HowToPlay_OpensOnceOnAFirstStartAndHoldsTimeWhileOpen()
        {
            StartLevel();
            // On a first start the popup holds time, so Time.time is unchanged after a one-second
            // wait and rises only once the popup is closed.
            float time = Time.time;
            Run("wait 1");
            Assert.Equal(new[] { "HowToPlayPopup" }, OpenPopups());
            Assert.Equal(time, Time.time);

            Run("click CloseButton", "wait 0.5");
            Assert.Empty(OpenPopups());
            Assert.True(Time.time > time);

            // A second run on the same prefs opens no popup, and time runs at full speed.
            Restart();
            StartLevel();
            Assert.Empty(OpenPopups());
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Errors);
        }
    }
}
