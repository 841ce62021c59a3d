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

/// <summary>
/// The piece kinds; each promoted kind follows its base, and GOTE marks gote's pieces.
/// </summary>
public enum Koma
{
    KOMA_EMPTY = 0,
    KOMA_KING,
    KOMA_PAWN,
    KOMA_TOKIN,
    KOMA_GOLD,
    KOMA_SILVER,
    KOMA_SILVER_NARU,
    KOMA_BISHOP,
    KOMA_HORSE,
    KOMA_ROOK,
    KOMA_DRAGON,
    GOTE = 16
}

/// <summary>
/// The rules of minishogi. board[x,y]: x is the file, 0 being file 1 on sente's right; y is the
/// rank, 0 being gote's back rank. Steps are given as (dx, forward) pairs.
/// </summary>
public class ShogiGame
{
    private static readonly int[] ORTHO = { 0,1, 1,0, 0,-1, -1,0 };
    private static readonly int[] DIAG = { 1,1, 1,-1, -1,1, -1,-1 };
    private static readonly int[] KING = { 0,1, 1,0, 0,-1, -1,0, 1,1, 1,-1, -1,1, -1,-1 };
    private static readonly int[] GOLD = { 0,1, 1,1, -1,1, 1,0, -1,0, 0,-1 };
    private static readonly int[] SILVER = { 0,1, 1,1, -1,1, 1,-1, -1,-1 };
    private static readonly int[] PAWN = { 0,1 };
    // Indexed by kind: the single steps and the sliding lines of each piece.
    private static readonly int[][] STEPS = { null, KING, PAWN, GOLD, GOLD, SILVER, GOLD, null, ORTHO, null, DIAG };
    private static readonly int[][] SLIDES = { null, null, null, null, null, null, null, DIAG, DIAG, ORTHO, ORTHO };

    public event System.EventHandler<GameChangedEventArgs> GameChanged;

    private Koma[,] board;
    private int[,] prisoners;
    private bool sente;
    private Coord[] reach;  // the squares one piece attacks, for Attacked

    public ShogiGame ()
    {
        board = new Koma[5,5];
        prisoners = new int[2,11];
        sente = true;
        reach = new Coord[25];
        Koma[] backRank = { Koma.KOMA_ROOK, Koma.KOMA_BISHOP, Koma.KOMA_SILVER, Koma.KOMA_GOLD, Koma.KOMA_KING };
        for(int x=0; x<5; x++)
        {
            board[x,4] = backRank[x];
            board[4-x,0] = backRank[x] | Koma.GOTE;
        }
        board[4,3] = Koma.KOMA_PAWN;
        board[0,1] = Koma.KOMA_PAWN | Koma.GOTE;
    }

    /// <summary>
    /// A copy of the position, without the handlers of GameChanged.
    /// </summary>
    public ShogiGame (ShogiGame other)
    {
        board = (Koma[,])other.board.Clone();
        prisoners = (int[,])other.prisoners.Clone();
        sente = other.sente;
        reach = new Coord[25];
    }

    public Koma this[int x, int y]
    {
        get { return board[x,y]; }
    }

    public bool OnBoard (Coord c)
    {
        return c.x >= 0 && c.x < 5 && c.y >= 0 && c.y < 5;
    }

    public bool IsSentesTurn ()
    {
        return sente;
    }

    public bool IsPlayable (Coord c)
    {
        return OnBoard(c) && board[c.x,c.y] != Koma.KOMA_EMPTY && IsGote(board[c.x,c.y]) != sente;
    }

    public int GetPrisoners (int player, int kind)
    {
        return prisoners[player, kind];
    }

    public bool CanMove (Coord c1, Coord c2)
    {
        Coord[] targets = new Coord[25];
        return IsPlayable(c1) && Contains(c2, Targets(c1, targets), targets);
    }

    public bool CanPromote (Coord c1, Coord c2)
    {
        Koma k = board[c1.x,c1.y] & ~Koma.GOTE;
        int farRank = sente ? 0 : 4;
        bool promotable = k == Koma.KOMA_PAWN || k == Koma.KOMA_SILVER || k == Koma.KOMA_BISHOP || k == Koma.KOMA_ROOK;
        return promotable && (c1.y == farRank || c2.y == farRank);
    }

