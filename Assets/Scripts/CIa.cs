/*
 * Searches every free run that the board yields for ways to place the player's tiles so that the
 * run reads as an expression Shunt evaluates with error 0. The constructor parses the board with
 * CTablero, splits an operation budget across runs by their valoracion, and calls back once per
 * run. back fills blank cells one at a time, building the expression in ecuacion from the run's
 * pattern in ecuacion_buena, and copies each accepted placement into sols. The counters ops and
 * sols_encontradas reset for each run; ops_totales spans all runs.
 */
using System;

public class CIa
{
   public static int OPSTOTALES_MAX = 300000;
     public static int OPSMAX = 7500;
     public static int SOLMAX = 3;


       private int ops; 
        private int ops_totales; 
        private int OPSM; 
        private int sols_encontradas;
    private CTablero tablero;
    private char[] ecuacion_buena = new char[20];
    private char[] ecuacion = new char[20];
    public CEspacios sols = new CEspacios();     
    private CEspacioLibre espacio_actual = new CEspacioLibre();
    public string param_tab;
      public string param_fic;
    private CEspacioLibre solucion = new CEspacioLibre();
    public CIa( char []  cadena, char[] fic, bool es_primera)
    {
         param_tab=new string(cadena);
 param_fic=new string(fic);
       int i=0;
     tablero=new CTablero(cadena);
     OPSM=OPSMAX/(tablero.espacios.pos+1);
        int pe=0;
        for(i=0;i<tablero.espacios.pos;i++)
        {
            pe+=tablero.espacios.lista_espacios[i].valoracion;
        }
         for (i=0; i < tablero.espacios.pos; i++)
         {
            CEspacioLibre desde=tablero.espacios.lista_espacios[i];
              sols_encontradas=0;
        ops=0;
 espacio_actual.EspacioLibre_copiar(desde);
       strcpy(ecuacion_buena,desde.ristra);

             // Each run's budget follows its share of the total score: with pe=99 and valoracion
             // 10, OPSM = 7500*10/100 = 750 calls.
             OPSM=OPSMAX*espacio_actual.valoracion/(pe+1);
        // participa starts true only when es_primera is set; otherwise it becomes true once the
        // search passes a tile already on the board, and placements before that are not stored.
        back(fic, 0,0,es_primera, false,false);
 if(sols.pos>490) break;
         }
         sols.imprime_espacios();
    }



   private int back(  char []   fichas,  int num, int falsos, bool participa, bool participo_yo, bool hay_igual)
   {
       char[] nuevas_fichas=new char[20];
       int ret = 0;

       if(ecuacion_buena[num] == 0) return 0;
 
        // Returns -2 once too many solutions, the global limit or this run's budget is exceeded;
        // callers pass -2 straight up and stop searching.
        if(sols_encontradas > SOLMAX)       return -2;
        if(ops_totales > OPSTOTALES_MAX)    return -2;
        ops++; ops_totales++;
        if(ops > OPSM)                      return -2;

         if(fichas[0] == 0) return 0;
		 // falsos counts consecutive evaluations with error 1; any other code resets it, and three
		 // in a row prune the branch.
		 if(falsos > 2) return 0;

       // For a cell already on the board, the tiles in hand pass on unchanged and the rest of the
       // run up to its terminator is copied in. A hit here also needs an '=' so far and a tile
       // placed earlier (participo_yo).
       if(ecuacion_buena[num] != CEspacioLibre.EMPTY_SPACE) {
           for(int x=0;fichas[x]!=0 ;x++)
               nuevas_fichas[x] = fichas[x];


           ecuacion[num] = ecuacion_buena[num];
           int i;
           for(i=num+1;ecuacion_buena[i] != 0 && ecuacion_buena[num] != CEspacioLibre.EMPTY_SPACE; i++) {
               ecuacion[i] = ecuacion_buena[i];
           }
           ecuacion[i] = '\0';

           if(ecuacion_buena[num] == '=') hay_igual=true;

		   Shunt.evaluate(ecuacion);
		   int s = Shunt.error;

           if(hay_igual && participo_yo && s == 0) {
               solucion.EspacioLibre_copiar(espacio_actual);
               // The stored run blanks the board's own cells and keeps only the placed tiles, so
               // it shows just what to play.
               for(i=0;ecuacion_buena[i] != 0;i++) {
                   if(ecuacion_buena[i] != CEspacioLibre.EMPTY_SPACE)
                       solucion.ristra[i] = CEspacioLibre.EMPTY_SPACE;
                   else
                       solucion.ristra[i] = ecuacion[i];
               }
               solucion.ristra[i] = '\0';
                // Results containing "---" or "+++" are not stored, and the search continues
                // deeper.
                if(char2str(solucion.ristra).IndexOf("---") == -1 && char2str(solucion.ristra).IndexOf("+++") == -1) {
               sols.add_espacios(solucion);
               sols_encontradas++;
               ret = 0;
               return ret;
			   }
           }

           ret = back(nuevas_fichas, num + 1, s!=1?0:falsos + 1, true, participo_yo, hay_igual);
            return ret;
       }

    for(int t=0;fichas[t]!=0;t++) {
        int j = 0;
        int i=0;
        bool hay_igual_aux = hay_igual;
        for(i=0;fichas[i]!=0;i++) {
            if(i !=t) nuevas_fichas[j++] = fichas[i];
            nuevas_fichas[j] = '\0';
        }
        ecuacion[num]=fichas[t];

        // The board tiles right after cell num join the equation, up to the next open cell.
        for(i=num+1;ecuacion_buena[i] != 0 && ecuacion_buena[i] != CEspacioLibre.EMPTY_SPACE; i++) {
            ecuacion[i] = ecuacion_buena[i];
        }
        ecuacion[i] = '\0';

        if(fichas[t] == '=') hay_igual_aux=true;
		Shunt.evaluate(ecuacion);
		   int s1 = Shunt.error;
        if(hay_igual_aux && participa && s1 == 0) {

            solucion.EspacioLibre_copiar(espacio_actual);
            
            for(i=0;ecuacion_buena[i] != 0;i++) {
                if(ecuacion_buena[i] != CEspacioLibre.EMPTY_SPACE)
                    solucion.ristra[i] = CEspacioLibre.EMPTY_SPACE;
                else                    
                    solucion.ristra[i] = ecuacion[i];
            }
            solucion.ristra[i]= '\0';

            // Stores the first accepted tile at this cell and returns 1, so the remaining tiles
            // are not tried at this level.
            sols.add_espacios(solucion);
            sols_encontradas++; ret = 1; return ret;
        }


       ret=back(nuevas_fichas, num + 1,s1!=1?0:falsos + 1 ,participa, true, hay_igual_aux);
       if(ret == -2) return -2;
    }
    return 0;
   }

 public static string char2str(char[] cad)
 {
   string ret = string.Empty;
    for(var i=0;cad[i]!=0;i++) 
        if(cad[i] == CEspacioLibre.EMPTY_SPACE)
            ret+='.';
        else
            ret+= cad[i]; 
    return ret;
 }

 public static void strcpy(char[] cad, char[] cad2)
 {
    int i = 0;
    for(i=0;cad2[i]!=0;i++) {
        cad[i] = cad2[i];
    }
    cad[i] = '\0';
 }
}
