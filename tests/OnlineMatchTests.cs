/*
 * Plays online matches between two users of the in-process server, switching phones with Online.As
 * so that each player runs on their own saved data. Matches are set up directly on the server's
 * World under its sync lock with fixed racks, then driven through the Game screen: tiles are
 * dragged from the rack onto board squares, buttons are clicked, and waits check both the screen
 * and the server's Match fields such as estado, points, rack and lastAction. Phone notifications
 * are imitated with Host.Send. The last test opens a match from a pending-match setting, holds a
 * request open on a silent listener and reads the debug scene's log.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>An online match: two players, each on their own phone (data folder), one server.</summary>
    public class OnlineMatchTests
    {
        static global::Game Screen { get { return Host.Component<global::Game>(); } }

        /// <summary>
        /// A match screen counts as ready only once the screen, its logic, the logic's board and
        /// the screen's board all exist; the tests wait on this before reading tiles or squares.
        /// </summary>
        static bool Loaded() { return Screen != null && Screen.logica != null && Screen.logica.ftablero != null && Screen.tablero != null; }

        /// <summary>
        /// Invites b on a's behalf and deals, then overwrites both racks with the given strings,
        /// one character per tile, so each test knows exactly which tiles each player holds. All of
        /// this happens under world.sync, so the server's request handling does not see a
        /// half-built match.
        /// </summary>
        static Match Dealt(User a, User b, string rack1, string rack2)
        {
            lock (Online.world.sync)
            {
                Match m = Online.world.Invite(a, b.id, false);
                Online.world.Deal(m);
                m.rack1 = rack1.ToList();
                m.rack2 = rack2.ToList();
                return m;
            }
        }

        /// <summary>As that user: the game list, then Enter on the match.</summary>
        static void Enter(User u)
        {
            Online.As(u);
            Online.OpenList(u);
            Play.Click("Enter");
            // Also waits for the first rack slot to be filled, since Lay takes its tiles from
            // fichas_disponibles.
            Assert.True(Online.Wait(() => Loaded() && Screen.fichas_disponibles[0] != null));
        }

        static void Lay(string tiles, int x, int y, bool across)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                // This is the first tile of that character still in state esperando; First throws
                // if the rack has no such tile left.
                Ficha f = Screen.fichas_disponibles.First(t => t != null && t.tipo == tiles[i] && t.status == StatusType.esperando);
                Rect r = f.getRect();
                Rect b = Screen.rect_tablero;
                // The i-th tile goes along x when across and along y otherwise, and is dropped on
                // the square's centre, the board origin plus (square + 0.5) times Ficha.bw. For
                // example, the third tile of an across word at (5, 7) lands on square (7, 7).
                int cx = across ? x + i : x, cy = across ? y : y + i;
                Host.Drag(r.x + r.width / 2, r.y + r.height / 2, b.x + (cx + 0.5f) * Ficha.bw, b.y + (cy + 0.5f) * Ficha.bw);
            }
        }

        [Fact]
        public void TwoPlayersPlayChatAndFinish()
        {
            Online.Fresh();
            User ann = Online.User("Ann"), bob = Online.User("Bob");
            // Ann's rack starts with 1+2=3, which she lays on squares (5, 7) to (9, 7). Bob's rack
            // holds = and 3 to lay downward from her 3 at (9, 7), filling (9, 8) and (9, 9).
            Match m = Dealt(ann, bob, "1+2=345678", "3=3456789+");

            Enter(ann);
            Lay("1+2=3", 5, 7, true);
            Play.Click("Play");
            // estado goes to 2 once Ann has moved and back to 1 after Bob's move below.
            Assert.True(Online.Wait(() => m.estado == 2 && !Screen.mi_turno));
            Assert.True(m.points1 > 0);
            Play.Click("Chat");
            Online.Type(0, "good luck");
            Play.Click("Send");
            Assert.True(Online.Wait(() => m.chats.Count == 1 && Play.Shows("good luck")));

            // Bob's turn shows in his list; he sees Ann's tiles and score, plays, then reads the chat.
            Online.As(bob);
            Online.OpenList(bob);
            Assert.True(Play.Shows("Your turn"));
            Play.Click("Enter");
            Assert.True(Online.Wait(() => Loaded() && Screen.tablero[9, 7] != null));
            // Ann has made one move, so her total and the gain of her last move are the same
            // number.
            Assert.True(Play.Shows(m.points1 + " (+" + m.points1 + ")"));
            Lay("=3", 9, 8, false);
            Play.Click("Play");
            Assert.True(Online.Wait(() => m.estado == 1 && m.points2 > 0));
            // Stands in for the phone's message that Ann wrote in the chat.
            Host.Send("refreshChat", "Ann");
            Assert.True(Online.Wait(() => Play.Shows("good luck")));

            // Ann is told of Bob's move by the phone, and both pass to the end; Rematch invites again.
            Online.As(ann);
            Enter(ann);
            Host.Send("refreshGame", "Bob");
            Assert.True(Online.Wait(() => Screen.tablero[9, 9] != null && Play.Shows("It's your turn.")));
            Play.Click("Pass");
            Assert.True(Online.Wait(() => m.estado == 2));
            // Bob's pass is made on the server directly, since his phone is not the one running;
            // after both passes the screen offers Rematch.
            lock (Online.world.sync) Online.world.Pass(m, bob);
            Host.Send("refreshGame", "Bob");
            Assert.True(Online.Wait(() => Play.Shows("Rematch")));
            Play.Click("Rematch");
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("You invited Bob")));
            Assert.True(Play.Shows("Finished games"));
            Play.NoErrors();
        }

        [Fact]
        public void MovesAreCheckedBeforeSendingAndResignEndsTheMatch()
        {
            Online.Fresh();
            User ann = Online.User("Ann"), bob = Online.User("Bob");
            Match m = Dealt(ann, bob, "1+2=345678", "3=3456789+");
            Online.As(bob);
            // Uses the web layer without screens: before Ann has moved, Bob posts 3=3 across
            // squares (6, 7) to (8, 7), and the server answers 404.
            WebSystem.UID = bob.uid;
            GameLogicWeb web = new GameLogicWeb(m.id, bob.id);
            web.loadTablero();
            Assert.Equal(404, web.post("3=3".ToList(), new List<int> { 6, 7, 8 }, new List<int> { 7, 7, 7 }, bob.id));

            Enter(ann);
            // 1=2 is a false equation, so the server refuses the move and Ann's rack stays exactly
            // as dealt.
            Lay("1=2", 6, 7, true);
            Play.Click("Play");
            Assert.True(Online.Wait(() => Play.Shows("Your equation is incorrect.")));
            Assert.Equal("1+2=345678", new string(m.rack1.ToArray()));
            Play.Click("Clear");
            // The first Swap click starts the choice, the tap marks the 5 tile, and the second
            // Swap sends the swap.
            Play.Click("Swap");
            Rect r = Screen.fichas_disponibles.First(f => f.tipo == '5').getRect();
            Host.ClickAt(r.x + 5, r.y + 5);
            Play.Click("Swap");
            Assert.True(Online.Wait(() => m.estado == 2 && Play.Shows("Resign")));
            Assert.Equal("swap1", m.lastAction);
            Assert.Equal(10, m.rack1.Count);
            Play.Click("Resign");
            // The second call confirms the resignation.
            Play.Click("Resign", 2);
            Assert.True(Online.Wait(() => Host.Scene == "GameList" && Play.Shows("Finished games")));
            // 10 is the finished state, the same value that the screen tests use for a match
            // listed under Finished games.
            Assert.Equal(10, m.estado);
            Assert.Equal("resign2", m.lastAction);
            Play.NoErrors();
        }

        [Fact]
        public void ANotificationOpensItsMatchAndTheDebugSceneLogsTheRefusal()
        {
            Online.Fresh();
            User ann = Online.User("Ann"), bob = Online.User("Bob");
            Match m = Dealt(ann, bob, "1+2=345678", "3=3456789+");
            Online.As(ann);
            System.Environment.SetEnvironmentVariable("GAME_PENDING_MATCH", m.id.ToString());
            try
            {
                Host.Start("StartGame");
                Assert.Equal("Game", Host.Scene);
                Assert.True(Online.Wait(() => Loaded() && Screen.mi_turno));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("GAME_PENDING_MATCH", null);
            }

            // A server that has taken the request and not answered yet: the screen waits for it.
            System.Net.Sockets.TcpListener slow = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            slow.Start();
            WebSystem.baseURL = "http://" + slow.LocalEndpoint + "/";
            Host.Start("Game");
            // AcceptTcpClient blocks until the screen's request connects; the frame is then drawn
            // while that connection is open and unanswered.
            using (System.Net.Sockets.TcpClient taken = slow.AcceptTcpClient())
            {
                Host.Frame();
                Assert.True(Play.Shows("Loading..."), Host.ScreenText());
            }
            slow.Stop();

            WebSystem.baseURL = ServerProxy.Url + "/";
            Host.Start("test");
            // The test scene's request comes back with codigo_error 1, which appears both in its
            // summary line and inside the logged JSON answer.
            Assert.Contains("partida 9327: codigo_error 1", Host.log);
            Assert.Contains(Host.log, l => l.Contains("\"codigo_error\":1"));
        }
    }
}
