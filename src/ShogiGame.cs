public struct Coord {
    public int x;
    public int y;

    public Coord (int x, int y) {
        this.x = x;
        this.y = y;
    }
    /// <summary>
    /// (-1,-1) marks "no square"; lists of coordinates end at the first negative x.
    /// </summary>
    public static readonly Coord NULL = new Coord(-1, -1);

    // Override the Object.Equals(object o) method
    public override bool Equals (object obj)
    {
        // If parameter is null return false.
        if (obj == null)
        {
            return false;
        }

        // If parameter cannot be cast to Coord return false.
        if (!(obj is Coord))
        {
            return false;
        }

        // Return true if the fields match:
        Coord p = (Coord) obj;
        return (x == p.x) && (y == p.y);
    }

    // Override the Object.GetHashCode() method.
    public override int GetHashCode ()
    {
        // Symmetric coordinates such as (1,2) and (2,1) share a hash value.
        return x^y;
    }

    // Override ==
    public static bool operator == (Coord a, Coord b)
    {
        return (a.x == b.x) && (a.y == b.y);
    }

    // Override !=
    public static bool operator != (Coord a, Coord b)
    {
        return (a.x != b.x) || (a.y != b.y);
    }

}

public struct ShogiMove {
    /// <summary>
    /// This is the size callers give to move buffers filled by GeneratePossibleMoves.
    /// </summary>
    public const int MAX_MOVES = 500;
    public Coord c1;
    public Coord c2;

    public ShogiMove (Coord c1, Coord c2) {
        this.c1 = c1;
        this.c2 = c2;
    }
}
