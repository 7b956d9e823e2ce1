// Test helpers: a fresh program (data folder, statics, engine) and the player's actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Shared by every test class. Fresh and Restart change process-wide state: an environment
    /// variable and every static field of the game assembly. For that reason the assembly attribute
    /// above runs the tests one at a time.
    /// </summary>
    public static class Play
    {
        /// <summary>A new start of the program on a new data folder; returns the folder.</summary>
        public static string Fresh()
        {
            // A new GUID is used on each call, in its 32-digit form without dashes, so no test
            // sees files left behind by another.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            // The variable is set before Restart, so the reset runs with the new folder already in
            // the environment.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Restart();
            return dir;
        }

        /// <summary>
        /// Filled once, on the first Restart after Host.Reset, with the value of each settable
        /// static field. Every later Restart writes those values back.
        /// </summary>
        static Dictionary<FieldInfo, object> initial;

        /// <summary>A new start of the program on the same data folder: the game's statics as at load.</summary>
        public static void Restart()
        {
            Host.Reset();
            if (initial == null)
            {
                initial = new Dictionary<FieldInfo, object>();
                // Open generic types are skipped because their static fields cannot be read.
                // Consts and static readonly fields are left out and are never reassigned.
                foreach (Type t in typeof(global::Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                        initial[f] = f.GetValue(null);
            }
            foreach (KeyValuePair<FieldInfo, object> kv in initial) kv.Key.SetValue(null, kv.Value);
        }

        /// <summary>Writes a saved match: board cells as "x,y=c", racks, bag; player 1 to move.</summary>
        public static void SaveMatch(string rack1, string cells = "", string rack2 = "1234567890", string bag = "1234567890123456789", int ialevel = 5)
        {
            // The board has 15 by 15 cells, indexed x * 15 + y, so "5,7=2" puts '2' at index 82.
            // Split('=', 2) keeps an '=' tile whole, so "8,7==" gives the cell text "=".
            string[] board = Enumerable.Repeat(" ", 225).ToArray();
            foreach (string c in cells.Split(';', System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = c.Split('=', 2);
                string[] xy = p[0].Split(',');
                board[int.Parse(xy[0]) * 15 + int.Parse(xy[1])] = p[1];
            }
            // tablero_iniciado is 1 only when some cells were given. Racks and bag are stored as
            // single characters joined by commas, and last_move starts out all blank.
            Hashtable h = new Hashtable
            {
                { "estado", 1 }, { "id_usuario1", 1 }, { "id_usuario2", 2 }, { "puntos1", 0 }, { "puntos2", 0 },
                { "alias1", "Player 1" }, { "alias2", "Player 2" }, { "lastpoints1", 0 }, { "lastpoints2", 0 },
                { "passcount", 0 }, { "IALEVEL", ialevel }, { "refresh", 0 }, { "ultima_accion", "inicio" },
                { "tablero_iniciado", cells == "" ? 0 : 1 }, { "tablero", string.Join(",", board) },
                { "last_move", string.Join(",", Enumerable.Repeat(" ", 225)) },
                { "fichas1", string.Join(",", rack1.ToCharArray()) }, { "fichas2", string.Join(",", rack2.ToCharArray()) },
                { "fichas_restantes", string.Join(",", bag.ToCharArray()) },
            };
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "single_player_match"), MiniJSON.JsonEncode(h));
        }

        public static void Click(string label, int n = 1)
        {
            // On failure, the message carries the screen text and the collected errors.
            Assert.True(Host.Click(label, n), "no button " + label + " on\n" + Host.ScreenText() + string.Join("\n", Host.errors));
        }

        public static bool Shows(string text) { return Host.Shows(text); }

        public static void NoErrors() { Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors)); }
    }
}
