/*
 * Plays the single-player screens as a user would, through Host: starting scenes, clicking labels
 * or screen points, and dragging tiles between the rack and the board. OpenMatch goes from the
 * title to the match screen at a chosen level, usually after Play.SaveMatch has written the match
 * to show. Cell, DragTo and Lay turn board coordinates into drags. Checks look both at the Game
 * component's state, through Screen and its logica, and at what Host reports as drawn.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The level map, the match screen and the tutorial level, through the scenes.</summary>
    public class SinglePlayerScreenTests
    {
        /// <summary>
        /// Looked up on each use rather than kept, since tests change scenes between uses.
        /// </summary>
        static global::Game Screen { get { return Host.Component<global::Game>(); } }

        /// <summary>Title, play, level map, Continue: the match screen at the stored level.</summary>
        static void OpenMatch(int level)
        {
            PlayerPrefs.SetInt("currentLevel", level);
            // The level is saved before any scene starts.
            PlayerPrefs.Save();
            Host.Start("StartGame");
            // Hits the play entry on the title screen by its position.
            Host.ClickAt(200, 270);
            if (level == 0) Play.Click("Continue"); // the intro story comes first
            Play.Click("Continue");
            Assert.Equal("Game", Host.Scene);
        }

        static Ficha Rack(char tipo)
        {
            // Returns the first waiting tile of that character. First throws when no such tile is
            // left.
            return Screen.fichas_disponibles.First(f => f != null && f.tipo == tipo && f.status == StatusType.esperando);
        }

        static Vector2 Cell(int x, int y)
        {
            Rect b = Screen.rect_tablero;
            // Gives the centre of cell (x, y) on screen. At scale 1 with no scroll, cell (6,7) is
            // at rect_tablero.x + 6.5 * bw and rect_tablero.y + 7.5 * bw. Scale and scroll are
            // applied so the point stays right after a zoom.
            return new Vector2(b.x + (x + 0.5f) * Ficha.bw * Ficha.scale - Screen.scroll.x, b.y + (y + 0.5f) * Ficha.bw * Ficha.scale - Screen.scroll.y);
        }

        static Ficha DragTo(char tipo, int x, int y)
        {
            Ficha f = Rack(tipo);
            Rect r = f.getRect();
            Vector2 c = Cell(x, y);
            Host.Drag(r.x + r.width / 2, r.y + r.height / 2, c.x, c.y);
            return f;
        }

        static void Lay(string tiles, int x, int y)
        {
            // A placed tile is no longer esperando, so for a repeated character Rack picks the
            // next copy.
            for (int i = 0; i < tiles.Length; i++) DragTo(tiles[i], x + i, y);
        }

        [Fact]
        public void LevelMapShowsTheLevelsAndLeadsToTheMatchAndBack()
        {
            Play.Fresh();
            SingleGameIsland.currentLevel = 3;
            Host.Start("SingleGameIsland");
            // With currentLevel 3, the map draws 4 bolaroja and 17 bolablanca.
            Assert.Equal(4, Host.screen.Count(d => d.text == "bolaroja"));
            Assert.Equal(17, Host.screen.Count(d => d.text == "bolablanca"));
            Host.RunFor(2);
            // At level 3 no symbol message appears after 2 seconds; at level 5 the first-symbol
            // message does show.
            Assert.DoesNotContain(Host.screen, d => d.kind == "label" && d.text.Contains("symbol"));
            Play.Click("Back");
            Assert.Equal("StartGame", Host.Scene);

            SingleGameIsland.currentLevel = 5;
            Host.Start("SingleGameIsland");
            Host.RunFor(1);
            Assert.True(Play.Shows("You mastered the first symbol!"));
            Play.Click("Continue");
            Assert.Equal("Game", Host.Scene);
            Play.NoErrors();
        }

        [Fact]
        public void AMoveScoresTheComputerRepliesAndTheMatchResumes()
        {
            Play.Fresh();
            Play.SaveMatch("1+2=345678", "", "1234567890", "1234567890123456789", 1);
            OpenMatch(1);

            // A tile to the board and back to its rack slot.
            Ficha one = DragTo('1', 6, 7);
            Assert.Equal(StatusType.colocada, one.status);
            Vector2 c = Cell(6, 7);
            // Drags from the cell to a point over the rack, which sends the tile back.
            Host.Drag(c.x, c.y, 30, 671);
            Assert.Equal(StatusType.esperando, one.status);

            Lay("1+2=3", 5, 7);
            // With 1+2=3 laid, a green label "3" is drawn.
            Assert.Contains(Host.screen, d => d.kind == "label" && d.text == "3" && d.color == "green");
            Play.Click("Play");
            // The computer has replied once estado says it is player 1's turn again and the screen
            // agrees.
            Assert.True(Host.RunUntil(() => Screen.logica.estado == 1 && Screen.mi_turno, 30), "no reply from the computer");
            Assert.True(Screen.logica.puntos1 > 0);
            // The score reads as the total followed, in brackets, by the last move's points.
            Assert.True(Play.Shows(Screen.logica.puntos1 + " (+" + Screen.logica.lastpoints1 + ")"));
            Assert.True(Play.Shows(Screen.logica.puntos2 + " ("));
            Assert.Equal(10, Screen.fichas_disponibles.Count(f => f != null));

            Play.Click("Back");
            Assert.Equal("SingleGameIsland", Host.Scene);
            Play.Click("Continue");
            // The match is reopened from the save. 1+2=3 was laid from column 5, so its '3' is at
            // (9,7).
            Assert.Equal('3', Screen.tablero[9, 7].tipo);
            Assert.True(Screen.mi_turno);
            Play.NoErrors();
        }

        [Fact]
        public void TheActionButtonsOfTheMatch()
        {
            Play.Fresh();
            Play.SaveMatch("1=2345678+", "", "1234567890", "1234567890123456789", 1);
            OpenMatch(1);

            // A false equation: Play shows its message from the locale table.
            Lay("1=2", 6, 7);
            Play.Click("Play");
            Host.RunUntil(() => Play.Shows("Your equation is incorrect."), 5);
            Assert.True(Play.Shows("Your equation is incorrect."));
            Play.Click("Clear");
            // Clear sends every placed tile back to the rack.
            Assert.All(Screen.fichas_disponibles.Where(f => f != null), f => Assert.Equal(StatusType.esperando, f.status));

            string before = new string(Screen.fichas_disponibles.Select(f => f.tipo).ToArray());
            // Shuffles up to five times, since one shuffle can leave the order as it was.
            for (int i = 0; i < 5 && new string(Screen.fichas_disponibles.Select(f => f.tipo).ToArray()) == before; i++) Play.Click("Shuffle");
            Assert.NotEqual(before, new string(Screen.fichas_disponibles.Select(f => f.tipo).ToArray()));

            // Swap: choose, cancel; choose again and confirm.
            Play.Click("Swap");
            Rect r = Rack('5').getRect();
            // A click just inside the tile's corner marks it for swapping.
            Host.ClickAt(r.x + 5, r.y + 5);
            Assert.Equal(StatusType.swapping, Screen.fichas_disponibles.First(f => f.tipo == '5').status);
            Play.Click("Cancel");
            Assert.False(Screen.swapping);
            Play.Click("Swap");
            r = Rack('5').getRect();
            Host.ClickAt(r.x + 5, r.y + 5);
            // The second Swap confirms. The turn then goes to the computer (estado 2) and comes
            // back.
            Play.Click("Swap");
            Assert.True(Host.RunUntil(() => Screen.logica.estado == 2, 10));
            Assert.True(Host.RunUntil(() => Screen.logica.estado == 1 && Screen.mi_turno && !Screen.swapping, 30));
            Assert.Equal(10, Screen.fichas_disponibles.Count(f => f != null));

            // A double tap on the board zooms in and out.
            Vector2 c = Cell(2, 2);
            Host.ClickAt(c.x, c.y);
            Host.ClickAt(c.x, c.y);
            Assert.Equal(Ficha.fixed_scale, Ficha.scale);
            // A second passes before the next pair of taps, which zooms back to scale 1.
            Host.RunFor(1);
            Host.ClickAt(c.x, c.y);
            Host.ClickAt(c.x, c.y);
            Assert.Equal(1f, Ficha.scale);

            Play.Click("Pass");
            // The wait ends either when it is the player's turn again after the computer's move,
            // or when the match ended.
            Assert.True(Host.RunUntil(() => Screen.logica.estado != 2 && Screen.mi_turno || Screen.logica.estado == 10, 30));
            Play.NoErrors();
        }

        [Fact]
        public void AWinAdvancesTheLevelAndALossOffersARematch()
        {
            Play.Fresh();
            // Player 1 holds only 2=2, the bag is empty and the rival has ten 9s. Laying 2=2 wins
            // and ends the match, moving currentLevel from 1 to 2.
            Play.SaveMatch("2=2", "", "9999999999", "", 1);
            OpenMatch(1);
            Lay("2=2", 6, 7);
            Play.Click("Play");
            Assert.True(Host.RunUntil(() => Play.Shows("Continue"), 10));
            Assert.Equal(2, PlayerPrefs.GetInt("currentLevel", 0));
            Play.Click("Continue");
            Assert.Equal("SingleGameIsland", Host.Scene);

            // The computer can't move with an empty bag: it passes after the player, and the tie is a loss.
            Play.SaveMatch("2=2345678+", "", "**********", "", 1);
            OpenMatch(2);
            Play.Click("Pass");
            Assert.True(Host.RunUntil(() => Play.Shows("Rematch"), 30));
            // A loss leaves the level at 2.
            Assert.Equal(2, PlayerPrefs.GetInt("currentLevel", 0));
            Play.Click("Rematch");
            Assert.Equal("Game", Host.Scene);
            Play.NoErrors();
        }

        [Fact]
        public void TheTutorialLevelGuidesTheFirstEquation()
        {
            Play.Fresh();
            OpenMatch(0);
            GameLogicTutorial t = (GameLogicTutorial)Screen.logica;
            // Four hint tiles show where the first equation goes.
            Assert.Equal(4, Screen.fichas_hint.Length);
            Assert.True(Play.Shows("Drag the tiles"));
            // A rack tile glides to the first hint, also when Pass comes before it lands.
            Play.Click("Pass");
            // Seven seconds give the gliding tile time to land.
            Host.RunFor(7);
            Assert.Equal(t.hint_tipos[0], Screen.tablero[t.hint_xs[0], t.hint_ys[0]].tipo);
            // The other three hint tiles are dragged to their cells.
            for (int i = 1; i < 4; i++) DragTo(t.hint_tipos[i], t.hint_xs[i], t.hint_ys[i]);
            Assert.True(Play.Shows("Now hit Play"));
            Play.Click("Play");
            Assert.True(Host.RunUntil(() => Play.Shows("Finished game. Winner: You"), 10));
            Assert.True(Play.Shows("Continue"));
            // Winning the tutorial sets currentLevel to 1.
            Assert.Equal(1, PlayerPrefs.GetInt("currentLevel", 0));

            Play.Fresh();
            OpenMatch(0);
            // On a fresh start, Skip leaves the tutorial for the map at level 1.
            Play.Click("Skip");
            Assert.Equal("SingleGameIsland", Host.Scene);
            Assert.Equal(1, SingleGameIsland.currentLevel);
            Play.NoErrors();
        }

        [Fact]
        public void DropsOnATakenCellOutsideOrOnATakenSlotSendTheTileBack()
        {
            Play.Fresh();
            // Row 7 holds 2+2=4 in columns 5 to 9, so (7,7) is taken.
            Play.SaveMatch("1=2345678+", "5,7=2;6,7=+;7,7=2;8,7==;9,7=4", "1234567890", "1234567890123456789", 1);
            OpenMatch(1);
            Ficha f = Rack('1');
            int x = f.x, y = f.y;
            DragTo('1', 7, 7);
            Assert.Equal(StatusType.esperando, f.status);
            Assert.Equal(x, f.x);

            Rect r = f.getRect();
            // The tile is dropped at a point that is on neither the board nor the rack.
            Host.Drag(r.x + 5, r.y + 5, 470, 790);
            Assert.Equal(StatusType.esperando, f.status);
            Assert.Equal(x, f.x);

            // Onto the slot of the '=' tile: the first free slot takes it.
            DragTo('1', 3, 3);
            Rect eq = Rack('=').getRect();
            Vector2 c = Cell(3, 3);
            // Drags the tile from its cell onto the '=' tile's slot. The tile returns to its own
            // slot, with the same x and y.
            Host.Drag(c.x, c.y, eq.x + eq.width / 2, eq.y + eq.height / 2);
            Assert.Equal(StatusType.esperando, f.status);
            Assert.Equal(x, f.x);
            Assert.Equal(y, f.y);
            Play.NoErrors();
        }
    }
}
