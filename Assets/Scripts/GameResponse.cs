using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Builds the screen's state from logica after every load and move: the board tiles, the
    /// player's rack (slot i%5, i/5), the turn, the tiles left in the bag, and for the tutorial the
    /// hint tiles and its help bubble. The preview is cleared.
    /// </summary>
    public virtual void parseResponse()
    {
        if (logica.ftablero == null) return;

        Ficha[,] nuevo = new Ficha[maxsize, maxsize];
        for (int i = 0; i < maxsize; i++)
        {
            for (int j = 0; j < maxsize; j++)
            {
                if (logica.ftablero[i][j] == ' ') continue;
                Ficha f = new Ficha(logica.ftablero[i][j], i, j);
                f.es_user = false;
                f.status = StatusType.colocada;
                f.es_last_move = logica.last_move != null && logica.last_move[i][j] != ' ';
                nuevo[i, j] = f;
            }
        }

        Ficha[] atril = new Ficha[10];
        List<char> mias = logica.getFichas(WebSystem.id_usuario);
        for (int i = 0; mias != null && i < mias.Count && i < atril.Length; i++)
        {
            atril[i] = new Ficha(mias[i], i % 5, i / 5);
        }

        GameLogicTutorial tutorial = logica as GameLogicTutorial;
        if (tutorial != null)
        {
            Ficha[] hints = new Ficha[tutorial.hint_tipos.Length];
            for (int i = 0; i < hints.Length; i++)
            {
                hints[i] = new Ficha(tutorial.hint_tipos[i], tutorial.hint_xs[i], tutorial.hint_ys[i]);
                hints[i].status = StatusType.hint;
                hints[i].es_user = false;
            }
            fichas_hint = hints;
            // A pass reloads the unchanged rack; until the hint animation has placed its tile,
            // that tile keeps its slot so that the animation still places it.
            int slot = ficha_tutorial == null || ficha_tutorial.status == StatusType.colocada ? -1 : System.Array.IndexOf(fichas_disponibles, ficha_tutorial);
            if (slot >= 0) atril[slot] = ficha_tutorial;
            if (tutorial_first_turn)
            {
                help_text = LocaleManager.getLiteral(tutorial.help_text);
                help_time = Time.time;
                help_exists = true;
            }
        }

        mi_turno = (logica.estado == 1 && logica.id_usuario1 == WebSystem.id_usuario) || (logica.estado == 2 && logica.id_usuario2 == WebSystem.id_usuario);
        num_fichas = logica.getNumFichasRestantes();
        formulaResult = null;
        tablero = nuevo;
        fichas_disponibles = atril;
    }
}
