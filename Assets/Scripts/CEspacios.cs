/*
 * Keeps a fixed pool of 500 preallocated runs; add_espacios copies each run into the next free
 * slot, and the two sort methods put the best runs first.
 */
using System;
public class CEspacios
{
    public int pos;
    public CEspacioLibre[] lista_espacios =new CEspacioLibre[500];
    public CEspacios()
    {
       for(int i=0;i<500;i++)
       {lista_espacios[i]=new CEspacioLibre();}
    }
    public void add_espacios(CEspacioLibre e)
    {
        // Stops accepting once pos passes 450, so at most 451 slots (indexes 0 to 450) get filled.
        if(pos > 450)return;
        lista_espacios[pos].EspacioLibre_copiar(e);
        pos++;
    }
    public void sort()
    {
        // Sorts all 500 slots by valoracion, highest first, not only the first pos; untouched
        // slots hold valoracion 0.
        Array.Sort(lista_espacios,new Comparison<CEspacioLibre>((d1,d2)=>{
if(d1==null) return -1;
        if(d2==null) return 1;
        if(d1.valoracion==d2.valoracion) return 0;
        if (d1.valoracion>d2.valoracion) return -1;
        return 1; }));

    }
      public void sortPoints()
    {
        Array.Sort(lista_espacios,new Comparison<CEspacioLibre>((d1,d2)=>{
if(d1==null) return -1;
        if(d2==null) return 1;
        // Ties on puntos fall back to valoracion, both descending.
        if(d1.puntos==d2.puntos) 
        {
        if(d1.valoracion==d2.valoracion) return 0;
        if (d1.valoracion>d2.valoracion) return -1;
        return 1;
        }

        if(d1.puntos>d2.puntos) return -1;
        return 1; }));

    }

    public void imprime_espacios() {
        for(int i=0;i<pos;i++)
        {
        }
    }

}
