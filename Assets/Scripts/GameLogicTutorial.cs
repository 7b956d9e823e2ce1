using System.Collections.Generic;

/// <summary>
/// Level 0: a scripted match with no saved game. The board opens with 1+1=2 across the centre and
/// the hints show a first equation, 2+1=3, down from its 2; the rack holds their tiles. A move is
/// checked with the same formula rules as a match; once it stands it is scored and the match ends
/// with the player ahead.
/// </summary>
public class GameLogicTutorial : GameLogic
{
    public char[] hint_tipos = new char[] { '+', '1', '=', '3' };
    public int[] hint_xs = new int[] { 9, 9, 9, 9 };
    public int[] hint_ys = new int[] { 8, 9, 10, 11 };
    /// <summary>The locale key of the help bubble.</summary>
    public string help_text = "tutorial help";

    private List<char> fichas1 = new List<char>(new char[] { '+', '1', '=', '3', '4', '5', '6', '7', '8', '9' });
    private List<char> fichas2 = new List<char>();

    public GameLogicTutorial() : base()
    {
        id_usuario1 = 1;
        id_usuario2 = 2;
        alias1 = "Player 1";
        alias2 = "Player 2";
        estado = 1;
        ftablero = new char[TAMANO_TABLERO][];
        last_move = new char[TAMANO_TABLERO][];
        for (int i = 0; i < TAMANO_TABLERO; i++)
        {
            ftablero[i] = new string(' ', TAMANO_TABLERO).ToCharArray();
            last_move[i] = new string(' ', TAMANO_TABLERO).ToCharArray();
        }
        string apertura = "1+1=2";
        for (int i = 0; i < apertura.Length; i++) ftablero[5 + i][7] = apertura[i];
    }

    public override List<char> getFichas(int me)
    {
        return me == id_usuario1 ? fichas1 : fichas2;
    }

    public override int getNumFichasRestantes()
    {
        return 0;
    }

    /// <summary>Passing keeps the turn: there is no opponent to hand it to.</summary>
    public override int pass(int me)
    {
        if (estado != 1 || me != id_usuario1) return 404;
        lastpoints1 = 0;
        return 0;
    }

    public override int resign(int me)
    {
        puntos1 = 0;
        estado = 10;
        return 0;
    }

    public override int post(List<char> fs, List<int> xs, List<int> ys, int me)
    {
        if (estado != 1 || me != id_usuario1) return 404;
        List<char> resto = new List<char>(fichas1);
        foreach (char f in fs)
        {
            if (!resto.Remove(f)) return 405;
        }
        fakePost(fs, xs, ys, me, fichas1.Count);
        if (lastpoints == -1) return 560;

        for (int i = 0; i < TAMANO_TABLERO; i++) last_move[i] = new string(' ', TAMANO_TABLERO).ToCharArray();
        for (int i = 0; i < fs.Count; i++)
        {
            ftablero[xs[i]][ys[i]] = fs[i];
            last_move[xs[i]][ys[i]] = '1';
        }
        fichas1 = resto;
        puntos1 += lastpoints;
        lastpoints1 = lastpoints;
        estado = 10;
        return 0;
    }

    public override int swap(List<char> fs)
    {
        return -1;
    }

    public override void refreshGame()
    {
    }

    public override string serialize()
    {
        return "{}";
    }

    public override int deserialize(string data)
    {
        return -1;
    }

    public override void loadTablero()
    {
    }
}
