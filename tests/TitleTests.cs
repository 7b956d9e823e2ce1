/*
 * Tests for the title screen, credits, tutorial and "Moved" screens, driven by starting scenes
 * through Host and acting through Play clicks, key presses and timed runs. Each test resets saved
 * state first, with Play.Fresh or Online.Fresh, so earlier runs do not leak PlayerPrefs values.
 * Outcomes are read from what is drawn on screen, the Host.records log of side effects such as
 * opened URLs and purchases, the scene name, PlayerPrefs, and fields on Globals and scene
 * components.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The title screen, its prompts, launches and the lite version; the small screens.</summary>
    public class TitleTests
    {
        /// <summary>
        /// Product id checked in the "buy" record after the removal button is pressed, and later
        /// passed to billing to confirm the purchase.
        /// </summary>
        const string RemoveAds = "com.melrotia.angrynumbers.removeads";

        /// <summary>
        /// Reads the equation the title's tiles spell right now by joining the part of each tile
        /// texture name after the 19-character "Textures/fitxa_512_" prefix, in screen order. For
        /// example, tiles "...1", "...+", "...1", "...igual", "...2" give "1+1igual2".
        /// </summary>
        static string Tiles()
        {
            return string.Concat(Host.screen.Where(d => d.kind == "texture" && d.text.StartsWith("Textures/fitxa_512_")).Select(d => d.text.Substring(19)));
        }

        [Fact]
        public void TitleOpensAndPlayShowsTheIntroStoryThenTheLevelMap()
        {
            Play.Fresh();
            Host.Start("StartGame");
            Play.NoErrors();
            Assert.Contains(Host.screen, d => d.kind == "texture" && d.text.StartsWith("Textures/fitxa_512_"));
            // A click at this point on the title screen opens the intro story; the lite test uses
            // the same point.
            Host.ClickAt(200, 270);
            Assert.True(Play.Shows("The numbers of the island"));
            Play.Click("Continue");
            Assert.Equal("SingleGameIsland", Host.Scene);
            Assert.True(Play.Shows("Continue"));
            Play.NoErrors();
        }

        [Fact]
        public void TheTitleAnimatesAndItsButtonsAndQuitPromptWork()
        {
            Play.Fresh();
            Host.Start("StartGame");
            // At 4.5 seconds the tiles show the first equation, and 3 seconds later the next one,
            // so both waits pin the animation's timing.
            Host.RunFor(4.5f);
            string first = Tiles();
            Assert.Equal("1+1igual2", first);
            Host.RunFor(3);
            Assert.Equal("2x3igual6", Tiles());

            Play.Click("fbtext");
            Play.Click("twtext");
            Play.Click("Textures/pocketchange");
            Assert.Contains(Host.records, r => r.StartsWith("OpenURL http://www.facebook.com/"));
            Assert.Contains(Host.records, r => r.StartsWith("OpenURL http://twitter.com/"));
            Assert.Contains("PocketChange shop", Host.records);

            // The first Escape only opens the prompt, and the logout icon closes it without
            // quitting; a second Escape followed by the ok icon actually quits.
            Host.Key(KeyCode.Escape);
            Assert.True(Play.Shows("Do you want to quit this game?"));
            Play.Click("Textures/ic_logout");
            Assert.False(Play.Shows("Do you want to quit this game?"));
            Host.Key(KeyCode.Escape);
            Play.Click("Textures/ic_ok");
            Assert.True(Host.HasQuit);

            // The app has quit, so the title is restarted before the credits button is checked.
            Play.Restart();
            Host.Start("StartGame");
            Play.Click("info");
            Assert.Equal("Credits", Host.Scene);
            Play.NoErrors();
        }

        [Fact]
        public void LaunchesAreCountedAndTheBannerShowsOnceFromTheThird()
        {
            Online.Fresh();
            // Before each launch the lite flag is forced on, and only launches three and later
            // keep it. The banner appears on launch three only, so launch four shows it has been
            // shown once.
            for (int launch = 1; launch <= 4; launch++)
            {
                Play.Restart();
                Globals.isLite = true;
                Host.Start("StartGame");
                Assert.Equal(launch, PlayerPrefs.GetInt("NumExecutions", 0));
                Assert.Equal(launch >= 3, Globals.isLite);
                Assert.Equal(launch == 3, Play.Shows("Try our word game"));
            }
            Play.Restart();
            // Deleting this key makes the banner shown again; its trailing 7 matches the banner id
            // in the click report checked below.
            PlayerPrefs.DeleteKey("CrossPromoShown7");
            Host.Start("StartGame");
            // The banner is fetched online, so the test waits until its texture width reaches 240.
            Assert.True(Online.Wait(() => Host.Component<StartGame>().txtBanner.width == 240));
            // The quit prompt comes before the banner.
            Host.Key(KeyCode.Escape);
            Assert.True(Play.Shows("Do you want to quit this game?") && !Play.Shows("Try our word game"));
            Play.Click("Textures/ic_logout");
            Assert.True(Play.Shows("Try our word game"));
            Play.Click("Textures/ic_ok");
            Assert.Contains(Host.records, r => r.Contains("accion=click&id_banner=7"));
            Assert.False(Play.Shows("Try our word game"));
            Play.NoErrors();
        }

        [Fact]
        public void TheLiteVersionShowsTheInterstitialAndABoughtRemovalEndsIt()
        {
            Play.Fresh();
            // Two earlier executions plus a saved match mean this start keeps the lite flag and
            // that Continue resumes a game.
            PlayerPrefs.SetInt("NumExecutions", 2);
            PlayerPrefs.SetInt("currentLevel", 1);
            PlayerPrefs.Save();
            Play.SaveMatch("1+2=345678", "", "1234567890", "1234567890123456789", 1);
            Host.Start("StartGame");
            Assert.True(Globals.isLite);
            Assert.True(Phone.activity.adShown);
            Host.ClickAt(200, 270);
            Play.Click("Continue");
            global::Game game = Host.Component<global::Game>();
            Play.Click("Pass");
            Assert.True(Online.Wait(() => Play.Shows("Remove ads and break")));
            Assert.Contains("interstitial shown", Host.records);
            Play.Click("Remove ads and break");
            // Pressing the removal button only records a purchase request; the lite flag stays set
            // until billing confirms it.
            Assert.Contains("buy " + RemoveAds, Host.records);
            Assert.True(Globals.isLite);

            // Waits up to 30 for logica.estado to be 1 and for the player to have the turn again
            // before passing a second time.
            Assert.True(Host.RunUntil(() => game.logica.estado == 1 && game.mi_turno, 30));
            Play.Click("Pass");
            Assert.True(Online.Wait(() => Play.Shows("Remove ads and break")));
            // Right after the interstitial opens, Continue is not offered; it appears after 5.5
            // seconds.
            Assert.False(Play.Shows("Continue"), Host.ScreenText());
            Host.RunFor(5.5f);
            Play.Click("Continue");
            Assert.False(InterstitialScene.is_interstitial);

            Play.Click("Back");
            Play.Click("Back");
            Assert.Equal("StartGame", Host.Scene);
            Assert.True(Globals.isLite);
            // A confirmed purchase takes effect within one frame, which clears the lite flag and
            // hides the ad.
            Phone.billing.MarkBought(RemoveAds);
            Host.Frame();
            Assert.False(Globals.isLite);
            Assert.False(Phone.activity.adShown);
            Play.NoErrors();
        }

        [Fact]
        public void CreditsLoopAndLeadBack()
        {
            Play.Fresh();
            Host.Start("StartGame");
            Play.Click("info");
            Credits c = Host.Component<Credits>();
            Host.RunFor(1);
            // One second in, the first credit has faded in, with alpha above 0.5 and position
            // below 0.5.
            Assert.True(c.anim_pos < 0.5f && c.anim_alpha > 0.5f);
            Assert.True(Play.Shows("a Studio Example production"));
            // This runs for 52 seconds, ten steps of 5.2 each. An index below 3 afterwards shows
            // the credits wrapped back to the start.
            Host.RunFor(10 * 5.2f);
            Assert.True(c.current < 3, "the credits loop back to the first");
            Play.Click("More Games");
            Assert.Contains(Host.records, r => r.StartsWith("OpenURL market://search"));
            Play.Click("Back");
            Assert.Equal("StartGame", Host.Scene);
            Play.NoErrors();
        }

        [Fact]
        public void HowToPlayAndMovedScreens()
        {
            Play.Fresh();
            Host.Start("Tutorial");
            // Starting the tutorial marks it done at once, before any page is read.
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialDone", 0));
            Host.RunFor(2);
            Assert.True(Play.Shows("Welcome to Number Island!"));
            Play.Click("Next");
            Assert.True(Play.Shows("You can play against"));
            Play.Click("Repeat");
            Assert.True(Play.Shows("Welcome to Number Island!"));
            // Eleven more Next clicks after Repeat reach the final page.
            for (int i = 0; i < 11; i++) Play.Click("Next");
            Assert.True(Play.Shows("Are you ready?"));
            Play.Click("Next");
            Assert.Equal("Game", Host.Scene);

            Host.Start("Moved");
            Assert.True(Play.Shows("Download the new game"), Host.ScreenText());
            // These two clicks pick two of the screen's buttons by index.
            Play.Click("Textures/button", 1);
            Play.Click("Textures/button", 2);
            Assert.Contains("OpenURL " + Globals.url_android_full, Host.records);
            Assert.Contains(Host.records, r => r.StartsWith("OpenURL market://search"));
            Host.Key(KeyCode.Escape);
            Assert.True(Host.HasQuit);
            Play.NoErrors();
        }
    }
}
