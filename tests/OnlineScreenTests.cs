/*
 * Exercises the lobby screens against the in-process server: the game list, new game, friend list,
 * search, contacts and ranking. Matches are placed on the World directly with Made; each test then
 * opens the list as a user and checks the shown text, the server's records and the scene after
 * each click. One test points WebSystem.baseURL at an address where nothing listens and checks
 * that every screen's loading flag clears instead of waiting forever.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game list, new game, friends, search and ranking screens on the server stand-in.</summary>
    public class OnlineScreenTests
    {
        /// <summary>
        /// An estado of 0 leaves a bare invitation and any positive value deals the match; 10 also
        /// marks it finished, while other values only deal it.
        /// </summary>
        static Match Made(User a, User b, int estado)
        {
            lock (Online.world.sync)
            {
                Match m = Online.world.Invite(a, b.id, false);
                if (estado > 0) Online.world.Deal(m);
                if (estado == 10) m.estado = 10;
                return m;
            }
        }

        [Fact]
        public void TheGameListAnswersInvitationsAndManagesMatches()
        {
            Online.Fresh();
            User ann = Online.User("Ann"), bob = Online.User("Bob"), cid = Online.User("Cid"), dan = Online.User("Dan");
            // Ann ends up with two invitations to her, one from her, one finished match against
            // Bob, and a dealt match on which the list shows Waiting for Cid.
            Made(bob, ann, 0);
            Made(cid, ann, 0);
            Made(ann, dan, 0);
            Made(ann, bob, 10);
            Match theirs = Made(cid, ann, 1);
            Online.OpenList(ann);
            foreach (string s in new[] { "Waiting for response", "Bob invited you", "Cid invited you", "You invited Dan", "Waiting for an opponent", "Waiting for Cid", "Finished games", "Ann vs Bob", "now" })
                Assert.True(Play.Shows(s), s + "\n" + Host.ScreenText());

            // Reject removes Cid's invitation here, while Bob's stays for the Accept at the end.
            Play.Click("Reject");
            Assert.True(Online.Wait(() => !Play.Shows("Cid invited you")));
            Play.Click("Cancel");
            Assert.True(Online.Wait(() => !Play.Shows("You invited Dan")));
            Play.Click("Drop");
            Assert.True(Online.Wait(() => !Play.Shows("Ann vs Bob")));
            // Nudge on the match with Cid adds one chat message to it on the server.
            Play.Click("Nudge");
            Assert.True(Online.Wait(() => theirs.chats.Count == 1));
            Play.Click("Invite");
            Assert.Contains(Host.records, r => r.StartsWith("share "));
            Play.Click("Accept");
            Assert.True(Online.Wait(() => Host.Scene == "Game"));
            // Accepting deals Bob's invitation, so its estado becomes 1 and the Game scene opens.
            Assert.Equal(1, Online.world.matches.First(m => m.user1 == bob.id).estado);
            Play.NoErrors();
        }

        [Fact]
        public void NewGameFindsOpponentsAndFriends()
        {
            Online.Fresh();
            User ann = Online.User("Ann"), bob = Online.User("Bob");
            Online.OpenList(ann);
            Play.Click("New Game");
            // A random request that nobody has taken yet shows as waiting for an opponent.
            Play.Click("Random opponent");
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("Waiting for an opponent")));

            Play.Click("New Game");
            Play.Click("With friends");
            Assert.Equal("FriendList", Host.Scene);
            // The first Search opens the search field and the second one sends the typed text; the
            // partial name bo is enough to find Bob.
            Play.Click("Search");
            Online.Type(0, "bo");
            Play.Click("Search");
            Assert.True(Online.Wait(() => Play.Shows("Bob")));
            Play.Click("Add friend");
            Assert.True(Online.Wait(() => Host.Scene == "FriendList" && Play.Shows("Bob")));
            // Adding a friend changes the server's record: Ann's friends now hold Bob's id.
            Assert.Contains(bob.id, ann.friends);
            Play.Click("Refresh");
            // This waits for the refresh's own flag, loading2, to clear and not only for Bob's
            // name, which is already on screen.
            Assert.True(Online.Wait(() => !Host.Component<FriendList>().loading2 && Play.Shows("Bob")));
            Play.Click("Play");
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("You invited Bob")));

            // Challenge from the search, and the contacts screen by its scene name.
            Play.Click("New Game");
            Play.Click("Recent opponents");
            Assert.True(Play.Shows("Recent opponents"));
            Host.Start("SearchFriends");
            Online.Type(0, "bob@example.org");
            Play.Click("Search");
            Assert.True(Online.Wait(() => Play.Shows("Challenge")));
            Play.Click("Challenge");
            Assert.True(Online.Wait(() => Host.Scene == "GameList"));
            // Two matches from Ann to Bob: the one started from the friend list and this
            // challenge.
            Assert.Equal(2, Online.world.matches.Count(m => m.user1 == ann.id && m.user2 == bob.id));
            Host.Start("FindContacts");
            Assert.True(Online.Wait(() => Play.Shows("Bob") && Play.Shows("Play")));
            Play.NoErrors();
        }

        [Fact]
        public void EveryWaitEndsWhenTheServerCannotBeReached()
        {
            Online.Fresh();
            User ann = Online.User("Ann");
            Online.User("Bob");
            Online.OpenList(ann);
            // up keeps the working address so the test can switch back to it; down is a loopback
            // port that was opened and closed again, so requests to it fail.
            string up = WebSystem.baseURL, down = Online.Gone();

            // The row buttons of the world ranking and of a search.
            Ranking.type = "world";
            Host.Start("Ranking");
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading && Play.Shows("Bob")));
            WebSystem.baseURL = down;
            // Each row button is clicked while the server is gone; its loading2 flag must clear
            // once the request fails.
            foreach (string button in new[] { "Add friend", "Challenge" })
            {
                Play.Click(button);
                Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading2), button);
            }
            WebSystem.baseURL = up;
            Host.Start("SearchFriends");
            Online.Type(0, "bo");
            Play.Click("Search");
            Assert.True(Online.Wait(() => Play.Shows("Bob")));
            WebSystem.baseURL = down;
            SearchFriends search = Host.Component<SearchFriends>();
            foreach (string button in new[] { "Add friend", "Challenge" })
            {
                Play.Click(button);
                Assert.True(Online.Wait(() => !search.loading2), button);
            }
            Host.Start("GameList");
            Assert.True(Online.Wait(() => !Host.Component<GameList>().loading));
            Host.Frame();
            // After the failed reload the list stays on screen, still titled with Ann's name.
            Assert.True(Host.Scene == "GameList" && Play.Shows("Ann's games"));
            Host.Start("FriendList");
            Assert.True(Online.Wait(() => !Host.Component<FriendList>().loading));
            Host.Start("FindContacts");
            Assert.True(Online.Wait(() => !Host.Component<FindContacts>().loading));
            // The ranking takes its error path, back to login.
            Host.Start("Ranking");
            // Any scene other than Ranking passes this check.
            Assert.True(Online.Wait(() => Host.Scene != "Ranking"));
            Host.Start("LoginUser");
            Online.Type(0, "ann");
            Online.Type(1, "secret");
            Play.Click("Enter");
            Assert.True(Online.Wait(() => !Host.Component<LoginUser>().loading));
            Host.Start("CreateUser");
            Online.Type(0, "carl");
            Online.Type(1, "carl@example.org");
            Play.Click("Register");
            Assert.True(Online.Wait(() => !Host.Component<CreateUser>().loading));
            Play.NoErrors();
        }

        [Fact]
        public void RankingPagesTabsAndRowButtons()
        {
            Online.Fresh();
            User ann = Online.User("Ann");
            // Twenty-five players rank above Ann, at 1300 to 1324, while she shows 1200 points, so
            // in the world ranking P24 is first and Ann is 26th.
            for (int i = 0; i < 25; i++) Online.User("P" + i).elo = 1300 + i;
            Online.OpenList(ann);
            Play.Click("Ranking");
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading));
            Assert.True(Play.Shows("1. Ann") && Play.Shows("Page 1"));
            // Ann's friends ranking holds only her, so there is no next page and Host.Click finds
            // no button to press.
            Assert.False(Host.Click("Textures/ic_next"));

            // The tabs: friends (current, disabled), country, world.
            Drawn[] tabs = Host.screen.Where(d => d.kind == "button" && d.text == "Textures/button").ToArray();
            Assert.False(tabs[0].enabled);
            // Taps just inside the corner of the third tab, the world tab.
            Host.ClickAt(tabs[2].rect.x + 5, tabs[2].rect.y + 5);
            Assert.Equal("world", Ranking.type);
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading && Play.Shows("P24")));
            Assert.True(Play.Shows("26. Ann") && Play.Shows("1200 points"));
            Play.Click("Textures/ic_next");
            // Page 2 holds P0, the lowest of the 25 players, and still shows Ann's row, as page 1
            // did.
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading && Play.Shows("Page 2") && Play.Shows("26. Ann") && Play.Shows("P0")));
            Play.Click("Textures/ic_prev");
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading && Play.Shows("Page 1") && Play.Shows("P24")));

            // Challenge acts on the top row, P24.
            Play.Click("Challenge");
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("You invited P24")));
            Play.Click("Ranking");
            // Clicks the third tab again, near its left edge at a fixed height, to reload the
            // world ranking.
            Host.ClickAt(Host.screen.Where(d => d.kind == "button" && d.text == "Textures/button").ElementAt(2).rect.x + 5, 150);
            Assert.True(Online.Wait(() => !Host.Component<Ranking>().loading && Play.Shows("P24")));
            Play.Click("Add friend");
            Assert.True(Online.Wait(() => Host.Scene == "FriendList"));
            // Add friend on the top row leaves for FriendList, and Ann, who had no friends before,
            // now has exactly one.
            Assert.Single(ann.friends);
            Play.NoErrors();
        }
    }
}
