/// <summary>
/// Describes one run of board cells: its start and end coordinates, an orientation, a score
/// (valoracion), a points field, and ristra, a NUL-terminated buffer of the cells' contents whose
/// length is kept in ristra_pos. Builders fill a run with EspacioLibre_add and the rellenar
/// methods. EspacioLibre_isUsable filters runs, array_shift trims a run's front, and
/// EspacioLibre_copiar duplicates a run into preallocated slots.
/// </summary>
public class CEspacioLibre
{
     public int ristra_pos;
        public int orientacion;
        public int valoracion;
        public int puntos;
        public CPunto start=new CPunto();
        public CPunto end=new CPunto();
        /// <summary>
        /// Runs must stay within 19 characters, leaving room for the terminator that
        /// EspacioLibre_add writes after each character.
        /// </summary>
        public char [] ristra=new char[20];
        public CEspacioLibre()
        {
        }

    public static char EMPTY_SPACE=' ';

    /// <summary>
    /// Drops the first character; the loop also moves the terminator down, so "  3" becomes " 3"
    /// and ristra_pos goes from 3 to 2.
    /// </summary>
    public void array_shift() {
        for(int i=0;i<ristra_pos;i++) {
            ristra[i]=ristra[i + 1];
        }
        ristra_pos--;
        ristra[ristra_pos] = '\0';
    }

    public void EspacioLibre_Init()
    {
        start.x=0;
        start.y=0;
        end.x=0;
        end.y=0;
        ristra[0]='\0';
        ristra_pos=0;
        orientacion=0;
        valoracion=0;
        puntos=0;
    }
    /// <summary>
    /// Copies ristra_pos+1 characters so the terminator comes along; the target buffer must hold at
    /// least that many.
    /// </summary>
    public void EspacioLibre_copiar(CEspacioLibre e2)
    {
        start.x=e2.start.x;
        start.y=e2.start.y;
        end.x=e2.end.x;
        end.y=e2.end.y;
        orientacion=e2.orientacion;
        valoracion=e2.valoracion;
        puntos=e2.puntos;
        for(int i=0;i<e2.ristra_pos+1;i++)
            ristra[i]=e2.ristra[i];
        ristra_pos=e2.ristra_pos;
    }

    public void EspacioLibre_rellenar(CPunto start2, CPunto end2, int orientacion2, int val)
    {
        start.x=start2.x;
        start.y=start2.y;
        end.x=end2.x;
        end.y=end2.y;
        orientacion=orientacion2;
        valoracion=val;
        puntos=0;
    } 

    public void EspacioLibre_rellenar2(int startx, int starty, int endx, int endy, int orientacion2, int val)
    {
        start.x=startx;
        start.y=starty;
        end.x=endx;
        end.y=endy;
        orientacion=orientacion2;
        valoracion=val;
        puntos=0;
    } 

 public bool EspacioLibre_hasSomething()
{
int i=0;
// Returns true at the first cell before the terminator that holds a tile, so an all-blank or empty
// run gives false.
while(ristra[i] != '\0') {
if(ristra[i++]!=CEspacioLibre.EMPTY_SPACE)  return true; }
return false;
}

public bool EspacioLibre_hasSpaces()
{
int salida=0;
int i=0;
while(ristra[i] != '\0') {
if(ristra[i++]==CEspacioLibre.EMPTY_SPACE) {salida=1; break;} }
return salida!=0;
}

/// <summary>
/// Rejects a run whose first cell is '*', '/' or '=', or whose last cell is an operator or '=';
/// blank ends pass this test.
/// </summary>
public bool EspacioLibre_badKeyMap()
{
int salida=0;
int starting=ristra[0];
if (starting=='*' || starting=='/' || starting=='=') salida=1;
int ending=ristra[EspacioLibre_length()-1];
if (ending=='*' || ending=='/' || ending=='='||ending=='+'|| ending=='-') salida=1;
return salida!=0;
}

/// <summary>
/// A run qualifies only with at least one blank, at least one tile, more than two cells and
/// acceptable ends.
/// </summary>
public bool EspacioLibre_isUsable()
{
int salida=1;
if(!EspacioLibre_hasSpaces())salida=0;
if(!EspacioLibre_hasSomething())salida=0;
if(EspacioLibre_length() <= 2)salida=0;
if(EspacioLibre_badKeyMap())salida=0;

 return salida!=0;
}

public int EspacioLibre_length()
{
int car=0;

// Counts up to the first NUL: for "ab", car is 3 after reading ristra[2], so 2 is returned.
do {
} while (ristra[car++] !=0);
return car-1;
}

public string EspacioLibre_toString()
{
string txt=string.Empty;
for(int i=0;ristra[i]!=0;i++)
txt+=ristra[i];
// Emits a JSON-like object with blanks kept as spaces and a trailing comma, so results can be
// concatenated.
return "{ \"start\": ["+start.x + ", "    + start.y + "], \"end\": [" +           end.x + ", "    +  end.y + "], \"orientacion\": " +   orientacion + ", \"fichas\": \""+ txt +"\", \"puntos\": " +        puntos + ", \"valoracion\": " +      valoracion + " }, ";

}

public void EspacioLibre_add(char valor) {
    ristra[ristra_pos++] = valor;
    ristra[ristra_pos] = '\0';
}

public int EspacioLibre_getPrimero() {
 return ristra[0];
}


}
