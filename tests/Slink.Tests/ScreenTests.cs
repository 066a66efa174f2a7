/*
 * Drives the running game through its screens and checks the results: the state name, fields on
 * the screen objects, the settings and save files, and the sound player's dictionaries. Each test
 * runs inside GameSession.Play and steps through the session with clicks, keys or direct state
 * changes. Game objects are read inside s.Do, and private fields are read by name through s.Get.
 * The session then polls with s.Until, whose optional third argument raises the wait in seconds.
 * The settings test runs three sessions in a row, and the later two pass keepData: true so they
 * start on the files the earlier one left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Minetix.Slink;
using Xunit;

namespace Slink.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void BootScreenGoesToTheMenuOnAClick()
        {
            GameSession.Play(s =>
            {
                Assert.Equal("BOOT", s.State);
                // A single click at this fixed point is the only input; the boot screen advances
                // on any click, and the same point is used for the end, lose and demo screens
                // below.
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "the menu");
            });
        }

        [Fact]
        public void BootScreenGoesToTheMenuAfterItsTime()
        {
            GameSession.Play(s =>
            {
                // No input at all: the limit is raised to 30 so the boot screen's own timer has
                // room to run out.
                s.Until(() => s.State == "MENU", "the menu", 30);
            });
        }

        [Fact]
        public void MenuStartShowsTheIntroOfLevelZeroAndContinueStartsPlay()
        {
            GameSession.Play(s =>
            {
                ToMenu(s);
                // The bounding box is fetched inside s.Do like every other game read, so the click
                // lands wherever the menu currently draws its Start button.
                s.Click(s.Do(() => s.Get<MenuScreen>("menu").GetStartBoundingBox()));
                s.Until(() => s.State == "DIALOG", "the intro");
                s.Do(() =>
                {
                    IntroScreen intro = s.Get<IntroScreen>("intro");
                    string hint = s.Get<string>("hintText");
                    // The expected title comes from the same encrypted levels.dat the game loads,
                    // so renaming a level does not break this check.
                    Assert.Equal(LevelName(0), intro.Title);
                    Assert.Equal(s.Map.Intro, intro.Intro);
                    Assert.NotEqual("", intro.Intro);
                    // The hint is picked from Constants.HINTS, and the intro shows it with a "TIP:
                    // " prefix.
                    Assert.Contains(hint, Constants.HINTS);
                    Assert.Equal("TIP: " + hint, s.Get<string>("Hint", intro));
                    // Start from the menu enters tutorial mode, not the normal one.
                    Assert.Equal(Constants.GameModes.TUTORIAL, s.Get<Constants.GameModes>("CurrentMode"));
                });
                s.Click(s.Do(() => s.Get<IntroScreen>("intro").GetBoundingBox()));
                s.Until(() => s.State == "GAME", "play");
            });
        }

        [Fact]
        public void MenuQuitShowsTheDemoSplashWhoseClickEndsTheProgram()
        {
            GameSession.Play(s =>
            {
                ToMenu(s);
                s.Click(s.Do(() => s.Get<MenuScreen>("menu").GetQuitBoundingBox()));
                s.Until(() => s.State == "DEMO_SPLASH", "the demo splash");
                ManualResetEventSlim exiting = new ManualResetEventSlim();
                // The Exiting handler is attached before the click, so an exit that happens at
                // once is still caught. The wait below is capped at ten seconds so a hung program
                // fails the test instead of blocking it.
                s.Do(() => s.Game.Exiting += (sender, e) => exiting.Set());
                s.Click(512, 384);
                Assert.True(exiting.Wait(TimeSpan.FromSeconds(10)), "Run() did not return after the click on the demo splash");
            });
        }

        [Fact]
        public void JoystickPausesWithTheTimerHeldAndAClickResumes()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                s.Click(s.Do(() => s.Ui.GetJoystickBoundingBox()));
                s.Until(() => s.State == "PAUSE", "pause");
                // The timer value is snapshotted just after pausing so the later checks can prove
                // it neither moved nor skipped ahead.
                DateTime held = s.Do(() => s.Get<GameTimer>("gameTimer").Time);
                // The 500 by 350 region holds 175000 pixels, so more than 100000 of the exact grey
                // means the controls panel covers most of it.
                Color[] pixels = s.Grab(new Rectangle(262, 209, 500, 350));
                Assert.True(Array.FindAll(pixels, c => c == new Color(128, 128, 128)).Length > 100000, "the controls are not shown");
                // Strongly red pixels with little green and blue are counted as the PAUSED label.
                Assert.True(Array.FindAll(pixels, c => c.R > 200 && c.G < 120 && c.B < 60).Length > 50, "PAUSED is not shown");
                Thread.Sleep(3000);
                Assert.Equal(held, s.Do(() => s.Get<GameTimer>("gameTimer").Time));
                Assert.Equal("PAUSE", s.State);
                s.Click(s.Do(() => s.Ui.GetJoystickBoundingBox()));
                s.Until(() => s.State == "GAME", "play again");
                // Time falls while play runs, so a value below the snapshot shows the countdown
                // resumed from where it was held.
                s.Until(() => s.Get<GameTimer>("gameTimer").Time < held, "the timer to run on", 10);
            });
        }

        [Fact]
        public void SettingsPanelStepsVolumesTogglesFullscreenAndIsSavedForTheNextStart()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                s.Click(s.Do(() => s.Ui.GetSettingsBoundingBox()));
                s.Until(() => s.State == "SETTINGS", "the settings panel");
                SettingsScreen settings = s.Get<SettingsScreen>("settings");
                // Volumes at the ends of their range: a step past an end stays there, a step back moves 5.
                s.Do(() => { settings.MusicValue = 1f; settings.MusicDisplay = 100; settings.SoundValue = 0f; settings.SoundDisplay = 0; });
                // The four clicks are sent back to back: music 100 up stays 100 then down gives
                // 95, and sound 0 down stays 0 then up gives 5. Only the final pair is awaited.
                s.Click(s.Do(() => settings.GetMusicUpBoundingBox()));
                s.Click(s.Do(() => settings.GetMusicDownBoundingBox()));
                s.Click(s.Do(() => settings.GetSoundDownBoundingBox()));
                s.Click(s.Do(() => settings.GetSoundUpBoundingBox()));
                s.Until(() => settings.MusicDisplay == 95 && settings.SoundDisplay == 5, "music 95 and sound 5");
                // The stored value is the display divided by 100.
                Assert.Equal(0.95f, settings.MusicValue);
                Assert.Equal(0.05f, settings.SoundValue);
                s.Click(s.Do(() => settings.GetFullscreenBoundingBox()));
                // Both the panel's flag and the game-wide static must change; the second click
                // turns both back off.
                s.Until(() => settings.IsFullScreen && SlinkGame.IsFullScreen, "fullscreen on");
                s.Click(s.Do(() => settings.GetFullscreenBoundingBox()));
                s.Until(() => !settings.IsFullScreen && !SlinkGame.IsFullScreen, "fullscreen off");
                s.Click(s.Do(() => s.Ui.GetSettingsBoundingBox()));
                s.Until(() => s.State == "GAME", "play after closing the panel");
                // Closing the panel writes the file; the exact text shows both stepped volumes and
                // fullscreen left off after the two toggles.
                Assert.Equal("<SETTINGS><MUSIC>0.95</MUSIC><SOUND>0.05</SOUND><FULLSCREEN>False</FULLSCREEN></SETTINGS>", File.ReadAllText(SettingsFile));
            });
            // The next start reads the file written above.
            GameSession.Play(s =>
            {
                s.Do(() =>
                {
                    SettingsScreen settings = s.Get<SettingsScreen>("settings");
                    Assert.Equal(95, settings.MusicDisplay);
                    Assert.Equal(5, settings.SoundDisplay);
                    Assert.False(settings.IsFullScreen);
                    // The sound player takes its "Music" and "Game" volumes from the file at
                    // start, not only the panel.
                    Assert.Equal(0.95f, Volumes(s)["Music"]);
                    Assert.Equal(0.05f, Volumes(s)["Game"]);
                });
            }, keepData: true);
            // A first start, with no settings file yet, reaches the boot screen.
            File.Delete(SettingsFile);
            GameSession.Play(s => Assert.Equal("BOOT", s.State), keepData: true);
        }

        [Fact]
        public void SaveSlotIsEmptyThenShowsTheReachedChapterAndResumesThere()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                // DataLoaded is awaited with the state because the slot text is filled in
                // separately from the switch to SAVE.
                LoadScreen load = s.Get<LoadScreen>("load");
                s.Click(s.Do(() => s.Ui.GetLoadBoundingBox()));
                s.Until(() => s.State == "SAVE" && load.DataLoaded, "the save slot");
                // Trim drops padding around the empty-slot text.
                Assert.Equal("- EMPTY -", s.Do(() => s.Get<string>("SaveData", load).Trim()));
                s.Click(s.Do(() => s.Ui.GetLoadBoundingBox()));
                s.Until(() => s.State == "GAME", "play after closing the slot");

                // Level 0 is won: its end screen's click reaches chapter 1.
                s.Do(() => s.Set("CurrentState", Constants.GameStates.END_LEVEL));
                s.Click(512, 384);
                s.Until(() => s.State == "DIALOG" && s.Map.Title == LevelName(1), "chapter 1's intro");
                // Back to the menu and into level 0 again.
                s.Do(() => s.Set("CurrentState", Constants.GameStates.MENU));
                s.Until(() => s.State == "MENU", "menu");
                s.Click(s.Do(() => s.Get<MenuScreen>("menu").GetStartBoundingBox()));
                s.Until(() => s.State == "DIALOG" && s.Map.Title == LevelName(0), "level 0's intro");
                s.Click(s.Do(() => s.Get<IntroScreen>("intro").GetBoundingBox()));
                s.Until(() => s.State == "GAME", "play");

                s.Click(s.Do(() => s.Ui.GetLoadBoundingBox()));
                s.Until(() => s.State == "SAVE" && load.DataLoaded, "the save slot");
                // The slot text is two CRLF lines: the chapter name, then the date after a
                // three-character prefix that Substring(3) skips. A date within five minutes of
                // now ties it to this run.
                string[] slot = s.Do(() => s.Get<string>("SaveData", load)).Split("\r\n");
                Assert.Equal("CHAPTER 1", slot[0]);
                Assert.True((DateTime.Now - DateTime.Parse(slot[1].Substring(3))).TotalMinutes < 5, "the slot's date " + slot[1]);
                // The slot's own load button returns to chapter 1's intro and sets CurrentLevel to
                // 1.
                s.Click(s.Do(() => load.GetLoadBoundingBox()));
                s.Until(() => s.State == "DIALOG" && s.Map.Title == LevelName(1), "chapter 1's intro");
                Assert.Equal(1, s.Do(() => s.Get<int>("CurrentLevel")));

                // Where the Data folder is gone, a save makes it again.
                string data = Path.GetDirectoryName(SettingsFile);
                // Renaming the folder leaves no Data directory, so SaveGame has to create it
                // before writing saves.dat.
                Directory.Move(data, data + ".away");
                try
                {
                    s.Do(() => load.SaveGame(2));
                    Assert.True(File.Exists(Path.Combine(data, "saves.dat")));
                }
                finally
                {
                    // The finally block removes the folder SaveGame made and restores the
                    // original, so the level and settings files come back even when the assert
                    // fails.
                    if (Directory.Exists(data))
                    {
                        Directory.Delete(data, true);
                    }
                    Directory.Move(data + ".away", data);
                }
            });
        }

        [Fact]
        public void AbortIconAndEscapeOpenTheQuitScreenWhoseNoReturnsAndYesEnds()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                QuitScreen quit = s.Get<QuitScreen>("quit");
                // The abort icon and the Escape key both open the EXIT screen. No returns to play,
                // and Yes goes to the demo splash rather than ending the program.
                s.Click(s.Do(() => s.Ui.GetAbortBoundingBox()));
                s.Until(() => s.State == "EXIT", "the quit screen");
                s.Click(s.Do(() => quit.GetNoBoundingBox()));
                s.Until(() => s.State == "GAME", "play");
                s.Key("Escape");
                s.Until(() => s.State == "EXIT", "the quit screen on Escape");
                s.Click(s.Do(() => quit.GetYesBoundingBox()));
                s.Until(() => s.State == "DEMO_SPLASH", "the demo splash");
            });
        }

        [Fact]
        public void MusicFollowsTheScreensAndAMenuClickPlaysSelect()
        {
            GameSession.Play(s =>
            {
                ToMenu(s);
                WaitMusic(s, "menu");
                s.Click(s.Do(() => s.Get<MenuScreen>("menu").GetStartBoundingBox()));
                s.Until(() => s.State == "DIALOG", "the intro");
                // The select effect is checked right after the state change, before the short
                // sound finishes and leaves the playing dictionary.
                Assert.True(s.Do(() => Playing(s).ContainsKey("select")), "the menu click played no select");
                // The intro plays the endlevel cue, the same one as the end and lose screens.
                WaitMusic(s, "endlevel");
                Assert.False(s.Do(() => s.Sound.IsPlaying("menu")), "menu music plays on the intro");

                s.Click(s.Do(() => s.Get<IntroScreen>("intro").GetBoundingBox()));
                s.Until(() => s.State == "GAME", "play");
                WaitMusic(s, "game");
                Assert.False(s.Do(() => s.Sound.IsPlaying("endlevel")), "intro music plays in the game");

                // Level 1 is won: the end screen, then level 2, a non-theft level, with its own music.
                s.Do(() => { s.Set("CurrentLevel", 1); s.Set("CurrentState", Constants.GameStates.END_LEVEL); });
                WaitMusic(s, "endlevel");
                Assert.False(s.Do(() => s.Sound.IsPlaying("game")), "game music plays on the end screen");
                s.Click(512, 384);
                s.Until(() => s.State == "DIALOG", "level 2's intro");
                s.Click(s.Do(() => s.Get<IntroScreen>("intro").GetBoundingBox()));
                s.Until(() => s.State == "GAME", "play");
                WaitMusic(s, "game2");

                // Forcing LOSE_GAME shows the lose screen, which switches to the endlevel cue and
                // whose later click leads to the menu.
                s.Do(() => s.Set("CurrentState", Constants.GameStates.LOSE_GAME));
                WaitMusic(s, "endlevel");
                Assert.False(s.Do(() => s.Sound.IsPlaying("game2")), "game music plays on the lose screen");
                Thread.Sleep(5000);
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "the menu");
                WaitMusic(s, "menu");
                Assert.False(s.Do(() => s.Sound.IsPlaying("endlevel")), "end music plays on the menu");
            });
        }

        [Fact]
        public void SettingsVolumesReachThePlayingMusicAndTheGameSounds()
        {
            GameSession.Play(s =>
            {
                s.StartLevel(0);
                // The cue is held looping so it is still playing when the settings clicks change
                // its volume.
                HoldMusic(s, "game");
                SoundEffectInstance music = s.Do(() => Playing(s)["game"]);
                s.Click(s.Do(() => s.Ui.GetSettingsBoundingBox()));
                s.Until(() => s.State == "SETTINGS", "the settings panel");
                SettingsScreen settings = s.Get<SettingsScreen>("settings");
                s.Click(s.Do(() => settings.GetMusicUpBoundingBox()));
                s.Click(s.Do(() => settings.GetSoundDownBoundingBox()));
                // One step is 0.05, so 0.55 after one Music Up click and 0.45 after one Sound Down
                // click rely on both volumes starting at 0.5.
                s.Until(() => music.Volume == 0.55f, "the playing music at 0.55");
                // The volume is changed on the instance already playing; Same fails if the music
                // was restarted as a new instance.
                Assert.Same(music, s.Do(() => Playing(s)["game"]));
                Assert.Equal(0.45f, s.Do(() => Volumes(s)["Game"]));
                // The looped track would never end by itself, so all sound is stopped before the
                // session closes.
                s.Do(() => s.Sound.StopAll());
            });
        }

        [Fact]
        public void AfterTheLastLevelTheGameShowsTheDemoSplash()
        {
            GameSession.Play(s =>
            {
                ToMenu(s);
                s.Click(s.Do(() => s.Get<MenuScreen>("menu").GetStartBoundingBox()));
                s.Until(() => s.State == "DIALOG", "the intro");
                // LOAD with CurrentLevel 2 loads level 2 directly from the intro without playing
                // levels 0 and 1.
                s.Do(() => { s.Set("CurrentLevel", 2); s.Set("CurrentState", Constants.GameStates.LOAD); });
                s.Until(() => s.State == "DIALOG" && s.Map.Title == LevelName(2), "level 2's intro");
                s.Click(s.Do(() => s.Get<IntroScreen>("intro").GetBoundingBox()));
                s.Until(() => s.State == "GAME", "play");
                // Level 2 is won: the end screen's click goes past the last level.
                s.Do(() => s.Set("CurrentState", Constants.GameStates.END_LEVEL));
                s.Click(512, 384);
                s.Until(() => s.State == "DEMO_SPLASH", "the demo splash");
                // The level counter still advances to 3 when there is no level 3, and the demo
                // splash is shown instead of an intro.
                Assert.Equal(3, s.Do(() => s.Get<int>("CurrentLevel")));
            });
        }

        /// <summary>
        /// Resolved against the test binary's folder; the save test also uses its directory as the
        /// Data folder.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(AppContext.BaseDirectory, "Data", "settings.dat");

        private static void ToMenu(GameSession s)
        {
            s.Click(512, 384);
            s.Until(() => s.State == "MENU", "the menu");
        }

        /// <summary>The upper-cased name of a level in Data/levels.dat, as the intro shows it.</summary>
        private static string LevelName(int index)
        {
            XmlDocument doc = new XmlDocument();
            // The file is decrypted with the game's own library and read as XML; index counts
            // LEVEL nodes from 0 in document order, matching the game's level numbers.
            doc.LoadXml(BMGLibrary.Utility.DecryptData(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "levels.dat"))));
            return doc.SelectNodes("LEVELS/LEVEL")[index]["NAME"].InnerText.ToUpper();
        }

        private static Dictionary<string, SoundEffectInstance> Playing(GameSession s)
        {
            // The sound player's private map from cue name to running instance, read by field
            // name.
            return s.Get<Dictionary<string, SoundEffectInstance>>("playing", s.Sound);
        }

        private static Dictionary<string, float> Volumes(GameSession s)
        {
            // The sound player's private map from volume category, such as "Music" or "Game", to
            // its level.
            return s.Get<Dictionary<string, float>>("volumes", s.Sound);
        }

        private static void WaitMusic(GameSession s, string cue)
        {
            // Only waits for the cue to start; it does not check that other cues have stopped,
            // which the tests assert separately.
            s.Until(() => s.Sound.IsPlaying(cue), cue + " music");
        }

        /// <summary>
        /// Waits for a music cue to play, then swaps its instance for a looping one, as the real
        /// tracks were long and the placeholder WAVs last one second: it then only stops when the
        /// game stops it (a test that holds music stops all sound at its end).
        /// </summary>
        private static void HoldMusic(GameSession s, string cue)
        {
            s.Until(() => s.Sound.IsPlaying(cue), cue + " music");
            s.Do(() =>
            {
                // A fresh instance is made from the loaded effect so looping can be set before it
                // plays.
                SoundEffectInstance track = s.Get<Dictionary<string, SoundEffect>>("effects", s.Sound)[cue].CreateInstance();
                track.IsLooped = true;
                // Copying the current volume keeps the volume checks that follow valid.
                track.Volume = Playing(s)[cue].Volume;
                s.Sound.Stop(cue);
                track.Play();
                // Replacing the dictionary entry makes later lookups and volume changes reach the
                // looped instance instead of the stopped one.
                Playing(s)[cue] = track;
            });
        }
    }
}
