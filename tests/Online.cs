// Test helpers for online play: the server stand-in in-process on a free loopback port, reached
// directly and, for other hosts, as the HTTP proxy.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServerProxy : IWebProxy
    {
        public static string Url;
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) { return new Uri(Url); }
        public bool IsBypassed(Uri host) { return Url == null || host.IsLoopback; }

        [ModuleInitializer]
        internal static void Install() { HttpClient.DefaultProxy = new ServerProxy(); }
    }

    public static class Online
    {
        static WebApplication app;
        public static World world;

        /// <summary>A fresh program and a fresh server.</summary>
        public static void Fresh()
        {
            if (app != null) app.StopAsync().Wait();
            world = new World();
            app = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" }, world);
            app.StartAsync().Wait();
            ServerProxy.Url = app.Urls.First();
            Play.Fresh();
            WebSystem.baseURL = ServerProxy.Url + "/";
        }

        /// <summary>A new start of the program on that user's own data folder (one phone per user), signed in.</summary>
        public static void As(User u)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", ServerProxy.Url.Replace(':', '_').Replace('/', '_'), u.alias));
            Restart();
            SignIn(u);
        }

        /// <summary>A new start of the program on the same data folder and server.</summary>
        public static void Restart()
        {
            Play.Restart();
            WebSystem.baseURL = ServerProxy.Url + "/";
        }

        public static User User(string alias)
        {
            lock (world.sync) return world.AddUser(alias, alias.ToLowerInvariant() + "@example.org", 0);
        }

        /// <summary>Signed in as that user, as a saved login leaves it, and the tutorial seen.</summary>
        public static void SignIn(User u)
        {
            PlayerPrefs.SetString("UID", u.uid);
            PlayerPrefs.SetString("alias", u.alias);
            PlayerPrefs.SetInt("id_usuario", u.id);
            PlayerPrefs.SetInt("TutorialDone", 1);
            PlayerPrefs.Save();
        }

        /// <summary>Opens the game list as that user, through the title and StartLogin.</summary>
        public static void OpenList(User u)
        {
            SignIn(u);
            Host.Start("StartGame");
            Host.ClickAt(200, 390);
            Assert.True(Host.RunUntil(() => Host.Scene == "GameList" && !Host.Component<GameList>().loading, 10), Host.ScreenText());
            Host.Frame();
        }

        /// <summary>Taps the n-th text field and types into it.</summary>
        public static void Type(int n, string text)
        {
            Drawn f = Host.screen.Where(d => d.kind == "button" && d.text.StartsWith("Textures/input_bg")).ElementAt(n);
            Host.ClickAt(f.rect.x + f.rect.width / 2, f.rect.y + f.rect.height / 2);
            Assert.True(Host.Type(text));
        }

        public static bool Wait(Func<bool> condition) { return Host.RunUntil(condition, 10); }

        /// <summary>A server address where nothing listens: the server gone.</summary>
        public static string Gone()
        {
            System.Net.Sockets.TcpListener port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://" + port.LocalEndpoint + "/";
            port.Stop();
            return url;
        }
    }
}
