/// <summary>
/// Evaluates an equation held in a char array: whole numbers, + - * / with the usual precedence, a
/// sign at the start of a side or after an operator, and '=' between sides. It reads up to the first
/// '\0' or the first empty cell ' '. The value returned is the first side's.
/// </summary>
public class Shunt
{
    /// <summary>
    /// 0: well formed and every side equal; 1: well formed but the sides differ; 2: malformed; 3:
    /// division by zero. Kept per thread, since the computer's turn evaluates on its own thread.
    /// </summary>
    [System.ThreadStatic]
    public static int error;

    private char[] s;
    private int pos;
    private int end;
    private int err;

    public static float evaluate(char[] s)
    {
        Shunt p = new Shunt();
        p.s = s;
        while (p.end < s.Length && s[p.end] != '\0' && s[p.end] != ' ') p.end++;

        float first = 0;
        bool differ = false;
        int side = 0;
        do
        {
            if (side > 0) p.pos++; // skips the '='
            float v = p.expression();
            if (p.err == 0 && p.pos < p.end && s[p.pos] != '=') p.err = 2;
            if (side == 0) first = v;
            else if (v != first) differ = true;
            side++;
        } while (p.err == 0 && p.pos < p.end);

        error = p.err != 0 ? p.err : (differ ? 1 : 0);
        return p.err != 0 ? 0 : first;
    }

    private float expression()
    {
        float v = term();
        while (err == 0 && pos < end && (s[pos] == '+' || s[pos] == '-'))
        {
            char op = s[pos++];
            float t = term();
            v = op == '+' ? v + t : v - t;
        }
        return v;
    }

    private float term()
    {
        float v = factor();
        while (err == 0 && pos < end && (s[pos] == '*' || s[pos] == '/'))
        {
            char op = s[pos++];
            float f = factor();
            if (op == '*') v = v * f;
            else if (f == 0) { if (err == 0) err = 3; }
            else v = v / f;
        }
        return v;
    }

    private float factor()
    {
        if (err != 0) return 0;
        if (pos < end && (s[pos] == '+' || s[pos] == '-'))
        {
            char sign = s[pos++];
            float f = factor();
            return sign == '-' ? -f : f;
        }
        if (pos >= end || s[pos] < '0' || s[pos] > '9')
        {
            err = 2;
            return 0;
        }
        float v = 0;
        while (pos < end && s[pos] >= '0' && s[pos] <= '9') v = v * 10 + (s[pos++] - '0');
        return v;
    }
}
