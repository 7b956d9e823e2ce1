/// <summary>A board cell: x is the column, y the row.</summary>
public class CPunto
{
    public int x;
    public int y;

    public CPunto()
    {
    }

    public CPunto(CPunto p)
    {
        x = p.x;
        y = p.y;
    }
}
