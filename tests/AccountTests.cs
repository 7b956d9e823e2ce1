/*
 * Drives the account screens end to end against the in-process server. Each test resets the
 * program and the server with Online.Fresh, starts a scene, clicks and types through Host and
 * Play, and waits with Online.Wait for the network round trip before checking the shown text, the
 * scene name or the saved UID. The cases are registration through the tutorial, a wrong and then a
 * right password, an automatic login after a restart, each refusal of the registration form, and a
 * saved session the server does not know.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Accounts on the server stand-in: create, log out, log in, automatic login.</summary>
    public class AccountTests
    {
        [Fact]
        public void CreateAUserLogOutAndLogInAgain()
        {
            Online.Fresh();
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Assert.Equal("StartLogin", Host.Scene);
            Play.Click("... or create new user");
            Online.Type(0, "ann");
            Online.Type(1, "ann@example.org");
            Play.Click("Register");
            // The first login shows how to play, then the game list.
            Assert.True(Online.Wait(() => Host.Scene == "Tutorial"));
            // At most 20 clicks, so a tutorial that never ends makes the next wait fail instead of
            // looping forever.
            for (int i = 0; i < 20 && Host.Scene == "Tutorial"; i++) Play.Click("Next");
            Assert.True(Online.Wait(() => Play.Shows("ann's games")));

            Play.Click("Logout");
            Assert.Equal("StartLogin", Host.Scene);
            // Logout has to clear the saved UID; otherwise the next start would log in by itself,
            // as the restart below shows.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("UID", string.Empty));
            Play.Click("Login with existing user");
            Online.Type(0, "ann");
            Online.Type(1, "not-the-password");
            Play.Click("Enter");
            Assert.True(Online.Wait(() => Play.Shows("Incorrect login")), Host.ScreenText());
            // The server holds just this one user, so Single gives the password that registration
            // made; it would throw if there were none or several.
            Online.Type(1, Online.world.users.Single().password);
            Play.Click("Enter");
            Assert.True(Online.Wait(() => Host.Scene == "GameList"), Host.ScreenText() + string.Join("\n", Host.errors));

            // A new start logs in by itself with the saved id.
            Online.Restart();
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Assert.True(Online.Wait(() => Play.Shows("ann's games")));
            Play.NoErrors();
        }

        [Fact]
        public void CreateUserShowsEachRefusal()
        {
            Online.Fresh();
            Online.User("bob");
            Host.Start("CreateUser");
            // Each row gives a username, an email and the refusal expected. Bob exists from
            // Online.User as bob, so the third row shows that the taken-name check ignores case.
            string[][] cases =
            {
                new[] { "", "x@example.org", "You should enter your username" },
                new[] { "a!b", "x@example.org", "Wrong username" },
                new[] { "Bob", "x@example.org", "This username is already registered" },
                new[] { "carl", "", "You should enter your email" },
                new[] { "carl", "carl-at-example", "The email is incorrect" },
                new[] { "carl", "bob@example.org", "This email is already registered" },
            };
            foreach (string[] c in cases)
            {
                Online.Type(0, c[0]);
                Online.Type(1, c[1]);
                Play.Click("Register");
                Assert.True(Online.Wait(() => Play.Shows(c[2])), c[2] + "\n" + Host.ScreenText());
            }
            Play.NoErrors();
        }

        [Fact]
        public void AnUnknownSessionGoesBackToLogin()
        {
            Online.Fresh();
            // Only the phone has this uid and the server never created it, so the automatic login
            // is refused and the saved UID must end up empty.
            Online.SignIn(new GameServer.User { uid = "stale", alias = "ghost", id = 9 });
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Assert.True(Online.Wait(() => Host.Scene == "StartLogin" && PlayerPrefs.GetString("UID", "") == ""), Host.ScreenText() + string.Join("\n", Host.records));
            Play.NoErrors();
        }
    }
}
