// Stand-in for the game's web server: an ASP.NET Core minimal API, bound to 127.0.0.1 with --urls,
// answering every endpoint the game's scripts call with the JSON shapes their callers read
// (codigo_error 0 for success). It also answers, through HTTP_PROXY, for the ad server's
// cross-promotion banner and the social network's profile photos, with blank placeholder images.
// Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GameServer
{
    public static class StandIn
    {
        public static void Main(string[] args)
        {
            Build(args, new World()).Run();
        }

        static Dictionary<string, object> Code(int code) { return new Dictionary<string, object> { { "codigo_error", code } }; }

        /// <summary>The app on the --urls given (default http://127.0.0.1:5000).</summary>
        public static WebApplication Build(string[] args, World world)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5000");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();

            Map(app, world, "login.php", (p, me) => Login(world, p));
            Map(app, world, "createuser.php", (p, me) => CreateUser(world, p));
            Map(app, world, "lista_partidas.php", (p, me) => Lists(world, me));
            Map(app, world, "responder_partida.php", (p, me) => Answer(world, me, p));
            Map(app, world, "borrar_partida.php", (p, me) =>
            {
                Match m = Find(world, me, p);
                if (m == null || m.estado != 10) return Code(404);
                m.droppedBy.Add(me.id);
                return Lists(world, me);
            });
            Map(app, world, "crear_partida.php", (p, me) =>
            {
                User rival = world.ById(Int(p("id_rival")));
                if (rival == null || rival == me) return Code(404);
                world.Invite(me, rival.id, false);
                return Code(0);
            });
            Map(app, world, "partida_random.php", (p, me) =>
            {
                Match m = world.matches.FirstOrDefault(x => x.random && x.estado == 0 && x.user2 == 0 && x.user1 != me.id);
                if (m != null)
                {
                    m.user2 = me.id;
                    world.Deal(m);
                }
                else if (!world.matches.Any(x => x.random && x.estado == 0 && x.user1 == me.id)) world.Invite(me, 0, true);
                return Code(0);
            });
            Map(app, world, "add_amigo.php", (p, me) =>
            {
                User f = world.ById(Int(p("idamigo")));
                if (f == null || f == me) return Code(404);
                me.friends.Add(f.id);
                return Code(0);
            });
            Map(app, world, "chat_post.php", (p, me) =>
            {
                Match m = Find(world, me, p);
                if (m == null) return Code(404);
                m.chats.Add(new Chat { user = me.id, text = p("text") ?? string.Empty });
                return Code(0);
            });
            Map(app, world, "chat_load.php", (p, me) =>
            {
                Match m = Find(world, me, p);
                if (m == null) return Code(404);
                Dictionary<string, object> r = Code(0);
                r["chats"] = m.chats.Select(c => new Dictionary<string, object> { { "valores", new Dictionary<string, object> { { "id_usuario", c.user.ToString() }, { "text", c.text } } } }).ToList();
                return r;
            });
            Map(app, world, "lista_amigos.php", (p, me) =>
            {
                IEnumerable<int> ids = p("acc") == "oponentes"
                    ? world.matches.Where(m => m.estado > 0 && (m.user1 == me.id || m.user2 == me.id)).Select(m => m.user1 == me.id ? m.user2 : m.user1).Where(i => i > 0).Distinct()
                    : me.friends;
                return Rows(world, me, ids.Select(world.ById));
            });
            Map(app, world, "registrar_amigos.php", (p, me) =>
            {
                HashSet<string> emails = Split(p("amigos"));
                HashSet<string> socials = Split(p("amigosfb"));
                foreach (User u in world.users)
                    if (u != me && (emails.Contains(u.email) || (u.social != 0 && socials.Contains(u.social.ToString())))) me.friends.Add(u.id);
                return Rows(world, me, me.friends.Select(world.ById));
            });
            Map(app, world, "buscar_users.php", (p, me) =>
            {
                string q = (p("user") ?? string.Empty).Trim();
                return Rows(world, me, world.users.Where(u => u != me && q != string.Empty && (u.alias.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0 || string.Equals(u.email, q, StringComparison.OrdinalIgnoreCase))));
            });
            Map(app, world, "ranking.php", (p, me) => Ranking(world, me, p("tipo"), Int(p("pag"))));
            Map(app, world, "get_facebook_regs.php", (p, me) =>
            {
                HashSet<string> socials = Split(p("amigosfb"));
                Dictionary<string, object> r = Code(0);
                r["lista"] = world.users.Where(u => u.social != 0 && socials.Contains(u.social.ToString())).Select(u => new object[] { u.id.ToString(), u.alias, u.social.ToString() }).ToList();
                return r;
            });
            Map(app, world, "partida.php", (p, me) =>
            {
                Match m = Find(world, me, p);
                if (m == null || m.estado < 1) return Code(404);
                return MatchFor(world, m, me);
            });
            Map(app, world, "jugar.php", (p, me) =>
            {
                Match m = Find(world, me, p);
                if (m == null || m.estado < 1 || m.estado == 10) return Code(404);
                switch (p("acc"))
                {
                    case "tirar": return Code(world.Place(m, me, p("fichas") ?? string.Empty, Ints(p("xs")), Ints(p("ys")), Int(p("puntos"))));
                    case "pasar": return Code(world.Pass(m, me));
                    case "cambiar": return Code(world.Swap(m, me, p("fichas") ?? string.Empty));
                    case "rendirse": return Code(world.Resign(m, me));
                }
                return Code(400);
            });

            // The ad server's cross-promotion banner (reached through HTTP_PROXY).
            Map(app, world, "banner_server.php", (p, me) =>
            {
                Dictionary<string, object> r = new Dictionary<string, object> { { "codigo", 1 } };
                if (p("accion") == "impresion")
                {
                    r["id_banner"] = "7";
                    r["titulo"] = "Try our word game";
                    r["descripcion"] = "Letters instead of numbers, same island.";
                }
                return r;
            });
            app.MapGet("/images/banners/{file}", () => Results.Bytes(Png(240, 240), "image/png"));
            // The social network's profile photos (reached through HTTP_PROXY).
            app.MapGet("/{id}/picture", () => Results.Bytes(Png(180, 180), "image/png"));
            return app;
        }

        delegate Dictionary<string, object> Handler(Func<string, string> p, User me);

        /// <summary>GET or POST; parameters from the query, then the form. All but login, createuser and
        /// the banner need a known uid: an unknown one gets codigo_error 1.</summary>
        static void Map(WebApplication app, World world, string name, Handler h)
        {
            bool open = name == "login.php" || name == "createuser.php" || name == "banner_server.php";
            app.MapMethods("/" + name, new[] { "GET", "POST" }, async (HttpContext ctx) =>
            {
                IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
                Func<string, string> p = k =>
                {
                    StringValues v = ctx.Request.Query[k];
                    if (v.Count == 0 && form != null) v = form[k];
                    return v.Count == 0 ? null : v[0];
                };
                Dictionary<string, object> result;
                lock (world.sync)
                {
                    User me = world.ByUid(p("uid"));
                    result = me == null && !open ? Code(1) : h(p, me);
                    // The game list reads its groups even from a refusal.
                    if (name == "lista_partidas.php" && (int)result["codigo_error"] != 0)
                        foreach (string g in new[] { "jugando_tu", "jugando_otro", "finalizadas" }) result[g] = new object[0];
                }
                return Results.Text(JsonSerializer.Serialize(result), "application/json");
            });
        }

        static int Int(string s) { int i; return int.TryParse(s, out i) ? i : 0; }
        static int[] Ints(string s) { return (s ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Int).ToArray(); }
        static HashSet<string> Split(string s) { return new HashSet<string>((s ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)); }

        static Match Find(World world, User me, Func<string, string> p)
        {
            int id = Int(p("id_partida"));
            return world.matches.FirstOrDefault(m => m.id == id && m.estado >= 0 && (m.user1 == me.id || m.user2 == me.id));
        }

        static Dictionary<string, object> Session(User u)
        {
            Dictionary<string, object> r = Code(0);
            r["uid"] = u.uid;
            r["alias"] = u.alias;
            r["id_usuario"] = u.id.ToString();
            return r;
        }

        /// <summary>By user and password, or by social account (203 when it has no user yet).</summary>
        static Dictionary<string, object> Login(World world, Func<string, string> p)
        {
            string social = p("facebook_uid");
            if (!string.IsNullOrEmpty(social))
            {
                if (p("key") != World.Md5(social + p("email"))) return Code(100);
                User s = world.users.FirstOrDefault(u => u.social != 0 && u.social.ToString() == social);
                return s == null ? Code(203) : Session(s);
            }
            string user = p("user") ?? string.Empty, pass = p("pass") ?? string.Empty;
            if (p("key") != World.Md5(user + pass)) return Code(100);
            User found = world.users.FirstOrDefault(u => string.Equals(u.alias, user, StringComparison.OrdinalIgnoreCase) && u.password == pass);
            return found == null ? Code(101) : Session(found);
        }

        static Dictionary<string, object> CreateUser(World world, Func<string, string> p)
        {
            string user = (p("user") ?? string.Empty).Trim(), email = (p("email") ?? string.Empty).Trim(), social = p("facebook_uid");
            if (p("key") != World.Md5(string.IsNullOrEmpty(social) ? p("user") + p("email") : social + p("email"))) return Code(100);
            if (user == string.Empty) return Code(301);
            if (user.Length < 3 || user.Length > 30 || !user.All(c => char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '.' || c == '-')) return Code(303);
            if (world.users.Any(u => string.Equals(u.alias, user, StringComparison.OrdinalIgnoreCase))) return Code(302);
            if (email == string.Empty) return Code(201);
            int at = email.IndexOf('@');
            if (at < 1 || email.IndexOf('.', at) < at + 2 || email.EndsWith(".") || email.Contains(' ')) return Code(202);
            if (world.users.Any(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase))) return Code(203);
            long s;
            long.TryParse(social, out s);
            return Session(world.AddUser(user, email, s));
        }

        static Dictionary<string, object> Answer(World world, User me, Func<string, string> p)
        {
            Match m = Find(world, me, p);
            if (m == null || m.estado != 0) return Code(404);
            string resp = p("resp");
            if (resp == "1" && m.user2 == me.id) world.Deal(m);
            else if (resp == "0" && m.user2 == me.id) m.estado = -1;
            else if (resp == "2" && m.user1 == me.id) m.estado = -1;
            else return Code(404);
            return Lists(world, me);
        }

        static Dictionary<string, object> Lists(World world, User me)
        {
            List<Match> mine = world.matches.Where(m => m.estado >= 0 && (m.user1 == me.id || m.user2 == me.id)).OrderByDescending(m => m.time).ThenByDescending(m => m.id).ToList();
            Dictionary<string, object> r = Code(0);
            r["esperando"] = mine.Where(m => m.estado == 0).Select(m => Row(world, m)).ToList();
            r["jugando_tu"] = mine.Where(m => (m.estado == 1 && m.user1 == me.id) || (m.estado == 2 && m.user2 == me.id)).Select(m => Row(world, m)).ToList();
            r["jugando_otro"] = mine.Where(m => (m.estado == 1 && m.user1 != me.id) || (m.estado == 2 && m.user2 != me.id)).Select(m => Row(world, m)).ToList();
            r["finalizadas"] = mine.Where(m => m.estado == 10 && !m.droppedBy.Contains(me.id)).Select(m => Row(world, m)).ToList();
            return r;
        }

        static Dictionary<string, object> Row(World world, Match m)
        {
            User a = world.ById(m.user1), b = world.ById(m.user2);
            return new Dictionary<string, object>
            {
                { "id_partida", m.id.ToString() }, { "estado", m.estado.ToString() },
                { "id_usuario1", m.user1.ToString() }, { "id_usuario2", m.user2.ToString() },
                { "fb1", a != null ? a.social : 0 }, { "fb2", b != null ? b.social : 0 },
                { "usuario1", a != null ? a.alias : string.Empty }, { "usuario2", b != null ? b.alias : string.Empty },
                { "ultima_accion", m.lastAction }, { "time", (long)(DateTime.UtcNow - m.time).TotalSeconds },
                { "puntos1", m.points1 }, { "puntos2", m.points2 }, { "lastpoints1", m.last1 }, { "lastpoints2", m.last2 },
            };
        }

        static List<User> Ranked(World world, User me, string tipo)
        {
            IEnumerable<User> who = tipo == "friends" ? world.users.Where(u => u == me || me.friends.Contains(u.id)) : world.users;
            return who.OrderByDescending(u => u.elo).ThenBy(u => u.id).ToList();
        }

        /// <summary>Rows [id, name, is-friend flag, ranking].</summary>
        static Dictionary<string, object> Rows(World world, User me, IEnumerable<User> users)
        {
            List<User> world_rank = Ranked(world, me, "world");
            Dictionary<string, object> r = Code(0);
            r["lista"] = users.Where(u => u != null).Select(u => new object[] { u.id.ToString(), u.alias, me.friends.Contains(u.id) ? "1" : "0", (world_rank.IndexOf(u) + 1).ToString() }).ToList();
            return r;
        }

        /// <summary>Pages of 20 rows [id, name, points, rank, is-friend flag, social id], with myranking and myelo.</summary>
        static Dictionary<string, object> Ranking(World world, User me, string tipo, int page)
        {
            List<User> ranked = Ranked(world, me, tipo);
            Dictionary<string, object> r = Code(0);
            r["lista"] = ranked.Skip(page * 20).Take(20).Select(u => new object[]
            {
                u.id.ToString(), u.alias, u.elo.ToString(), (ranked.IndexOf(u) + 1).ToString(), u == me || me.friends.Contains(u.id) ? "1" : "0", u.social.ToString(),
            }).ToList();
            r["myranking"] = ranked.IndexOf(me) + 1;
            r["myelo"] = me.elo;
            return r;
        }

        /// <summary>The match as one player sees it: only that player's rack; the board and last move as
        /// 225 cells, column by column.</summary>
        static Dictionary<string, object> MatchFor(World world, Match m, User me)
        {
            Dictionary<string, object> r = Code(0);
            User a = world.ById(m.user1), b = world.ById(m.user2);
            r["id_partida"] = m.id;
            r["estado"] = m.estado;
            r["id_usuario1"] = m.user1;
            r["id_usuario2"] = m.user2;
            r["alias1"] = a != null ? a.alias : string.Empty;
            r["alias2"] = b != null ? b.alias : string.Empty;
            r["puntos1"] = m.points1;
            r["puntos2"] = m.points2;
            r["lastpoints1"] = m.last1;
            r["lastpoints2"] = m.last2;
            r["passcount"] = m.passcount;
            r["ultima_accion"] = m.lastAction;
            r["tablero"] = new string(m.board);
            r["last_move"] = new string(m.lastMove);
            r["fichas"] = new string(m.Rack(me.id).ToArray());
            r["restantes"] = m.bag.Count;
            return r;
        }

        /// <summary>A blank (white) PNG of the given size: the placeholder for art that is not shipped.</summary>
        public static byte[] Png(int w, int h)
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = Enumerable.Repeat((byte)255, w * 3 + 1).ToArray();
                row[0] = 0;
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            Be(ihdr, 0, w);
            Be(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            byte[] c = new byte[4];
            Be(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }
    }
}
