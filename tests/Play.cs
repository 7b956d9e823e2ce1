// Test helpers: a fresh program (data folder, statics, engine) and the player's actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        /// <summary>A new start of the program on a new data folder; returns the folder.</summary>
        public static string Fresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Restart();
            return dir;
        }

        static Dictionary<FieldInfo, object> initial;

        /// <summary>A new start of the program on the same data folder: the game's statics as at load.</summary>
        public static void Restart()
        {
            Host.Reset();
            if (initial == null)
            {
                initial = new Dictionary<FieldInfo, object>();
                foreach (Type t in typeof(global::Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                        initial[f] = f.GetValue(null);
            }
            foreach (KeyValuePair<FieldInfo, object> kv in initial) kv.Key.SetValue(null, kv.Value);
        }

        public static void Click(string label, int n = 1)
        {
            Assert.True(Host.Click(label, n), "no button " + label + " on\n" + Host.ScreenText());
        }

        public static bool Shows(string text) { return Host.Shows(text); }

        public static void NoErrors() { Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors)); }
    }
}
