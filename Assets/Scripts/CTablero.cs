/// <summary>
/// Reads the first 225 characters of a board string row by row into a 15x15 grid, then lists the
/// runs of cells where a move could go, each scored and stored in espacios. With the center cell
/// blank, only a fixed opening run is listed. Otherwise procesarHorizontal scans each row and
/// procesarVertical each column. Both feed candidate runs through addEspacioUsable, which filters
/// them, scores them with valorcasillas and adds each variant that starts on a leading blank;
/// espacios is then sorted by score.
/// </summary>
public class CTablero
{
    public static int TAMANO_TABLERO = 15;
    public char [][] tablero ;
    public CEspacios espacios =new CEspacios();
    public CTablero(char []  cadena)
    {
      int cadenaPos=0;
        tablero=new char[TAMANO_TABLERO][];

        for(int i=0;i<TAMANO_TABLERO;i++)
        {
tablero[i]=new char[TAMANO_TABLERO];
            for(int j=0;j<TAMANO_TABLERO;j++)
            tablero[i][j]=cadena[cadenaPos++];
        }
        if( tablero[7][7] == CEspacioLibre.EMPTY_SPACE)
        {
            createInitEspacio();
        }
        else
        {
            procesarHorizontal();
            procesarVertical();
            espacios.sort();
        }
        espacios.imprime_espacios();
        }

     /// <summary>
     /// Bonus layout read by valorcasillas at index column + row*15; only 'd', 't', 'D' and 'T' add
     /// to a score.
     /// </summary>
     public static string casillas_extra = "T  d   T   d  T D   t   t   D   D   d d   D  d  D   d   D  d    D     D     t   t   t   t   d   d d   d  T  d       d  T  d   d d   d   t   t   t   t     D     D    d  D   d   D  d  D   d d   D   D   t   t   D T  d   T   d  T";

    void echo_log(string cad) {
}

    /// <summary>
    /// Each pass scores and stores the run, then drops its first cell and steps start along,
    /// repeating while the new first cell is blank. For "  3+" at columns 0 to 3, it stores "  3+"
    /// from column 0 and " 3+" from column 1, then stops at '3'. Only the full run is checked for
    /// usability, and end stays unchanged.
    /// </summary>
    void addEspacioUsable(CEspacioLibre entrada) {
        if(entrada.EspacioLibre_isUsable()) {
                       echo_log(entrada.EspacioLibre_toString());
             do {
            entrada.valoracion=valorcasillas(entrada);
            espacios.add_espacios(entrada);
            entrada.array_shift();
            if(entrada.orientacion == 0) entrada.start.y++; else entrada.start.x++;

            } while (entrada.EspacioLibre_getPrimero() ==CEspacioLibre.EMPTY_SPACE); 
        } 
    }

    private void createInitEspacio()
    {  int i;
        CEspacioLibre inicial=new CEspacioLibre();
        inicial.EspacioLibre_Init();
    // Orientation 1 steps start.x, down the rows; the score is fixed at 10 rather than computed by
    // valorcasillas.
    inicial.EspacioLibre_rellenar2(7, 7, 7, 14, 1, 10);
    // A fresh 8-slot buffer holds seven blanks plus the default '\0' as terminator.
    inicial.ristra=new char[8];
        for(i=0; i<7; i++) inicial.ristra[i] = ' ';
    inicial.ristra_pos=7;
    espacios.add_espacios(inicial);
    }