    public void Move (Coord c1, Coord c2, bool promote)
    {
        if(!CanMove(c1, c2))
        {
            return;
        }
        Koma piece = board[c1.x,c1.y];
        Koma taken = board[c2.x,c2.y];
        int player = sente ? 0 : 1;
        if(taken != Koma.KOMA_EMPTY)
        {
            int kind = (int)Unpromoted(taken & ~Koma.GOTE);
            prisoners[player, kind]++;
            Fire(GameChangedEventArgs.Action.CAPTURE, c2, new Coord(-1, kind));
        }
        // A pawn on the far rank could not move again, so it always promotes.
        if(CanPromote(c1, c2) && (promote || (piece & ~Koma.GOTE) == Koma.KOMA_PAWN))
        {
            Fire(GameChangedEventArgs.Action.PROMOTION, c1, c2);
            piece++;
        }
        board[c2.x,c2.y] = piece;
        board[c1.x,c1.y] = Koma.KOMA_EMPTY;
        Fire(GameChangedEventArgs.Action.MOVE, c1, c2);
        sente = !sente;
    }

    public void Drop (Koma kind, Coord c)
    {
        Coord[] drops = new Coord[25];
        if(!Contains(c, DropTargets(kind, drops), drops))
        {
            return;
        }
        Fire(GameChangedEventArgs.Action.DROP, new Coord(-1, (int)kind), c);
        prisoners[sente ? 0 : 1, (int)kind]--;
        board[c.x,c.y] = sente ? kind : kind | Koma.GOTE;
        sente = !sente;
    }

    public void GetPossibleMoves (Coord c, Coord[] list)
    {
        Terminate(list, Targets(c, list));
    }

    public void GetPossibleDrops (Koma kind, Coord[] list)
    {
        Terminate(list, DropTargets(kind, list));
    }

    /// <summary>
    /// Every legal move and drop of the side to move; a drop has c1 = (-1, kind).
    /// </summary>
    public int GeneratePossibleMoves (ShogiMove[] moves)
    {
        int num = 0;
        Coord[] targets = new Coord[25];
        for(int x=0; x<5; x++)
        {
            for(int y=0; y<5; y++)
            {
                Coord c = new Coord(x, y);
                if(IsPlayable(c))
                {
                    int n = Targets(c, targets);
                    for(int i=0; i<n; i++)
                    {
                        moves[num++] = new ShogiMove(c, targets[i]);
                    }
                }
            }
        }
        for(int k=1; k<11; k++)
        {
            int n = DropTargets((Koma)k, targets);
            for(int i=0; i<n; i++)
            {
                moves[num++] = new ShogiMove(new Coord(-1, k), targets[i]);
            }
        }
        return num;
    }

    /// <summary>
    /// A board move promotes whenever it may; a move that is not legal is ignored.
    /// </summary>
    public void PlayMove (ShogiMove m)
    {
        if(m.c1.x < 0)
        {
            Drop((Koma)m.c1.y, m.c2);
        }
        else
        {
            Move(m.c1, m.c2, true);
        }
    }

    public bool IsGameOver ()
    {
        return GeneratePossibleMoves(new ShogiMove[ShogiMove.MAX_MOVES]) == 0;
    }

    /// <summary>
    /// 0 when sente has won, 1 when gote has, -1 while the game goes on.
    /// </summary>
    public int Winner ()
    {
        if(!IsGameOver())
        {
            return -1;
        }
        return sente ? 1 : 0;
    }

    private static bool IsGote (Koma k)
    {
        return (k & Koma.GOTE) != 0;
    }

    private static Koma Unpromoted (Koma k)
    {
        if(k == Koma.KOMA_TOKIN || k == Koma.KOMA_SILVER_NARU || k == Koma.KOMA_HORSE || k == Koma.KOMA_DRAGON)
        {
            return k - 1;
        }
        return k;
    }

    private static bool Contains (Coord c, int num, Coord[] list)
    {
        for(int i=0; i<num; i++)
        {
            if(list[i] == c)
            {
                return true;
            }
        }
        return false;
    }

    private static void Terminate (Coord[] list, int num)
    {
        if(num < list.Length)
        {
            list[num] = Coord.NULL;
        }
    }

    private void Fire (GameChangedEventArgs.Action action, Coord c1, Coord c2)
    {
        if(GameChanged != null)
        {
            GameChanged(this, new GameChangedEventArgs(action, sente, c1, c2));
        }
    }

