/*
 * Mirrors a match held on a server. Each action is sent as a query to jugar.php, and a zero code
 * makes the client fetch partida.php again, whose JSON replaces the turn, scores, rack and board
 * through deserialize. Moves are therefore checked against the board from the last successful
 * load. post scores a move locally with the inherited fakePost, before any request is made, and
 * sends that score with it. serialize writes the same keys that deserialize reads, so the
 * inherited saveGame and loadGame can store and restore a match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An online match, kept on the game's server. It runs on worker threads, so it talks to the server
/// with HTTPRequest: partida.php loads the match for this user (only this user's rack), jugar.php
/// acts on it (acc tirar, pasar, cambiar, rendirse). Every call returns the server's codigo_error and
/// reloads the match on success.
/// </summary>
public class GameLogicWeb : GameLogic
{
    private int id_partida;
    private int me;
    private List<char> fichas = new List<char>();
    private int restantes;
    private string ultima_accion = string.Empty;
    private int codigo_error = -1;

    public GameLogicWeb(int id_partida, int id_usuario) : base()
    {
        this.id_partida = id_partida;
        this.me = id_usuario;
    }

    private string url(string php, string args)
    {
        // The UID is escaped but the other values are not, so args must already be escaped by the
        // caller, as post and swap do for the tile string.
        return WebSystem.baseURL + php + "?uid=" + WWW.EscapeURL(WebSystem.UID) + "&id_partida=" + id_partida + args;
    }

    private int send(string args)
    {
        try
        {
            Hashtable h = MiniJSON.JsonDecode(HTTPRequest.getResponse(url("jugar.php", args))) as Hashtable;
            // A reply that does not decode to a JSON object becomes -1, the same code used for a
            // network or parse exception.
            int code = h == null ? -1 : Convert.ToInt32(h["codigo_error"]);
            // The reload happens only on success, so after a refused action the local board and
            // rack stay as they were.
            if (code == 0) loadTablero();
            return code;
        }
        catch (Exception e)
        {
            Debug.Log("jugar.php: " + e.Message);
            return -1;
        }
    }

    public override void loadTablero()
    {
        try
        {
            // deserialize can throw on a malformed reply, for example a board string shorter than
            // 225 characters, and the catch below swallows that. refresh is raised only when the
            // whole match was read.
            codigo_error = deserialize(HTTPRequest.getResponse(url("partida.php", string.Empty)));
            if (codigo_error == 0) refresh = true;
            else Debug.Log("partida " + id_partida + ": codigo_error " + codigo_error);
        }
        catch (Exception e)
        {
            Debug.Log("partida.php: " + e.Message);
        }
    }

    public override void refreshGame()
    {
        loadTablero();
    }

    public override List<char> getFichas(int me)
    {
        // The argument is ignored because partida.php returns only this user's rack.
        return fichas;
    }

    public override int getNumFichasRestantes()
    {
        return restantes;
    }

    private bool myTurn(int who)
    {
        // estado 1 means it is user 1's turn and estado 2 means it is user 2's turn. Any other
        // value, such as a finished match, refuses every move.
        return (estado == 1 && who == id_usuario1) || (estado == 2 && who == id_usuario2);
    }

    /// <summary>The points come from fakePost; a move it finds invalid is refused before sending (560).</summary>
    public override int post(List<char> fs, List<int> xs, List<int> ys, int me)
    {
        if (!myTurn(me)) return 404;
        // fichas.Count is the rack size before the move, which is what fakePost needs for the
        // 30-point bonus when every tile is used.
        fakePost(fs, xs, ys, me, fichas.Count);
        if (lastpoints == -1) return 560;
        return send("&acc=tirar&fichas=" + WWW.EscapeURL(new string(fs.ToArray())) + "&xs=" + string.Join(",", xs) + "&ys=" + string.Join(",", ys) + "&puntos=" + lastpoints);
    }

    public override int pass(int me)
    {
        if (!myTurn(me)) return 404;
        return send("&acc=pasar");
    }

    public override int swap(List<char> fs)
    {
        return send("&acc=cambiar&fichas=" + WWW.EscapeURL(new string(fs.ToArray())));
    }

    public override int resign(int me)
    {
        return send("&acc=rendirse");
    }

    private static string rows(char[][] m)
    {
        string s = string.Empty;
        // Row i of the matrix is board column x = i, so cell (x, y) lands at index x*15 + y. For
        // example, (2, 3) is at index 33.
        for (int i = 0; i < TAMANO_TABLERO; i++) s += new string(m[i]);
        return s;
    }

    private static char[][] matrix(string s)
    {
        char[][] m = new char[TAMANO_TABLERO][];
        // This is the inverse of rows. Substring throws if s holds fewer than 225 characters.
        for (int i = 0; i < TAMANO_TABLERO; i++) m[i] = s.Substring(i * TAMANO_TABLERO, TAMANO_TABLERO).ToCharArray();
        return m;
    }

    /// <summary>The match as the server sends it: the board and last move as 225 cells, column by column.</summary>
    public override string serialize()
    {
        Hashtable h = new Hashtable();
        h["codigo_error"] = codigo_error;
        h["id_partida"] = id_partida;
        // Before the first successful load there is no board, so only the error code and match id
        // are written.
        if (ftablero != null)
        {
            h["estado"] = estado;
            h["id_usuario1"] = id_usuario1;
            h["id_usuario2"] = id_usuario2;
            h["alias1"] = alias1;
            h["alias2"] = alias2;
            h["puntos1"] = puntos1;
            h["puntos2"] = puntos2;
            h["lastpoints1"] = lastpoints1;
            h["lastpoints2"] = lastpoints2;
            h["passcount"] = passcount;
            h["ultima_accion"] = ultima_accion;
            h["tablero"] = rows(ftablero);
            h["last_move"] = rows(last_move);
            h["fichas"] = new string(fichas.ToArray());
            h["restantes"] = restantes;
        }
        return MiniJSON.JsonEncode(h);
    }

    /// <summary>Returns the server's codigo_error (0 when the match was read), -1 for text that is not a match.</summary>
    public override int deserialize(string data)
    {
        Hashtable h = MiniJSON.JsonDecode(data) as Hashtable;
        if (h == null || h["codigo_error"] == null) return -1;
        int code = Convert.ToInt32(h["codigo_error"]);
        // A nonzero code returns before any field is touched, so the previous state survives a
        // refused load.
        if (code != 0) return code;
        estado = Convert.ToInt32(h["estado"]);
        id_usuario1 = Convert.ToInt32(h["id_usuario1"]);
        id_usuario2 = Convert.ToInt32(h["id_usuario2"]);
        alias1 = (string)h["alias1"];
        alias2 = (string)h["alias2"];
        puntos1 = Convert.ToInt32(h["puntos1"]);
        puntos2 = Convert.ToInt32(h["puntos2"]);
        lastpoints1 = Convert.ToInt32(h["lastpoints1"]);
        lastpoints2 = Convert.ToInt32(h["lastpoints2"]);
        passcount = Convert.ToInt32(h["passcount"]);
        ultima_accion = (string)h["ultima_accion"];
        restantes = Convert.ToInt32(h["restantes"]);
        fichas = new List<char>(((string)h["fichas"]).ToCharArray());
        last_move = matrix((string)h["last_move"]);
        ftablero = matrix((string)h["tablero"]);
        return 0;
    }

    public override string ToString()
    {
        return serialize();
    }
}