    /// <summary>
    /// Scans each row x across columns y. puntoInicio marks the first tile met and puntoFin the
    /// first blank after those tiles. Leading blanks are kept while their neighbors are free, tiles
    /// are appended, and trailing blanks are appended until one touches a tile, which closes the
    /// run at y - 1.
    /// </summary>
    public void procesarHorizontal()
    {	
        int x,y;
        CEspacioLibre entrada= new CEspacioLibre();
        for(x=0;x<TAMANO_TABLERO;x++){
            int inicioEspacio = 0;
            int puntoInicio=-1;
            int puntoFin=-1;
            entrada.EspacioLibre_Init();
 
            for(y=0; y<TAMANO_TABLERO; y++)
            {
                bool seth= false;
                if( tablero[x][y]==CEspacioLibre.EMPTY_SPACE    && puntoInicio<0)
                {
                    entrada.EspacioLibre_add( tablero[x][y]);
                        // A leading blank that touches a tile above, below or to its left cannot
                        // start the run, so everything gathered so far is dropped and the run
                        // restarts at the next column.
                        if(!cruzLibreIzq(x,y) )
                        {
                            entrada.EspacioLibre_Init();
                            inicioEspacio=y+1;                                      
                        }
                }
                else
                if(tablero[x][y]!=CEspacioLibre.EMPTY_SPACE && puntoInicio<0){
                    entrada.EspacioLibre_add(tablero[x][y]);    
                    puntoInicio=y;
                }
                else
                if(tablero[x][y]!=CEspacioLibre.EMPTY_SPACE && puntoInicio>=0 && puntoFin<0){
                    entrada.EspacioLibre_add(tablero[x][y]);
                }
                else
                if(tablero[x][y]==CEspacioLibre.EMPTY_SPACE && puntoInicio>=0 && puntoFin<0) {
                    if(!cruzLibreDer(x,y))
                        seth=true;
                    else
                        entrada.EspacioLibre_add(tablero[x][y]);
                    puntoFin=y;
                }
                else
                if(tablero[x][y]== CEspacioLibre.EMPTY_SPACE     && puntoFin>=0)
                {
                    if(!cruzLibreDer(x,y))  seth=true;
                        else entrada.EspacioLibre_add( tablero[x][y]);
                } 
                else
                if(tablero[x][y]!=CEspacioLibre.EMPTY_SPACE      && puntoFin>=0)
                {
                    seth=true;
                }

                if(seth)
                {
                    entrada.EspacioLibre_rellenar2(x , inicioEspacio  , x , y - 1, 0, 0);
                       addEspacioUsable(entrada);
                    // The for step then resumes just past puntoFin, so the blanks after the first
                    // trailing blank are rescanned as leading blanks of the next run.
                    y = puntoFin;
                    inicioEspacio=puntoFin+1;
                    puntoFin=-1;
                    puntoInicio=-1;
                    entrada.EspacioLibre_Init();
                }
            }
            // Emits the run still open at the row's end; y is 15 here, so the run ends at column
            // 14. With blanks at columns 0-1, tiles "12" at 2-3 and free blanks after, the result
            // is one 15-character run from column 0 to 14.
            if(entrada.EspacioLibre_length() > 0) 
            {
            entrada.EspacioLibre_rellenar2(x , inicioEspacio  , x , y - 1,  0, 0);
             addEspacioUsable(entrada);
            }
        }
    }

    /// <summary>
    /// Mirrors procesarHorizontal over columns: x is the column and y the row, and runs are stored
    /// with start (inicioEspacio, x) and orientation 1.
    /// </summary>
    public void procesarVertical()
    {
        bool seth = false;
        int x, y, puntoFin, puntoInicio,inicioEspacio;
      CEspacioLibre entrada=new CEspacioLibre();
        for(x=0; x<TAMANO_TABLERO; x++)
        {
            inicioEspacio = 0;
            puntoInicio=-1;
            puntoFin=-1;
            entrada.EspacioLibre_Init();

            for(y=0; y<TAMANO_TABLERO; y++) {
                seth = false;

                if(tablero[y][x]==CEspacioLibre.EMPTY_SPACE && puntoInicio<0)
                {
                    entrada.EspacioLibre_add(tablero[y][x]);
                    if(!cruzLibreArriba(y,x))
                    {
                        entrada.EspacioLibre_Init();
                        inicioEspacio=y+1;
                    }
                }
                else
                if( tablero[y][x]!=CEspacioLibre.EMPTY_SPACE && puntoInicio<0)
                {
                    entrada.EspacioLibre_add( tablero[y][x]);
                    puntoInicio=y;
                }
                else
                if( tablero[y][x]!=CEspacioLibre.EMPTY_SPACE && puntoInicio>=0 && puntoFin<0)
                {
                    entrada.EspacioLibre_add( tablero[y][x]);
                }
                else
                if( tablero[y][x]==CEspacioLibre.EMPTY_SPACE && puntoInicio>=0 && puntoFin<0)
                {
                    if(!cruzLibreAbajo(y,x))
                        seth = true;
                    else
                        entrada.EspacioLibre_add(tablero[y][x]);
                        puntoFin=y;
                }
                else 
                if(tablero[y][x]==CEspacioLibre.EMPTY_SPACE && puntoFin>=0)
                {
                    if(!cruzLibreAbajo(y,x))
                        seth = true;
                    else
                        entrada.EspacioLibre_add(tablero[y][x]);
                }
                else
                if(tablero[y][x]!=CEspacioLibre.EMPTY_SPACE && puntoFin>=0)
                {
                    seth = true;
                }

                if(seth)
                {
                    entrada.EspacioLibre_rellenar2(inicioEspacio, x, y - 1, x, 1, 0);
                    addEspacioUsable(entrada);
                    y = puntoFin;
                    inicioEspacio=puntoFin+1;
                    puntoFin=-1;
                    puntoInicio=-1;
                    entrada.EspacioLibre_Init();
                }

            }
            if(entrada.EspacioLibre_length() > 0) {
                entrada.EspacioLibre_rellenar2(inicioEspacio, x, y - 1, x, 1, 0);
                addEspacioUsable(entrada);
            }
        }
    }

