/*
 * Drives the single-player match logic directly, with no screen: moves, previews, passes and swaps
 * on GameLogicLocal, the Shunt evaluator, and CTablero's rating of free slots. Most tests call
 * Play.Fresh, then Saved writes a match with Play.SaveMatch and builds a GameLogicLocal on it, so
 * each test starts from a known board and known racks with player 1 to move. Post turns a string
 * into a straight run of tiles for post. The computer's reply arrives over time, so tests wait for
 * it with Host.RunUntil on the refresh flag or on estado.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The single-player match as Game joins it: GameLogicLocal, its rules and the computer.</summary>
    public class RulesTests
    {
        static GameLogicLocal Saved(string rack1, string cells = "", string rack2 = "1234567890", string bag = "1234567890123456789", int ialevel = 5)
        {
            Play.SaveMatch(rack1, cells, rack2, bag, ialevel);
            return new GameLogicLocal(0, ialevel);
        }

        /// <summary>
        /// Tiles go one cell apart from (x, y). For example, Post(g, "1=2", 6, 7) sends xs 6, 7, 8
        /// and ys 7, 7, 7; with across false, x stays and y steps instead. Returns post's code,
        /// which the tests expect to be 0 for an accepted move.
        /// </summary>
        static int Post(GameLogic g, string tiles, int x, int y, bool across = true, int me = 1)
        {
            List<int> xs = new List<int>(), ys = new List<int>();
            for (int i = 0; i < tiles.Length; i++) { xs.Add(across ? x + i : x); ys.Add(across ? y : y + i); }
            return g.post(tiles.ToList(), xs, ys, me);
        }

        /// <summary>A short equation the rack can make, found by trying its tiles.</summary>
        static string EquationFrom(List<char> rack)
        {
            // Searches the rack depth first and yields each prefix of 3 to 5 tiles before
            // extending it, so shorter candidates come first. Distinct stops the same character
            // being tried twice at one depth, and Remove takes away only one copy.
            IEnumerable<string> Words(string prefix, List<char> left)
            {
                if (prefix.Length >= 3) yield return prefix;
                if (prefix.Length == 5) yield break;
                foreach (char c in left.Distinct().ToList())
                {
                    List<char> rest = new List<char>(left);
                    rest.Remove(c);
                    foreach (string w in Words(prefix + c, rest)) yield return w;
                }
            }
            // Picks the first candidate that has an '=', a digit at both ends, no leading zero and
            // no "=0", and that Shunt accepts with error 0. The text is given a '\0' end, as in
            // the Shunt cases below. The result is null when no candidate passes.
            return Words(string.Empty, rack).FirstOrDefault(w =>
            {
                if (!w.Contains('=') || !char.IsDigit(w[0]) || !char.IsDigit(w[w.Length - 1]) || w.Contains("=0") || w[0] == '0') return false;
                Shunt.evaluate((w + "\0").ToCharArray());
                return Shunt.error == 0;
            });
        }

        /// <summary>
        /// The third argument only labels the case. Three matches run one after another on the same
        /// data folder, and each ends by deleting the saved match so that the next constructor does
        /// not resume it.
        /// </summary>
        [Theory]
        [InlineData(1, 0, "LEVEL 1")]
        [InlineData(4, 10, "LEVEL 19")]
        public void MatchAgainstTheComputer(int symlevel, int ialevel, string _)
        {
            Play.Fresh();
            for (int match = 0; match < 3; match++)
            {
                GameLogicLocal g = new GameLogicLocal(symlevel, ialevel);
                Assert.Equal(10, g.getFichas(1).Count);
                Assert.Contains('=', g.getFichas(1));
                string eq;
                // A deal that makes no short equation is dealt again.
                while ((eq = EquationFrom(g.getFichas(1))) == null) g = new GameLogicLocal(symlevel, ialevel);
                // The equation is centred on row 7: a 5-tile equation starts at x 5 and covers 5
                // to 9, while a 3-tile one starts at 6.
                Assert.Equal(0, Post(g, eq, 7 - eq.Length / 2, 7));
                Assert.True(g.puntos1 > 0);
                Assert.Equal(10, g.getFichas(1).Count);
                Assert.Equal(2, g.estado);
                Assert.True(Host.RunUntil(() => g.refresh, 30), "the computer did not move");
                Assert.Equal(1, g.estado);
                // Counts the filled cells over all 15 columns. More than the player's own tiles
                // means the computer laid some and must have scored; otherwise lastpoints2 stays
                // 0.
                int placed = Enumerable.Range(0, 15).Sum(i => g.ftablero[i].Count(c => c != ' '));
                Assert.True(placed > eq.Length ? g.lastpoints2 > 0 : g.lastpoints2 == 0);
                // After the player's pass, waits for either the end of the match or for passcount
                // to return to 0. If the match goes on, the player passes once more.
                Assert.True(g.pass(1) == 0 && Host.RunUntil(() => g.estado == 10 || g.passcount == 0, 30));
                if (g.estado != 10) g.pass(1);
                File.Delete(Path.Combine(Application.persistentDataPath, "single_player_match"));
            }
        }

        [Theory]
        [InlineData("1+2=3\0", 3f, 0)]
        [InlineData("-3+2=5-6\0", -1f, 0)]
        [InlineData("3*-2=-6 ", -6f, 0)]
        [InlineData("7/2=3.5", 0f, 2)]
        [InlineData("8/2=4\0", 4f, 0)]
        [InlineData("2+3*4=14\0", 14f, 0)]
        [InlineData("15+6=7*3=21\0", 21f, 0)]
        [InlineData("123=122+1\0", 123f, 0)]
        [InlineData("2+2=5\0", 4f, 1)]
        [InlineData("2+2=4=5\0", 4f, 1)]
        [InlineData("=5\0", 0f, 2)]
        [InlineData("5=\0", 0f, 2)]
        [InlineData("5+=5\0", 0f, 2)]
        [InlineData("5*/2=5\0", 0f, 2)]
        [InlineData("4/0=1\0", 0f, 3)]
        [InlineData("12 =3", 12f, 0)]
        public void ShuntEvaluatesAndReportsErrors(string text, float value, int error)
        {
            float v = Shunt.evaluate(text.ToCharArray());
            Assert.Equal(error, Shunt.error);
            // Shunt.error is static and is read right after the call. The value is compared only
            // for expected errors 0 and 1, as in "2+2=5", which returns 4 with error 1.
            if (error < 2) Assert.Equal(value, v);
        }

        [Fact]
        public void PostRefusesBrokenMovesWithTheirCodes()
        {
            Play.Fresh();
            GameLogicLocal g = Saved("123=45+678");
            // Player 2 posts while player 1 is to move.
            Assert.Equal(404, Post(g, "1=2", 6, 7, true, 2));
            // The rack holds no 9.
            Assert.Equal(405, Post(g, "9=9", 6, 7));
            Assert.Equal(501, g.post(new List<char>(), new List<int>(), new List<int>(), 1));
            // The three tiles lie on a diagonal.
            Assert.Equal(502, g.post("1=2".ToList(), new List<int> { 6, 7, 8 }, new List<int> { 6, 7, 8 }, 1));
            // The move is away from the centre of an empty board.
            Assert.Equal(512, Post(g, "1+2=3", 1, 1));
            // The move covers the centre, but 1=2 is false.
            Assert.Equal(560, Post(g, "1=2", 6, 7));

            g = Saved("4=45678+14");
            // There is a gap between columns 8 and 12.
            Assert.Equal(523, g.post("4=45".ToList(), new List<int> { 6, 7, 8, 12 }, new List<int> { 7, 7, 7, 7 }, 1));

            // Row 7 holds 2+2=4 in columns 5 to 9.
            g = Saved("123=45+678", "5,7=2;6,7=+;7,7=2;8,7==;9,7=4");
            // The cell (7,7) is already taken.
            Assert.Equal(505, Post(g, "1", 7, 7));
            // The move does not touch the tiles on the board.
            Assert.Equal(511, Post(g, "1+2=3", 1, 1));
            Assert.Equal(522, Post(g, "1", 1, 1));
            // 1+3=4 down from (10,7) also turns the row into 2+2=41.
            Assert.Equal(507, Post(g, "1+3=4", 10, 7, false));
            Assert.Equal(0, g.puntos1);
            // Placing =4 down from (9,8), under the 4 at (9,7), makes 4=4 in column 9, which is
            // accepted and scores.
            Assert.Equal(0, Post(g, "=4", 9, 8, false));
            Assert.True(g.puntos1 > 0);
        }

        [Fact]
        public void ScoringCountsBonusSquaresTheRootAndTheWholeRack()
        {
            Play.Fresh();
            // 4=4 on plain squares: 3 + 1 + 3, and floor(sqrt(4)) = 2.
            GameLogicLocal g = Saved("4=4567891+");
            Assert.Equal(0, Post(g, "4=4", 6, 7));
            Assert.Equal(9, g.lastpoints1);

            // 12=12 from (3,7), a double letter: 1*2 + 2 + 1 + 1 + 2, floor(sqrt(12)) = 3, and 30 for the whole rack.
            g = Saved("12=12");
            Assert.Equal(0, Post(g, "12=12", 3, 7));
            // 41 is 8 for the tiles, plus 3 for the root, plus 30 for the whole rack.
            Assert.Equal(41, g.lastpoints1);
        }

        [Fact]
        public void FakePostPreviewsTheMoveWithoutPlayingIt()
        {
            Play.Fresh();
            GameLogicLocal g = Saved("2+2=45678=");
            // The preview covers x 5 to 9 on row 7. It scores the move but leaves the board as it
            // was.
            GameLogic.FormulaResult[] r = g.fakePost("2+2=4".ToList(), Enumerable.Range(5, 5).ToList(), Enumerable.Repeat(7, 5).ToList(), 1, 10);
            Assert.True(g.checkCorrectFormulaResult(r));
            Assert.Equal(2, r.Length);
            Assert.Equal(4f, r[0].valor);
            Assert.True(g.lastpoints > 0);
            Assert.Equal(' ', g.ftablero[5][7]);
            r = g.fakePost("2+2=5".ToList(), Enumerable.Range(5, 5).ToList(), Enumerable.Repeat(7, 5).ToList(), 1, 10);
            Assert.False(g.checkCorrectFormulaResult(r));
            // A false equation sets lastpoints to -1.
            Assert.Equal(-1, g.lastpoints);
            // 4=4 with a lone 5 two cells further on is not one run.
            g.fakePost("4=45".ToList(), new List<int> { 5, 6, 7, 9 }, Enumerable.Repeat(7, 4).ToList(), 1, 10);
            Assert.Equal(-1, g.lastpoints);
        }

        [Fact]
        public void TheComputerRatesEachSlotByItsEmptyBonusSquares()
        {
            // 12=12 in row 7 from column 3, which is a double square; the row keeps its empty T, d and T.
            char[] board = new string(' ', 225).ToCharArray();
            for (int i = 0; i < 5; i++) board[7 * 15 + 3 + i] = "12=12"[i];
            CTablero t = new CTablero((new string(board) + "\0").ToCharArray());
            // Only the first pos entries of lista_espacios are read. The slot wanted has
            // orientacion 0 and starts at (7, 0).
            CEspacioLibre row = t.espacios.lista_espacios.Take(t.espacios.pos).First(e => e.orientacion == 0 && e.start.x == 7 && e.start.y == 0);
            Assert.Equal(1 + 9 + 1 + 9, row.valoracion);
        }

        [Fact]
        public void EveryActionIsSavedAndANewMatchResumesIt()
        {
            Play.Fresh();
            GameLogicLocal g = Saved("4=4567891+");
            Assert.Equal(0, Post(g, "4=4", 6, 7));
            // After the computer's reply, the new GameLogicLocal reads the saved file. It must
            // match the first one in scores, the '4' at (6,7), player 1's rack and estado 1.
            Assert.True(Host.RunUntil(() => g.refresh, 30));
            GameLogicLocal again = new GameLogicLocal(0, 5);
            Assert.Equal(g.puntos1, again.puntos1);
            Assert.Equal(g.puntos2, again.puntos2);
            Assert.Equal('4', again.ftablero[6][7]);
            Assert.Equal(g.getFichas(1), again.getFichas(1));
            Assert.Equal(1, again.estado);
        }

        [Fact]
        public void TwoPassesEndTheMatchAndTheRivalRackIsTaken()
        {
            Play.Fresh();
            GameLogicLocal g = Saved("4=4567891+");
            Assert.Equal(-1, g.swap(new List<char> { '=' }));
            // From here on the bag is empty. A pass by each player then ends the match with estado
            // 10.
            g = Saved("4=4567891+", "", "9999999999", "");
            Assert.Equal(-2, g.swap(new List<char> { '5' }));
            Assert.Equal(0, g.pass(1));
            Assert.Equal(2, g.estado);
            Assert.Equal(0, g.pass(2));
            Assert.Equal(10, g.estado);

            // The whole rack goes down while the bag is empty, which ends the match at once. The
            // rival's ten unplayed 9s count -40 against both lastpoints2 and puntos2.
            g = Saved("2=2", "", "9999999999", "");
            Assert.Equal(0, Post(g, "2=2", 6, 7));
            Assert.Equal(10, g.estado);
            Assert.Equal(-40, g.lastpoints2);
            Assert.Equal(-40, g.puntos2);
        }

        [Fact]
        public void ASwapByTheComputerLeavesThePlayersLastScore()
        {
            Play.Fresh();
            // The computer's rack holds only '*' tiles. After its turn, the player's lastpoints1
            // is kept and lastpoints2 is 0.
            GameLogicLocal g = Saved("4=4567891+", "", "**********", "1234567890123456789");
            Assert.Equal(0, Post(g, "4=4", 6, 7));
            int mine = g.lastpoints1;
            Assert.True(Host.RunUntil(() => g.refresh, 30));
            Assert.Equal(mine, g.lastpoints1);
            Assert.Equal(0, g.lastpoints2);
        }
    }
}
