// Stand-in for the game's web server: the users, friendships, matches, racks, tile bag and chats it
// keeps, in memory. Not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public class User
    {
        public int id;
        public string uid, alias, email, password;
        public long social;
        public int elo = 1200;
        public readonly HashSet<int> friends = new HashSet<int>();
    }

    public class Chat
    {
        public int user;
        public string text;
    }

    public class Match
    {
        public int id, estado, user1, user2;
        public bool random;
        public char[] board = Enumerable.Repeat(' ', 225).ToArray();
        public char[] lastMove = Enumerable.Repeat(' ', 225).ToArray();
        public List<char> rack1 = new List<char>(), rack2 = new List<char>(), bag = new List<char>();
        public int points1, points2, last1, last2, passcount;
        public string lastAction = "inicio";
        public DateTime time = DateTime.UtcNow;
        public readonly List<Chat> chats = new List<Chat>();
        public readonly HashSet<int> droppedBy = new HashSet<int>();

        public List<char> Rack(int user) { return user == user1 ? rack1 : rack2; }
    }

    /// <summary>Everything the server keeps; every call holds its lock.</summary>
    public class World
    {
        public readonly object sync = new object();
        public readonly List<User> users = new List<User>();
        public readonly List<Match> matches = new List<Match>();
        readonly Random rnd = new Random();

        /// <summary>The tiles of a new bag, as in the game's rules: digits, + - * /.</summary>
        static readonly string BagCounts = "0:4,1:6,2:6,3:6,4:6,5:6,6:6,7:6,8:6,9:6,+:8,-:8,*:6,/:4";
        static readonly Dictionary<char, int> Values = new Dictionary<char, int>
        {
            { '0', 1 }, { '1', 1 }, { '2', 2 }, { '3', 2 }, { '4', 3 }, { '5', 5 }, { '6', 3 }, { '7', 5 }, { '8', 3 }, { '9', 4 },
            { '+', 1 }, { '-', 1 }, { '*', 2 }, { '/', 5 }, { '=', 1 },
        };

        public static string Md5(string s)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", string.Empty).ToLowerInvariant();
        }

        public User ByUid(string uid) { return users.FirstOrDefault(u => u.uid == uid && !string.IsNullOrEmpty(uid)); }
        public User ById(int id) { return users.FirstOrDefault(u => u.id == id); }

        public User AddUser(string alias, string email, long social)
        {
            User u = new User
            {
                id = users.Count + 1,
                uid = Guid.NewGuid().ToString("N"),
                alias = alias,
                email = email,
                social = social,
                password = rnd.Next(100000, 999999).ToString(),
            };
            users.Add(u);
            Console.WriteLine("mail to " + email + ": the password of " + alias + " is " + u.password);
            return u;
        }

        public Match Invite(User from, int rival, bool random)
        {
            Match m = new Match { id = matches.Count + 1, estado = 0, user1 = from.id, user2 = rival, random = random };
            matches.Add(m);
            return m;
        }

        /// <summary>Fills the bag, shuffles it and deals 9 tiles each plus an '='; player 1 moves first.</summary>
        public void Deal(Match m)
        {
            foreach (string part in BagCounts.Split(','))
                for (int i = 0; i < int.Parse(part.Substring(2)); i++) m.bag.Add(part[0]);
            Shuffle(m.bag);
            for (int i = 0; i < 9; i++) { m.rack1.Add(Draw(m)); m.rack2.Add(Draw(m)); }
            m.rack1.Add('=');
            m.rack2.Add('=');
            m.estado = 1;
            m.time = DateTime.UtcNow;
        }

        void Shuffle(List<char> bag)
        {
            for (int i = bag.Count - 1; i > 0; i--)
            {
                int j = rnd.Next(i + 1);
                char t = bag[i];
                bag[i] = bag[j];
                bag[j] = t;
            }
        }

        static char Draw(Match m)
        {
            char c = m.bag[0];
            m.bag.RemoveAt(0);
            return c;
        }

        static bool Turn(Match m, User u)
        {
            return (m.estado == 1 && m.user1 == u.id) || (m.estado == 2 && m.user2 == u.id);
        }

        void Next(Match m, string action)
        {
            m.lastAction = action + m.estado;
            m.estado = 3 - m.estado;
            m.time = DateTime.UtcNow;
        }

        /// <summary>Places the tiles: the turn, the tiles in the rack and free cells are checked; the
        /// points come from the client. The rack gets an '=' back when it has none, and is refilled to 10.</summary>
        public int Place(Match m, User u, string tiles, int[] xs, int[] ys, int points)
        {
            if (!Turn(m, u)) return 404;
            if (tiles.Length == 0 || xs.Length != tiles.Length || ys.Length != tiles.Length) return 501;
            List<char> rack = new List<char>(m.Rack(u.id));
            foreach (char c in tiles) if (!rack.Remove(c)) return 405;
            for (int i = 0; i < tiles.Length; i++)
                if (xs[i] < 0 || xs[i] > 14 || ys[i] < 0 || ys[i] > 14 || m.board[xs[i] * 15 + ys[i]] != ' ') return 505;
            m.lastMove = Enumerable.Repeat(' ', 225).ToArray();
            for (int i = 0; i < tiles.Length; i++)
            {
                m.board[xs[i] * 15 + ys[i]] = tiles[i];
                m.lastMove[xs[i] * 15 + ys[i]] = '1';
            }
            if (!rack.Contains('=') && (rack.Count > 0 || m.bag.Count > 0)) rack.Add('=');
            while (rack.Count < 10 && m.bag.Count > 0) rack.Add(Draw(m));
            if (m.estado == 1) { m.rack1 = rack; m.points1 += points; m.last1 = points; }
            else { m.rack2 = rack; m.points2 += points; m.last2 = points; }
            m.passcount = 0;
            int mover = m.estado;
            Next(m, "tira");
            if (rack.Count == 0 || (rack.Count == 1 && rack[0] == '='))
            {
                // The end takes the rival's rack value from the rival.
                int negative = (mover == 1 ? m.rack2 : m.rack1).Sum(c => Values.ContainsKey(c) ? Values[c] : 0);
                if (mover == 1) { m.points2 -= negative; m.last2 = -negative; }
                else { m.points1 -= negative; m.last1 = -negative; }
                End(m);
            }
            return 0;
        }

        public int Pass(Match m, User u)
        {
            if (!Turn(m, u)) return 404;
            if (m.estado == 1) m.last1 = 0; else m.last2 = 0;
            Next(m, "pasa");
            m.passcount++;
            if (m.passcount >= 2) End(m);
            return 0;
        }

        /// <summary>-1 with nothing to swap ('=' is never swapped), -2 when the bag holds fewer than 10 tiles.</summary>
        public int Swap(Match m, User u, string tiles)
        {
            if (!Turn(m, u)) return 404;
            List<char> wanted = tiles.Where(c => c != '=').ToList();
            if (wanted.Count == 0) return -1;
            if (m.bag.Count < 10) return -2;
            List<char> rack = m.Rack(u.id);
            int back = 0;
            foreach (char c in wanted) if (rack.Remove(c)) { m.bag.Add(c); back++; }
            Shuffle(m.bag);
            for (int i = 0; i < back; i++) rack.Add(Draw(m));
            if (m.estado == 1) m.last1 = 0; else m.last2 = 0;
            m.passcount = 0;
            Next(m, "swap");
            return 0;
        }

        public int Resign(Match m, User u)
        {
            if (m.estado != 1 && m.estado != 2) return 404;
            if (u.id == m.user1) m.points1 = 0; else m.points2 = 0;
            m.lastAction = "resign" + m.estado;
            End(m);
            return 0;
        }

        /// <summary>Estado 10; both players' ratings move by the result (Elo, K 32).</summary>
        void End(Match m)
        {
            m.estado = 10;
            m.time = DateTime.UtcNow;
            User a = ById(m.user1), b = ById(m.user2);
            if (a == null || b == null) return;
            double expected = 1 / (1 + Math.Pow(10, (b.elo - a.elo) / 400.0));
            double score = m.points1 > m.points2 ? 1 : m.points1 == m.points2 ? 0.5 : 0;
            int delta = (int)Math.Round(32 * (score - expected));
            a.elo += delta;
            b.elo -= delta;
        }
    }
}