    /// <summary>
    /// True when the upper, lower and right neighbors are blank, with off-board neighbors counting
    /// as free; the left neighbor, which the row scan has just passed, is not checked.
    /// </summary>
    private bool cruzLibreDer(int fil, int col)
    {
        bool salida = true;
        if(fil>0 && tablero[fil - 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(fil<TAMANO_TABLERO - 1 && tablero[fil + 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(col<TAMANO_TABLERO - 1 &&  tablero[fil][col + 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        return salida;
    }

    /// <summary>
    /// Same test with the left neighbor in place of the right one, used for blanks ahead of the
    /// first tile.
    /// </summary>
    private bool cruzLibreIzq(int fil, int col)
    {
        bool salida = true;
        if(fil>0 && tablero[fil - 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(fil<TAMANO_TABLERO - 1 && tablero[fil + 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(col>0 && tablero[fil][col - 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        return salida;
    }

    /// <summary>
    /// Column version: checks left, right and below, leaving out the cell above.
    /// </summary>
    private bool cruzLibreAbajo(int fil, int col)
    {
        bool salida = true;
        if(col>0 && tablero[fil][col - 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(col<TAMANO_TABLERO - 1 && tablero[fil][col + 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(fil<TAMANO_TABLERO - 1 && tablero[fil + 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;

        return salida;
    }

    private bool cruzLibreArriba(int fil, int col)
    {
        bool salida = true;
        if(col>0 && tablero[fil][col - 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(col<TAMANO_TABLERO - 1 && tablero[fil][col + 1]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;
        if(fil>0 && tablero[fil - 1][col]!= CEspacioLibre.EMPTY_SPACE)
            salida = false;

        return salida;
    }

    /// <summary>
    /// Scores a run as 1 plus the bonuses of its blank cells, walking a separate point so
    /// entrada.start is unchanged; tiles already on the board add nothing. A run over a blank 'd'
    /// cell, a tile and a blank 'T' cell scores 1+1+9=11.
    /// </summary>
    private int valorcasillas(CEspacioLibre entrada)
    {
        CPunto start=new CPunto(entrada.start); 
        int recorrido = 1;
        int i,ncar;
           ncar = entrada.EspacioLibre_length();
        for(i=0; i < ncar; i++) {
        char valor;
        char caseta;
        // start.x is the row and start.y the column, for the board and casillas_extra alike.
        valor=tablero[start.x][start.y];
        if(valor ==' ')
        {
            caseta=casillas_extra[start.y + start.x*TAMANO_TABLERO];
            if(caseta != ' ') {
                if(caseta == 'd')
                    recorrido+=1;
                else
                if(caseta == 't')
                    recorrido+=3;
                else
                if(caseta == 'D')
                    recorrido+=5;
                else
                if(caseta == 'T')
                    recorrido+=9;
            }
        }

        // Orientation 0 steps along the row's columns; any other value steps down the rows.
        if (entrada.orientacion == 0) start.y++; else start.x++;
        }

        return recorrido;
    }

}