    /// <summary>
    /// The squares the piece at (x,y) attacks, before its own king's safety is checked.
    /// </summary>
    private int Reach (int x, int y, Coord[] list)
    {
        Koma piece = board[x,y];
        int kind = (int)(piece & ~Koma.GOTE);
        int forward = IsGote(piece) ? 1 : -1;
        int num = 0;
        for(int line=0; line<2; line++)
        {
            int[] dirs = (line == 0) ? STEPS[kind] : SLIDES[kind];
            for(int d=0; dirs != null && d<dirs.Length; d+=2)
            {
                int tx = x + dirs[d];
                int ty = y + dirs[d+1]*forward;
                while(OnBoard(new Coord(tx, ty)) && (board[tx,ty] == Koma.KOMA_EMPTY || IsGote(board[tx,ty]) != IsGote(piece)))
                {
                    list[num++] = new Coord(tx, ty);
                    if(line == 0 || board[tx,ty] != Koma.KOMA_EMPTY)
                    {
                        break;
                    }
                    tx += dirs[d];
                    ty += dirs[d+1]*forward;
                }
            }
        }
        return num;
    }

    private bool Attacked (int x, int y, bool byGote)
    {
        for(int i=0; i<5; i++)
        {
            for(int j=0; j<5; j++)
            {
                if(board[i,j] != Koma.KOMA_EMPTY && IsGote(board[i,j]) == byGote && Contains(new Coord(x, y), Reach(i, j, reach), reach))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool InCheck (bool gote)
    {
        Koma king = gote ? Koma.KOMA_KING | Koma.GOTE : Koma.KOMA_KING;
        for(int i=0; i<5; i++)
        {
            for(int j=0; j<5; j++)
            {
                if(board[i,j] == king)
                {
                    return Attacked(i, j, !gote);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Puts piece on c2 (taking it off c1 when c1 is on the board), reports whether the mover's
    /// king is then safe, and puts the board back.
    /// </summary>
    private bool KeepsKingSafe (Coord c1, Coord c2, Koma piece)
    {
        Koma taken = board[c2.x,c2.y];
        board[c2.x,c2.y] = piece;
        if(OnBoard(c1))
        {
            board[c1.x,c1.y] = Koma.KOMA_EMPTY;
        }
        bool safe = !InCheck(IsGote(piece));
        board[c2.x,c2.y] = taken;
        if(OnBoard(c1))
        {
            board[c1.x,c1.y] = piece;
        }
        return safe;
    }

    private int Targets (Coord c, Coord[] list)
    {
        int num = 0;
        int n = Reach(c.x, c.y, list);
        for(int i=0; i<n; i++)
        {
            if(KeepsKingSafe(c, list[i], board[c.x,c.y]))
            {
                list[num++] = list[i];
            }
        }
        return num;
    }

    private int DropTargets (Koma kind, Coord[] list)
    {
        int player = sente ? 0 : 1;
        int num = 0;
        if(kind <= Koma.KOMA_EMPTY || kind > Koma.KOMA_DRAGON || prisoners[player, (int)kind] == 0)
        {
            return 0;
        }
        Koma piece = sente ? kind : kind | Koma.GOTE;
        bool pawn = kind == Koma.KOMA_PAWN;
        for(int x=0; x<5; x++)
        {
            bool pawnInFile = false;
            for(int y=0; y<5; y++)
            {
                pawnInFile |= board[x,y] == piece;
            }
            for(int y=0; y<5; y++)
            {
                Coord c = new Coord(x, y);
                if(board[x,y] == Koma.KOMA_EMPTY && !(pawn && (pawnInFile || y == (sente ? 0 : 4)))
                    && KeepsKingSafe(Coord.NULL, c, piece) && !(pawn && DropMates(c, piece)))
                {
                    list[num++] = c;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Whether the pawn dropped on c checks the other king and leaves that side without a legal move.
    /// </summary>
    private bool DropMates (Coord c, Koma pawn)
    {
        int ahead = c.y + (sente ? -1 : 1);
        if(ahead < 0 || ahead > 4 || board[c.x,ahead] != (sente ? Koma.KOMA_KING | Koma.GOTE : Koma.KOMA_KING))
        {
            return false;
        }
        ShogiGame after = new ShogiGame(this);
        after.board[c.x,c.y] = pawn;
        after.sente = !sente;
        return after.IsGameOver();
    }
}
