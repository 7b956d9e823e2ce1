/*
 * Runs social sign-in and the friends list through the screens, against the in-process server of
 * Online. The account and its friends come from two environment variables, which Account sets and
 * Dispose clears after each test, since xUnit disposes the test class instance after each one.
 * Friends are "id:name" pairs joined by ';', with ids starting at 2001. Social registers users
 * directly in Online.world, and Online.Wait polls until a condition holds.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Social sign-in on the phone stand-in: the account and its friends come from settings.</summary>
    public class SocialTests : IDisposable
    {
        public void Dispose()
        {
            // Both variables are cleared so that a test configuring no account is not affected by
            // an earlier one.
            Environment.SetEnvironmentVariable("GAME_SOCIAL_ACCOUNT", null);
            Environment.SetEnvironmentVariable("GAME_SOCIAL_FRIENDS", null);
        }

        static void Account(int friends)
        {
            Environment.SetEnvironmentVariable("GAME_SOCIAL_ACCOUNT", "9001,Zoe Social,zoe@example.org");
            // For example, Account(3) gives "2001:Friend 1;2002:Friend 2;2003:Friend 3".
            Environment.SetEnvironmentVariable("GAME_SOCIAL_FRIENDS", string.Join(";", Enumerable.Range(1, friends).Select(i => (2000 + i) + ":Friend " + i)));
        }

        static User Social(string alias, long id)
        {
            // Holds world.sync while adding, so the change does not interleave with other code
            // that locks it.
            lock (Online.world.sync) return Online.world.AddUser(alias, alias.ToLowerInvariant() + "@example.org", id);
        }

        [Fact]
        public void TheSocialButtonCreatesTheAccountAndLaterStartsLogInByThemselves()
        {
            Online.Fresh();
            Account(3);
            User f1 = Social("Friend1", 2001);
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Play.Click("fb_text");
            // A new account lands on the tutorial. After one more frame, the user has the
            // configured social id and alias, with the registered friend 2001 among its friends.
            Assert.True(Online.Wait(() => Host.Scene == "Tutorial"));
            Host.Frame();
            User zoe = Online.world.users.Single(u => u.social == 9001);
            Assert.Equal("Zoe Social", zoe.alias);
            Assert.Contains(f1.id, zoe.friends);

            // After a restart, the same button ends on the account's own games list instead.
            Online.Restart();
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Assert.True(Online.Wait(() => Play.Shows("Zoe Social's games")), Host.ScreenText() + string.Join("\n", Host.records) + string.Join("\n", Host.errors));

            // From the other screens' social buttons, and from the web page's login message.
            foreach (string screen in new[] { "LoginUser", "CreateUser" })
            {
                Online.Restart();
                Host.Start(screen);
                Play.Click("fb_text");
                Assert.True(Online.Wait(() => Host.Scene == "GameList"), screen);
            }
            Online.Restart();
            Host.Start("StartLogin");
            // The web page's login message gives id, name and e-mail separated by '#'. Afterwards
            // there is still only one user with that social id.
            Host.Send("DatosLogin", "9001#Zoe Social#zoe@example.org");
            Assert.True(Online.Wait(() => Host.Scene == "GameList"));
            Assert.Single(Online.world.users, u => u.social == 9001);
            Play.NoErrors();
        }

        [Fact]
        public void WithNoAccountConfiguredTheSocialLoginFails()
        {
            Online.Fresh();
            Host.Start("StartLogin");
            Play.Click("fb_text");
            Host.RunFor(2);
            // No account is configured, since Dispose cleared it.
            Assert.Contains("social login failed", Host.records);
            Assert.Equal("StartLogin", Host.Scene);
            Assert.Empty(Online.world.users);
        }

        [Fact]
        public void TheFriendsListPagesShowsPhotosAndInvites()
        {
            Online.Fresh();
            // There are 45 friends at 20 to a page, so three pages. Of friends 1 to 20 only 2002
            // is registered, so page 1 has one Play button and 19 Invite buttons.
            Account(45);
            User f2 = Social("Friend2", 2002);
            Social("Friend30", 2030);
            Social("Friend44", 2044);
            User zoe = Social("Zoe Social", 9001);
            Online.SignIn(zoe);
            PlayerPrefs.SetInt("is_facebook", 1);
            PlayerPrefs.Save();
            Online.OpenList(zoe);
            Play.Click("Invite");
            Assert.Equal("FriendList", Host.Scene);
            FriendList list = Host.Component<FriendList>();
            Assert.True(Online.Wait(() => !list.loading && list.fbregisters.Count > 0 && Play.Shows("Page 1")));
            Assert.True(Play.Shows("Friend 20") && !Play.Shows("Friend 21"));
            Assert.Single(Host.screen, d => d.kind == "button" && d.text == "Play");
            Assert.Equal(19, Host.screen.Count(d => d.kind == "button" && d.text == "Invite"));
            Assert.True(Online.Wait(() => Play.Shows("http://graph.facebook.com/2003/picture?width=180&height=180")));

            // Friend 2 shows Play, so the third Invite belongs to Friend 4. That is why the post
            // goes to 2004 and that button is turned off.
            Play.Click("Invite", 3);
            Assert.Contains(Host.records, r => r.StartsWith("post 2004 "));
            Assert.False(Host.screen.Where(d => d.text == "Invite").ElementAt(2).enabled);
            Play.Click("Textures/ic_next");
            Assert.True(Play.Shows("Page 2") && Play.Shows("Friend 40"));
            Play.Click("Textures/ic_next");
            // Page 3 ends at Friend 45 and has no next button.
            Assert.True(Play.Shows("Page 3") && Play.Shows("Friend 45") && !Host.Click("Textures/ic_next"));
            Play.Click("Textures/ic_prev");
            Play.Click("Textures/ic_prev");
            // Back on page 1, Play invites Friend2 to a game, which opens the game list.
            Play.Click("Play");
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("You invited Friend2")));
            // The rival's photo in the game list.
            Assert.True(Online.Wait(() => Play.Shows("image 180x180")));

            Play.Click("Ranking");
            Assert.True(Online.Wait(() => Play.Shows("http://graph.facebook.com/9001/picture?width=180&height=180")), Host.ScreenText());

            // With the session refused, the friends still show, none of them as registered.
            WebSystem.UID = "lost";
            FriendList.action = "fb";
            Host.Start("FriendList");
            Assert.True(Online.Wait(() => !Host.Component<FriendList>().loading && Play.Shows("Friend 2")), Host.ScreenText() + string.Join("\n", Host.errors));
            Assert.DoesNotContain(Host.screen, d => d.kind == "button" && d.text == "Play");
            Play.NoErrors();
        }

        [Fact]
        public void TheSocialLoginEndsItsWaitOnARefusalAndWithNoServer()
        {
            Online.Fresh();
            Account(0);
            // The account's name is taken by another user, so creating it is refused.
            Online.User("Zoe Social");
            Host.Start("StartLogin");
            StartLogin login = Host.Component<StartLogin>();
            Play.Click("fb_text");
            Assert.True(Online.Wait(() => login.response == 302 && !login.loading2));

            Online.Restart();
            // Online.Gone gives an address with no server behind it. The wait ends with loading2
            // off while loading stays on.
            WebSystem.baseURL = Online.Gone();
            Host.Start("StartLogin");
            login = Host.Component<StartLogin>();
            Play.Click("fb_text");
            Assert.True(Online.Wait(() => login.loading && !login.loading2));
            Play.NoErrors();
        }

        [Fact]
        public void WinsArePostedWhenSignedInSocially()
        {
            Play.Fresh();
            WebSystem.is_facebook = true;
            PlayerPrefs.SetInt("currentLevel", 4);
            PlayerPrefs.Save();
            Play.SaveMatch("2=2", "", "9999999999", "", 1);
            Host.Start("StartGame");
            Host.ClickAt(200, 270);
            Play.Click("Continue");
            global::Game game = Host.Component<global::Game>();
            Ficha[] rack = game.fichas_disponibles;
            for (int i = 0; i < 3; i++)
            {
                Rect r = rack[i].getRect();
                // Drags three rack tiles onto row 7, columns 6 to 8, using bw alone as the tile
                // size at scale 1. Playing the whole rack 2=2 ends the match.
                Host.Drag(r.x + 5, r.y + 5, game.rect_tablero.x + (6 + i + 0.5f) * Ficha.bw, game.rect_tablero.y + 7.5f * Ficha.bw);
            }
            Play.Click("Play");
            Assert.True(Online.Wait(() => game.logica.estado == 10));
            Host.Frame();
            // The win at level 4 is posted, which shows up as an autopost record.
            Assert.Contains("autopost I mastered the addition in the equation island!", Host.records);
            Play.NoErrors();
        }
    }
}
