/*
 * Checks and scores moves for a Scrabble-style game played with digit and operator tiles on a
 * 15×15 board, where each run of tiles must form a true equation such as "3+4=7". fakePost copies
 * the committed board ftablero into the scratch board ah and lays the proposed tiles on it. It
 * then finds the run they extend and scores that run and any cross runs they create through
 * calcularFormulaFake and checkCorrectFormulaResult. The final score goes into lastpoints, which
 * stays -1 when the move is refused. Subclasses supply the rack, bag, turn actions and the text
 * format that saveGame and loadGame write and read under Unity's persistent data folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;

///<summary>Implements the Scrabble game logic.</summary>
public abstract class GameLogic
{
    /// <summary>
    /// Board loops, the bounds checks in the run scans and the premium layout all assume 15 squares
    /// per side; casillas_extra holds 15*15 entries.
    /// </summary>
    public const int TAMANO_TABLERO = 15;
    
    //auxiliary copy of the board [0..14][0..14]
    protected char[][] ah;
    /// <summary>
    /// Committed board, indexed [x][y], where ' ' marks an empty square. The scoring scans treat a
    /// square that is blank here but filled in ah as a newly placed tile, so only those squares
    /// earn premiums.
    /// </summary>
    public char[][] ftablero;
    public char[][] last_move;
    public int puntos1;
    public int puntos2;
    public int lastpoints1;
    public int lastpoints2;
    public int estado;
    public int passcount;
    public int id_usuario1;
    public int id_usuario2;
    public string alias1;
    public string alias2;
    public bool refresh;
    public CIa ia;

    #region original gameplay information
    /*
	 * Original num of tiles : #ATable|#Value
	 * #0 = '0';4|1   #1 = '1';6|1    #2 = '2';6|2   #3 = '3';6|2    #4 = '4';6|3
	 * #5 = '5';6|5   #6 = '6';6|3    #7 = '7';6|5   #8 = '8';6|3    #9 = '9';6|4
	 * #10 = '+';8|1  #11 = '-';8|1   #12 = '*';6|2  #13 = '/';4|5    #14 = 'b';0|0
	 * #15 = '=';0|1	
	 */
    public class FichaOriginal
    {
        /// <summary>
        /// Tile character as it appears on the board and in formula strings.
        /// </summary>
        public char label;
        /// <summary>
        /// Number of copies of this tile, matching the #ATable column of the table above.
        /// </summary>
        public int num;
        public int points;
        public FichaOriginal(char l, int n, int p)
        {
            label = l;
            num = n;
            points = p;
        }
    }
    /// <summary>
    /// Tile set whose points feed getPointsFicha. Each label appears once, so each lookup matches
    /// at most one entry.
    /// </summary>
    protected FichaOriginal[] fichas_originales = new FichaOriginal[] { 
        new FichaOriginal('0', 4, 1), 
        new FichaOriginal('1', 6, 1), 
        new FichaOriginal('2', 6, 2), 
        new FichaOriginal('3', 6, 2), 
        new FichaOriginal('4', 6, 3),
        new FichaOriginal('5', 6, 5), 
        new FichaOriginal('6', 6, 3), 
        new FichaOriginal('7', 6, 5), 
        new FichaOriginal('8', 6, 3), 
        new FichaOriginal('9', 6, 4), 
        new FichaOriginal('+', 8, 1), 
        new FichaOriginal('-', 8, 1), 
        new FichaOriginal('*', 6, 2), 
        new FichaOriginal('/', 4, 5), 
        new FichaOriginal('b', 0, 0), 
        new FichaOriginal('=', 0, 1) 
    };
    #endregion

    //extra squares info :: DL - TL - DW - TW
    public string[] casillas_extra = new string[] {
        "TW", "", "", "DL", "", "", "", "TW", "", "", "", "DL", "", "", "TW",
        "", "DW", "", "", "", "TL", "", "", "", "TL", "", "", "", "DW", "",
        "", "", "DW", "", "", "", "DL", "", "DL", "", "", "", "DW", "", "",
        "DL", "", "", "DW", "", "", "", "DL", "", "", "", "DW", "", "", "DL",
        "", "", "", "", "DW", "", "", "", "", "", "DW", "", "", "", "",
        "", "TL", "", "", "", "TL", "", "", "", "TL", "", "", "", "TL", "",
        "", "", "DL", "", "", "", "DL", "", "DL", "", "", "", "DL", "", "",
        "TW", "", "", "DL", "", "", "", "", "", "", "", "DL", "", "", "TW",
        "", "", "DL", "", "", "", "DL", "", "DL", "", "", "", "DL", "", "",
        "", "TL", "", "", "", "TL", "", "", "", "TL", "", "", "", "TL", "",
        "", "", "", "", "DW", "", "", "", "", "", "DW", "", "", "", "",
        "DL", "", "", "DW", "", "", "", "DL", "", "", "", "DW", "", "", "DL",
        "", "", "DW", "", "", "", "DL", "", "DL", "", "", "", "DW", "", "",
        "", "DW", "", "", "", "TL", "", "", "", "TL", "", "", "", "DW", "",
        "TW", "", "", "DL", "", "", "", "TW", "", "", "", "DL", "", "", "TW"
    };

    /// <summary>
    /// Folder that saveGame, loadGame and removeGame join with "/" and the file name.
    /// </summary>
    public string data_path = Application.persistentDataPath;
    /// <summary>
    /// Score of the last move checked by fakePost, including the 30-point bonus when it applies. It
    /// is -1 while no move has been accepted.
    /// </summary>
    public int lastpoints = -1;

    public GameLogic() { }

    public static List<char> getNewList() { return new List<char>(); }
    public static List<int> getNewListInt() { return new List<int>(); }
    /// <summary>
    /// Clears a saved game by overwriting the file with "{}", creating it first when it is absent.
    /// </summary>
    public void removeGame(string filename)
    {
        if (!File.Exists(this.data_path + "/" + filename))
            File.Create(this.data_path + "/" + filename).Close();

        File.WriteAllText(this.data_path + "/" + filename, "{}");
    }
    /// <summary>
    /// Writes the subclass's serialize() output to the file, replacing any earlier contents.
    /// </summary>
    public void saveGame(string filename)
    {
        if (!File.Exists(this.data_path + "/" + filename))
            File.Create(this.data_path + "/" + filename).Close();

        File.WriteAllText(this.data_path + "/" + filename, this.serialize());
    }
    /// <summary>
    /// Returns -1 when the file is absent; otherwise it returns whatever the subclass's deserialize
    /// gives for the file's text.
    /// </summary>
    public int loadGame(string filename)
    {
        if (!File.Exists(this.data_path + "/" + filename))
        {
            return -1;
        }
        else
        {
            return this.deserialize(File.ReadAllText(this.data_path + "/" + filename));
        }
    }

    /// <summary>
    /// Linear search of fichas_originales. A character not in the set scores 0, and '=' scores 1,
    /// so equals signs also add to a run's points.
    /// </summary>
    public int getPointsFicha(char ficha)
    {
        int pt = 0;
        foreach (FichaOriginal fo in fichas_originales)
        {
            if (fo.label == ficha)
                pt = fo.points;
        }
        return pt;
    }

    /// <summary>
    /// Leading and trailing whitespace is ignored. The formula code calls this on one-character
    /// strings to test whether a piece ends in a digit; an empty string gives false.
    /// </summary>
    public static bool is_numeric(String Str)
    {
        Str = Str.Trim();
        int Val;
        if (int.TryParse(Str, out Val))
        {
            return true;            
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Subclasses implement the turn actions, the rack and bag counts, and the persistence format.
    /// The tile arguments are parallel lists of characters and coordinates, as in fakePost.
    /// </summary>
    public abstract List<char> getFichas(int me);
    public abstract int getNumFichasRestantes();
    public abstract int pass(int me);
    public abstract int resign(int me);
    public abstract int post(List<char> fs, List<int> xs, List<int> ys, int me);
    public abstract int swap(List<char> fs);
    public abstract void refreshGame();

    public abstract string serialize();
    public abstract int deserialize(string data);
    public abstract void loadTablero();
    
    /// <summary>
    /// Logs a rack as one line, for example "Fichas: 12+=".
    /// </summary>
    public static void debugCharList(List<char> l)
    {
        string cadena = "Fichas: ";
        for (int i = 0; i < l.Count; i++)
        {
            cadena += l[i] + "";
        }
        Debug.Log(cadena);        
    }
    /// <summary>
    /// Returns a new list holding the same characters in the same order, so changes to one list do
    /// not affect the other.
    /// </summary>
    public static List<char> copyCharList(List<char> l1)
    {
        List<char> l2 = getNewList();
        for (int i = 0; i < l1.Count; i++)
        {
            l2.Add(l1[i]);
        }
        return l2;
    }

    /// <summary>
    /// Outcome for one '='-separated piece of a run. result is 1 when valid and -1 when not in
    /// calcularFormulaFake; evalFormula uses 1, 0 or 520. valor is the evaluated number, and count
    /// is the piece length or tile count.
    /// </summary>
    public class FormulaResult
    {
        public int result;
        public int points;
        public float valor;
        public int endx;
        public int endy;
        public int count;
        public bool es_horiz;
    }

    //similar to post but empty-handed, just looks for admissability and returns result
    public FormulaResult[] fakePost(List<char> fs, List<int> xs, List<int> ys, int me, int numfichas_disp)
    {
        // Validates a proposed placement without committing it. Tiles are given as parallel lists
        // fs, xs and ys, and numfichas_disp is the number of tiles the player holds. The return
        // value is the main-run results (null when refused early); lastpoints tells the caller
        // whether the move is legal and what it scores.
        lastpoints =  -1;
        int i, j, x, y;
        int fsc = fs.Count;
        //construct an auxiliary tablero
        ah = new char[TAMANO_TABLERO][];
        // ah is rebuilt from ftablero on every call, so tiles from an earlier attempt never leak
        // into this one.
        for (i = 0; i < TAMANO_TABLERO; i++)
        {
            ah[i] = new char[TAMANO_TABLERO];
            for (j = 0; j < TAMANO_TABLERO; j++) ah[i][j] = ftablero[i][j];
        }
        
        if (fsc == 0) return null;
        int fx = xs[0];
        int fy = ys[0];
        bool es_horiz = false;

        // The first two tiles fix the direction, and every other tile must keep that same row or
        // column; gaps between them are checked once the tiles are on ah.
        if (fs.Count > 1)
        {
            x = xs[1];
            y = ys[1];
            // Equal x means the tiles stack along y (vertical); equal y means they lie along x
            // (horizontal); any other pair is refused.
            if (x == fx)
            {
                //es_vertical
                es_horiz = false;
            }
            else if (y == fy)
            {
                //es_horizontal
                es_horiz = true;
            }
            else
            {
                return null;
            }
            for (i = 1; i < fs.Count; i++)
            {
                x = xs[i];
                y = ys[i];
                if (es_horiz)
                {
                    if (fy != y) return null;
                }
                else
                {
                    if (fx != x) return null;
                }
            }
        }
        else
        {
            //una sola ficha en mano
            //solo vale si esta al lado de una que HAY SEGURO que hay
            if ((fx > 0) && ah[fx - 1][fy] != ' ')
            {
                // A lone tile takes its direction from its first neighbour found: a neighbour
                // along x makes the run horizontal, and one along y makes it vertical. A tile with
                // no neighbours is refused.
                es_horiz = true;
            }
            else if ((fx < 14) && ah[fx + 1][fy] != ' ')
            {
                es_horiz = true;
            }
            else if ((fy > 0) && ah[fx][fy - 1] != ' ')
            {
                es_horiz = false;
            }
            else if ((fy < 14) && ah[fx][fy + 1] != ' ')
            {
                es_horiz = false;
            }
            else return null;
        }
        // Tiles go onto ah only after the shape checks, so the run and cross-run scans below see
        // the board as it would be after the move.
        for (i = 0; i < fs.Count; i++)
        {
            x = xs[i];
            y = ys[i];
            ah[x][y] = fs[i];
        }

        //si ninguna ficha esta adyacente a una pos no vacia, mal
        x = xs[0];
        y = ys[0];
        // mm is the cell just before the run holding the first tile; its x may be -1 when the run
        // starts at the board edge.
        int[] mm = buscarIgualAnterior(x, y, es_horiz);        

        if (mm == null)
        {
            return null;
        }
        // Every tile must lie in the same run as the first, so a gap between them is refused.
        for (i = 1; i < fs.Count; i++)
        {
            int[] mi = buscarIgualAnterior(xs[i], ys[i], es_horiz);
            if (mi[0] != mm[0] || mi[1] != mm[1]) return null;
        }

        // The formula scan starts from this cell because calcularFormulaFake steps once before
        // reading each square.
        x = mm[0];
        y = mm[1];

        // res[0] is the first '='-separated piece, and the remaining entries are the other sides
        // of the equation.
        FormulaResult[] res = calcularFormulaFake(x, y, es_horiz);
        
        // Points are counted only when the main run is a valid equation and every piece has the
        // same value.
        if(checkCorrectFormulaResult(res)) {
            int points = res[0].points;
            //first, check if the formulas are reprieved
            bool correct = true;
            for (i = 0; i < fs.Count && correct; i++)
            {
                x = xs[i];
                y = ys[i];

                // Each new tile is also scanned across the move direction to find any second run
                // it joins.
                int[] primer    = buscarIgualAnterior(x, y, !es_horiz);
                int[] ultimo    = buscarIgualSiguiente(x, y, !es_horiz);
                // This is the distance between the empty cells on either side of the cross run,
                // one more than its tile count. A lone tile gives 2 and is skipped; two tiles in a
                // row give 3 and must form a valid equation.
                int longitud    = Mathf.Abs(ultimo[0] - primer[0]) + Mathf.Abs(ultimo[1] - primer[1]);

                if (longitud > 2)
                {
                    //las ficha nueva ha permitido otra formula
                    x = primer[0];
                    y = primer[1];
                    // A cross run must itself be a correct equation; if any cross run fails,
                    // lastpoints stays -1 even though the main run was valid.
                    FormulaResult[] newres = calcularFormulaFake(x, y, !es_horiz);

                    if (!checkCorrectFormulaResult(newres))
                    {
                        correct = false;
                    }
                    else
                    {
                        points += newres[0].points;                        
                    }
                }
            }            
            if (correct)
            {
                lastpoints = points;
                // Using every tile held (for example 7 of 7) earns a 30-point bonus on top of the
                // run scores.
                if (numfichas_disp == fsc) lastpoints += 30;
            }
        }
        // res is returned even when a check has failed, so callers must test lastpoints rather
        // than only whether res is null.
        return res;
    }

    /// <summary>
    /// A run is a correct equation only if it contains at least one '=' (two or more pieces) and
    /// every piece is valid and evaluates to the same value as the first.
    /// </summary>
    public bool checkCorrectFormulaResult(FormulaResult[] res) {
        //formula_correct        
        if (res == null) return false;
        if (res.Length < 2) return false;
        if (res[0].result != 1) return false;
        bool ele = true;
        
        for (int i = 1; i < res.Length; i++)
        {
            //to avoid two different valid formulas as the results
            if (res[i].result != 1) { ele = false; break; }
            // Values are compared exactly, so "6/4=1.5" can pass only if both sides evaluate to
            // the same float.
            if (res[i].valor != res[0].valor) { ele = false; break; }
        }
        return ele;
    }

    /// <summary>
    /// Walks backward along x (horizontal) or y (vertical) from a filled cell. It returns the first
    /// empty cell before the run, or index -1 when the run touches the edge. For example, tiles at
    /// x=3..5 give x=2.
    /// </summary>
    protected int[] buscarIgualAnterior(int x, int y, bool es_horiz)
    {
        int[] mm = null;
        while (x >= 0 && y >= 0 && ah[x][y] != ' ')
        {
            if (es_horiz)
                x--;
            else
                y--;
        }
        // The edge test comes first and short-circuits, so ah is never indexed at -1.
        if ((es_horiz && x == -1) || (!es_horiz && y == -1) || ah[x][y] == ' ')
        {
            mm = new int[2];
            mm[0] = x;
            mm[1] = y;
        }
        return mm;
    }

    /// <summary>
    /// Mirror of buscarIgualAnterior. It returns the first empty cell after the run, or index 15
    /// when the run reaches the board edge.
    /// </summary>
    protected int[] buscarIgualSiguiente(int x, int y, bool es_horiz)
    {
        int[] mm = null;
        while (x < GameLogic.TAMANO_TABLERO && y < GameLogic.TAMANO_TABLERO && ah[x][y] != ' ')
        {
            if (es_horiz)
                x++;
            else
                y++;
        }
        if ((es_horiz && x == GameLogic.TAMANO_TABLERO) || (!es_horiz && y == GameLogic.TAMANO_TABLERO) || ah[x][y] == ' ')
        {
            mm = new int[2];
            mm[0] = x;
            mm[1] = y;
        }
        return mm;
    }



    //fake version of the calc formula which works with the auxiliary matrix and also looks for multiple equations and returns an array (the first one is the original)
    protected FormulaResult[] calcularFormulaFake(int x, int y, bool es_horiz)
    {
        // Reads the run that starts just after (x, y), working on ah. multp is the letter
        // multiplier for the current tile, and multd is the product of all word multipliers met.
        int multd = 1;
        int multp = 1;
        string cadena = string.Empty;
        int cuenta = 0;
        int points = 0;
        int sx = x;
        int sy = y;

        // The loop moves before it reads, so the cell given as (x, y) is never part of the run.
        do
        {
            if (es_horiz)
                x++;
            else
                y++;

            if ((x < TAMANO_TABLERO && y < TAMANO_TABLERO))
            {
                char ch = ah[x][y];
                if (ch != ' ')
                {
                    multp = 1;
                    // Premium squares count only for tiles placed in this move, that is, squares
                    // still empty on ftablero.
                    if (ftablero[x][y] == ' ')
                    {
                        cuenta++;
                        // The layout is read as column x, row y. Word premiums multiply together,
                        // so two DW squares give ×4.
                        string c = casillas_extra[x + y * TAMANO_TABLERO];
                        if (c != string.Empty)
                        {
                            if (c == "DL")
                                multp = 2;
                            else if (c == "TL")
                                multp = 3;
                            else if (c == "DW")
                                multd *= 2;
                            else if (c == "TW")
                                multd *= 3;
                        }
                    }
                    cadena += ch;
                    int pu = getPointsFicha(ch);
                    // Each tile adds its face points times its letter multiplier. For example, '5'
                    // on a TL square adds 15.
                    points += pu * multp;
                }
            }
        } while (x < TAMANO_TABLERO && y < TAMANO_TABLERO && ah[x][y] != ' ');

        
        FormulaResult[] res = null;
        x = sx;
        y = sy;
        float valor = 0;
        try
        {
            if (es_horiz)
                x++;
            else
                y++;

            // A run with no '=' yields a single piece, which checkCorrectFormulaResult then
            // rejects.
            string[] formulas = cadena.Split("=".ToCharArray());
            res = new FormulaResult[formulas.Length];
            for (int i = 0; i < formulas.Length; i++)
            {
                res[i] = new FormulaResult();
                res[i].result = -1;
                // endx and endy start at the first cell of the run and are moved past each piece
                // and its '=', so each entry records where its own piece begins.
                res[i].endx = x;
                res[i].endy = y;
                res[i].count = formulas[i].Length;
                res[i].es_horiz = es_horiz;
                
                // A piece must be non-empty, end in a digit, and not start with '*' or '/'. Pieces
                // that fail keep result -1.
                if (formulas[i].Length != 0 && is_numeric(formulas[i].Substring(formulas[i].Length - 1)) && formulas[i].Substring(0, 1) != "/" && formulas[i].Substring(0, 1) != "*")
                {
                    string cleaned = limpiarFormula(formulas[i]);

                    // Adjacent operator pairs are refused after cleaning. Because "--" and "++"
                    // have already become "+", "3--4" is accepted as "3+4", and "+-" is allowed
                    // through.
                    if (!(cleaned.IndexOf("+*") != -1 || cleaned.IndexOf("+/") != -1 || cleaned.IndexOf("-*") != -1 || cleaned.IndexOf("-/") != -1 || cleaned.IndexOf("--") != -1 || cleaned.IndexOf("++") != -1 || cleaned.IndexOf("**") != -1 || cleaned.IndexOf("//") != -1 || cleaned.IndexOf("*/") != -1 || cleaned.IndexOf("/*") != -1))
                    {
                        // Shunt.evaluate is given the cleaned text as a char array ending with
                        // '\0', and Shunt.error reports whether evaluation succeeded.
                        char[] charray = (cleaned + "\0").ToCharArray();
                        valor = Shunt.evaluate(charray);
                
                        if (Shunt.error == 0)
                        {
                            // The bonus is the whole part of the square root of the value. For
                            // "3+4=7" with tile points 3, that gives 2 + 3 × multd, and the sum
                            // becomes the points of this piece.
                            points = (int)Mathf.Floor(Mathf.Sqrt(Mathf.Abs(valor))) + (points * multd);
                            res[i].result = 1;
                            res[i].valor = valor;
                            res[i].endx = x;
                            res[i].endy = y;
                            res[i].count = formulas[i].Length;
                            res[i].es_horiz = es_horiz;
                            res[i].points = points;
                        }
                        else
                        {
                            res[i].result = -1;
                        }
                    }
                }
                
                // The extra 1 skips the '=' separating this piece from the next.
                if (es_horiz)
                    x += formulas[i].Length + 1;
                else
                    y += formulas[i].Length + 1;

            }
        }
        catch (Exception)
        {
        }
        // Any exception is swallowed, so the array may come back with only some entries filled.
        return res;
    }

    /// <summary>
    /// Same scan and premium rules as calcularFormulaFake. Here the whole run is checked as one
    /// equation by evalFormula, with word multipliers already applied to the tile points and cuenta
    /// counting only the new tiles.
    /// </summary>
    protected FormulaResult calcularFormula(int x, int y, bool es_horiz)
    {
        int multd = 1;
        int multp = 1;
        string cadena = string.Empty;
        int cuenta = 0;
        int points = 0;

        do
        {
            if (es_horiz)
                x++;
            else
                y++;

            if ((x < TAMANO_TABLERO && y < TAMANO_TABLERO))
            {
                char ch = ah[x][y];
                if (ch != ' ')
                {
                    multp = 1;
                    if (ftablero[x][y] == ' ')
                    {
                        cuenta++;
                        string c = casillas_extra[x + y * TAMANO_TABLERO];
                        if (c != string.Empty)
                        {
                            if (c == "DL")
                                multp = 2;
                            else if (c == "TL")
                                multp = 3;
                            else if (c == "DW")
                                multd *= 2;
                            else if (c == "TW")
                                multd *= 3;
                        }
                    }
                    cadena += ch;
                    int pu = getPointsFicha(ch);
                    points += pu * multp;
                }
            }
        } while (x < TAMANO_TABLERO && y < TAMANO_TABLERO && ah[x][y] != ' ');
        return evalFormula(cadena, points * multd, cuenta);
    }

    //FORMULA RELATED MICROFUNCTIONS
    //calcular y validar formulas
    protected FormulaResult calcularFormula(int x, int y, bool es_horiz, char[][] tablero_aux)
    {
        // Unlike the other overload, this version reads from tablero_aux starting at (x, y)
        // itself, and es_horiz steps along y rather than x. ah serves as the before-move board
        // that decides which squares earn premiums.
        int multd = 1;
        int multp = 1;
        string cadena = string.Empty;
        int cuenta = 0;
        int points = 0;

        do
        {            
            if ((x < TAMANO_TABLERO && y < TAMANO_TABLERO))
            {
                char ch = tablero_aux[x][y];
                if (ch != ' ')
                {
                    multp = 1;
                    // A row of ah that is null is treated as already filled, so no premium applies
                    // there.
                    if (ah[x] != null && ah[x][y] == ' ')
                    {
                        string c = casillas_extra[x + y * TAMANO_TABLERO];
                        if (c != string.Empty)
                        {
                            if (c == "DL")
                                multp = 2;
                            else if (c == "TL")
                                multp = 3;
                            else if (c == "DW")
                                multd *= 2;
                            else if (c == "TW")
                                multd *= 3;
                        }
                    }
                    cadena += ch;
                    int pu = getPointsFicha(ch);
                    points += pu * multp;
                    // cuenta counts every tile in the run here, not only newly placed ones.
                    cuenta++;
                }
            }
            if (es_horiz)
                y++;
            else
                x++;
        } while (x < TAMANO_TABLERO && y < TAMANO_TABLERO && tablero_aux[x][y] != ' ');
        return evalFormula(cadena, points * multd, cuenta);
    }
    /// <summary>
    /// Checks that all '='-separated pieces are valid and equal, then returns result 1 or 0 with
    /// count set from cuenta. A run with no '=' returns at once with result 520 and no points.
    /// </summary>
    protected FormulaResult evalFormula(string cadena, int points, int cuenta)
    {
        FormulaResult res = new FormulaResult();
        float valor1 = 0;
        float valor2 = 0;
        bool correct = true; //es_formula_correcta
        try
        {
            string[] formulas = cadena.Split("=".ToCharArray());
            if (formulas.Length < 2)
            {
                res.result = 520;
                return res;
            }
            else
            {
                for (int i = 0; i < formulas.Length; i++)
                {
                    // Empty pieces, pieces ending in an operator, and pieces starting with '*' or
                    // '/' fail before any evaluation.
                    if (formulas[i].Length == 0) { correct = false; break; }
                    if (is_numeric(formulas[i].Substring(formulas[i].Length - 1)) == false) { correct = false; break; }
                    if (formulas[i].Substring(0, 1) == "/" || formulas[i].Substring(0, 1) == "*") {  correct = false; break; }

                    string cleaned = limpiarFormula(formulas[i]);

                    if (cleaned.IndexOf("+*") != -1 || cleaned.IndexOf("+/") != -1 || cleaned.IndexOf("-*") != -1 || cleaned.IndexOf("-/") != -1 || cleaned.IndexOf("--") != -1 || cleaned.IndexOf("++") != -1 || cleaned.IndexOf("**") != -1 || cleaned.IndexOf("//") != -1 || cleaned.IndexOf("*/") != -1 || cleaned.IndexOf("/*") != -1)
                    { correct = false;  break; }

                    char[] charray = (cleaned + "\0").ToCharArray();
                    valor2 = Shunt.evaluate(charray);
                    // The first piece sets the target value, and each later piece must match it
                    // exactly. A later mismatch marks the run wrong but does not stop the loop.
                    if (Shunt.error == 0)
                    {
                        if (i > 0)
                        {
                            if (valor1 != valor2)
                            {
                                correct = false;
                            }
                        }
                        else
                        {
                            valor1 = valor2;
                        }
                    }
                    else
                    {
                        correct = false;
                    }
                }
            }            
        }
        catch (Exception)
        {
            correct = false;
        }
        // The points bonus uses valor2, the last value evaluated, which equals the first value
        // whenever the run is correct.
        res.result = (correct) ? 1 : 0;

        //modificación para calcular el punto de la casilla igualada
        res.points = (int)Mathf.Floor(Mathf.Sqrt(Mathf.Abs(valor2))) + points;

        res.endx = 0;
        res.endy = 0;
        res.count = cuenta;
        return res;
    }
    //Saca los dobles - y dobles + de la cadena para formular correctamente el shunting yard
    protected string limpiarFormula(string cadena)
    {
        // Each replacement works left to right without overlap, so "---" becomes "+-".
        cadena = cadena.Replace("--", "+");
        cadena = cadena.Replace("++", "+");
        // Leading zeros are dropped from every number, so "007" reads as "7".
        string patron = "([^0-9])0+([0-9]+)";
        // A run of zeros after a non-digit is dropped only when another digit follows, so "+007"
        // becomes "+7" while "+0" stays "+0".
        Regex r = new Regex(patron);
        cadena = r.Replace(cadena, "$1$2");
        // The same trimming applies at the start of the piece: "007" becomes "7", and a lone "0"
        // is kept.
        patron = "^0+([0-9]+)";
        r = new Regex(patron);
        cadena = r.Replace(cadena, "$1");
        return cadena;
    }

}
