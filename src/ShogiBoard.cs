/*
 * Shows a ShogiGame as 3D models and turns mouse clicks into its moves and drops. Start creates
 * the game, subscribes to GameChanged, spawns models for the position and gives gote an AI when
 * Main asks for one. Each Update maps the mouse's hit on the y=0 plane to a board square or
 * komadai slot. It then handles the end of the game, camera orbit, the two-click move protocol and
 * AI polling. The model arrays follow the game only through OnGameChanged, which animates each
 * reported change and shifts them to match.
 */
using UnityEngine;

public class ShogiBoard : MonoBehaviour
{
    private const int KOMADAI_SIZE = 5;     // size of the prisoner list
    
    public Transform king;
    public Transform pawn;
    public Transform gold;
    public Transform silver;
    public Transform bishop;
    public Transform rook;
    public Transform test;
    public Transform cameraPivot;
    public Transform possibleMove;
    
    private System.Collections.Generic.List<Transform> possibleMoves;

    private Transform[,] board;
    /// <summary>
    /// Per player (0 sente, 1 gote), these are the captured-piece models in slot order, grouped by
    /// ascending kind with no gaps, as GetKomaFromPos assumes.
    /// </summary>
    private Transform[][] prisoners;
    
    public Transform win;
    public Transform lose;
    
    private ShogiGame game;
    
    private Plane boardPlane;
    
    /// <summary>
    /// True when nothing is selected; otherwise moveDrop tells whether the selection is the board
    /// piece at firstClickCoord or the komadai slot firstClickPos.
    /// </summary>
    private bool moveFirstClick;
    private bool moveDrop;
    private Coord firstClickCoord;
    /// <summary>
    /// Kept so that WantPromo can finish the move after the promotion menu answers.
    /// </summary>
    private Coord secondClickCoord;
    private int firstClickPos;
    
    public float mouseSpeed = 1;
    public float mouseMaxV = 30;
    
    private bool orbitMouse;
    private float orbitH;
    private float orbitV;
    
    /// <summary>
    /// Null means a human plays that side; only playerTwoAI is ever set.
    /// </summary>
    private IShogiAI playerOneAI;
    private IShogiAI playerTwoAI;
    
    private Main main;
    private InGameMenu gameMenu;
    
    /// <summary>
    /// end makes the game-over handling run once; exitTimer then counts down to the return to the
    /// menu.
    /// </summary>
    private bool end;
    private float exitTimer;
    
    
    public AudioSource audioSource;
    public AudioClip soundPlay;
    public AudioClip soundLightBeep;
    public AudioClip soundBeep;

    void Start ()
    {
        // When no object tagged main exists, main stays null and both sides are human.
        main = null;
        GameObject mainO = GameObject.FindWithTag("main");
        if(mainO != null)
        {
            main = mainO.GetComponent<Main>();
        }
    
        gameMenu = GameObject.FindWithTag("gamemenu").GetComponent<InGameMenu>();
        
        board = new Transform[5,5];
        prisoners = new Transform[2][];
        prisoners[0] = new Transform[11];
        prisoners[1] = new Transform[11];
        game = new ShogiGame();
        game.GameChanged += OnGameChanged;
        
        boardPlane = new Plane(Vector3.up, Vector3.zero);
        
        possibleMoves = new System.Collections.Generic.List<Transform>();
        
        SetupBoard();
        
        moveFirstClick = true;
        
        orbitMouse = false;
        orbitH = 0.0f;
        orbitV = mouseMaxV/2.0f;
        
        playerOneAI = null;
        playerTwoAI = null;
        
        if(main && main.vsComputer)
        {
            switch(main.computerLevel)
            {
            case 0: playerTwoAI = new ShogiDummy(); break;
            case 1: playerTwoAI = new ShogiMinimax(2); break;
            case 2: playerTwoAI = new ShogiMinimax(4); break;
            }
        }
        
        end = false;
        exitTimer = 0;
    }
    
    void Update ()
    {
        Ray clickRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        float distance;
        boardPlane.Raycast(clickRay, out distance);
        Vector3 clickCoord = clickRay.GetPoint(distance);
        
        Coord coord = GetBoardCoordinate(clickCoord.x, clickCoord.z);
        int player = game.IsSentesTurn()?0:1;
        // Looked up only for the side to move, so a click on the other side's komadai yields -1.
        int prisonerPos = GetPrisonerPos(player, coord);
        IShogiAI currentAI = game.IsSentesTurn() ? playerOneAI : playerTwoAI;
        bool isMenuOpen = gameMenu.menu != InGameMenu.GameMenu.NONE;
        // Selection and moves happen only when a human is to move, the game is running and no menu
        // is open.
        bool isPlayerTurn = (currentAI==null) && !game.IsGameOver() && !isMenuOpen;

        // Winner is 0 for a sente win and 1 for gote. Sente is always human, so a sente win shows
        // the win panel; a gote win shows it between humans and shows the lose panel against the
        // computer.
        if(!end && game.IsGameOver())
        {
            if(game.Winner() == 0)
            {
                if(playerOneAI == null)
                {
                    this.YouWin();
                }
                else
                {
                    this.YouLose();
                }
            }
            
            if(game.Winner() == 1)
            {
                if(playerTwoAI == null)
                {
                    this.YouWin();
                }
                else
                {
                    this.YouLose();
                }
            }
            
            // Three seconds for the result panel before the menu scene loads.
            exitTimer = 3;
            end = true;
        }
        
        if(exitTimer >0 )
        {
            exitTimer-=Time.deltaTime;
            if(exitTimer<=0)
            {
                Application.LoadLevel("menu");
            }
        }

        
        if(Input.GetMouseButtonUp(0) || isMenuOpen)
        {
            orbitMouse = false;
        }

        if(!isMenuOpen && orbitMouse)
        {
            orbitH+=  Input.GetAxis ("Mouse X")*mouseSpeed;
            orbitV+=  Input.GetAxis ("Mouse Y")*mouseSpeed;
            orbitV = Mathf.Clamp(orbitV, 0, mouseMaxV);
        }
        cameraPivot.rotation = Quaternion.Euler(orbitV, orbitH, 0);


        // if the user clicked...
        if(Input.GetMouseButtonDown(0))
        {
            // ... on a board piece
            if(game.OnBoard(coord))
            {
                if(isPlayerTurn)
                {
                    // ...and its a playable piece
                    if(game.IsPlayable(coord))
                    {
                        // remember that as the first one
                        moveFirstClick = false;
                        moveDrop = false;
                        firstClickCoord = coord;
                    }
                    // ... and it's not a playable piece and first click was recorded
                    else if(!moveFirstClick)
                    {
                        secondClickCoord = coord;
                        // ... and a first click was recorded on a prisoner
                        if(moveDrop)
                        {
                            Koma k = GetKomaFromPos(player, firstClickPos);
                            game.Drop(k, coord);
                        }
                        // ..and a first click was recorded on a board piece
                        else
                        {
                            // can it be promoted?
                            if(game.CanMove(firstClickCoord, coord) && game.CanPromote(firstClickCoord, coord))
                            {
                                // The move waits in firstClickCoord and secondClickCoord for
                                // WantPromo; the open menu makes isPlayerTurn false, so no click
                                // changes them meanwhile. CanMove is tested first because
                                // CanPromote checks only the ranks.
                                gameMenu.menu = InGameMenu.GameMenu.PROMOTE;
                            }
                            else
                            {
                                game.Move(firstClickCoord, coord, true);
                            }
                        }
                        // Reset even after an illegal attempt, which Move and Drop ignore, so the
                        // player must select again.
                        moveFirstClick = true;
                    }
                }
            }
            // ...on a prisoner
            else if(prisonerPos>=0)
            {
                if(isPlayerTurn)
                {
                    moveFirstClick = false;
                    moveDrop = true;
                    firstClickPos = prisonerPos;
                }
            }
            else if(!isMenuOpen)
            {
                // Clicking empty space, or the komadai of the side not to move, starts an orbit
                // drag; a board click on the computer's turn does neither.
                orbitMouse = true;
            }
            
            // The leading NULL leaves the markers empty unless a selection fills the list. After a
            // completed move the turn has flipped, so the clicked square is no longer playable and
            // the markers clear.
            Coord[] possibles = new Coord[25];
            possibles[0] = Coord.NULL;
            
            
            if(isPlayerTurn)
            {
                if(game.IsPlayable(coord))
                {
                    game.GetPossibleMoves(coord, possibles);
                }
                else if(prisonerPos >= 0)
                {
                    Koma k = GetKomaFromPos(player, prisonerPos);
                    game.GetPossibleDrops(k, possibles);
                }
            }
            
            this.UpdatePossibleMoves(possibles);
        }

        // The AI is polled without blocking: StartThinking runs while no result is ready and the
        // AI is not thinking. Once IsDone reports a result, PlayMove plays it, promoting whenever
        // it may.
        if(currentAI != null && !game.IsGameOver() && !currentAI.IsThinking())
        {
            if(currentAI.IsDone())
            {
                ShogiMove m = currentAI.GetMove();
                Debug.Log("move: " + m.c1.x + "," + m.c1.y + " - " + m.c2.x + "," + m.c2.y);
                game.PlayMove(m);
            }
            else
            {
                currentAI.StartThinking(game);
            }
        }
        
        

        // The hover marker follows the mouse only on human turns, and it is hidden once the game
        // ends.
        if(isPlayerTurn)
        {
            if(game.OnBoard(coord))
            {
                test.position = GetWorldCoordinate(coord);
                test.gameObject.SetActiveRecursively(true);
            }
            else if(prisonerPos >= 0)
            {
                test.position = GetWorldCoordinatePrisoners(player, prisonerPos);
                test.gameObject.SetActiveRecursively(true);

            }
            else
            {
                test.gameObject.SetActiveRecursively(false);
            }
        }
        
        if(game.IsGameOver())
        {
            test.gameObject.SetActiveRecursively(false);
        }
    }
    
    private void ClearBoard()
    {
        for(int i=0; i<5; i++)
        {
            for(int j=0; j<5; j++)
            {
                Transform t = board[i,j];
                if(t != null)
                {
                    Destroy(t.gameObject);
                    board[i,j] = null;
                }
            }
        }
        
        for(int i=0; i<2; i++)
        {
            for(int j=0; j<11; j++)
            {
                Transform t = prisoners[i][j];
                if(t != null)
                {
                    Destroy(t.gameObject);
                    prisoners[i][j] = null;
                }
            }
        }
    }
    
    private void SetupBoard()
    {
        this.ClearBoard();

        for(int i=0; i<5; i++)
        {
            for(int j=0; j<5; j++)
            {
                if(game[i,j] != Koma.KOMA_EMPTY)
                {
                    Transform t = InstantiatePiece(game[i,j]);
                    t.position = GetWorldCoordinate(i,j);
                    t.rotation = Quaternion.Euler(0, (((game[i,j] & Koma.GOTE) != 0) ? 180:0), 0);
                    board[i,j] = t;
                    
                    // Pieces drop from y=8 with 0.1 s of delay per step of file plus rank: (0,0)
                    // starts at once and (4,4) starts 0.8 s later.
                    iTween.MoveFrom(t.gameObject, iTween.Hash("y", 8, "easeType", "easeOutBounce", "delay", 0.1*(i+j), "time", 0.6f));
                }
            }
        }
        
        for(int i=0; i<2; i++)
        {
            // pos counts slots across all kinds, so each kind's pieces follow those of lower
            // kinds, which is the grouping GetKomaFromPos and OnGameChanged expect.
            int pos = 0;
            for(int j=0; j<11; j++)
            {
                int num = game.GetPrisoners(i, j);
                for(int l=0; l<num; l++)
                {
                    Transform t = InstantiatePiece((Koma)j);
                    t.position = GetWorldCoordinatePrisoners(i, pos);
                    t.rotation = Quaternion.Euler(0, ((i!=0)?180:0), 0);
                    prisoners[i][pos] = t;
                    iTween.MoveFrom(t.gameObject, iTween.Hash("y", 10, "easeType", "easeOutBounce", "delay", 0.1*(i+j), "time", 0.6f));
                    pos++;
                }
            }
        }
    }
    
    private Transform InstantiatePiece(Koma type)
    {
        // The GOTE bit is masked off first so both sides share the models; a promoted piece
        // reuses the model of its base piece.
        type = type & ~Koma.GOTE;
        switch(type)
        {
        case Koma.KOMA_KING:        return Instantiate(king) as Transform;
        case Koma.KOMA_PAWN:        
        case Koma.KOMA_TOKIN:       return Instantiate(pawn) as Transform;
        case Koma.KOMA_GOLD:        return Instantiate(gold) as Transform;
        case Koma.KOMA_SILVER:      
        case Koma.KOMA_SILVER_NARU: return Instantiate(silver) as Transform;
        case Koma.KOMA_BISHOP:      
        case Koma.KOMA_HORSE:       return Instantiate(bishop) as Transform;
        case Koma.KOMA_ROOK:        
        case Koma.KOMA_DRAGON:      return Instantiate(rook) as Transform;
        default: return null;
        }
    }

    
    /// <summary>
    /// Komadai slots share the board's grid but sit outside it, five per column: sente's at files
    /// -2 to -4, and gote's at 6 to 8 with ranks reversed. Slot 6 is (-3,1) for sente and (7,3) for
    /// gote.
    /// </summary>
    private Coord GetCoordinatePrisoners(int player, int pos)
    {
        int X = pos/5;
        int Y = pos%5;
        if(player == 0)
        {
            return new Coord(-2-X, Y);
        }
        else
        {
            return new Coord(X+5+1, 5-Y-1);
        }
    }
    /// <summary>
    /// This inverts GetCoordinatePrisoners and returns -1 for a square with no piece in it, a row
    /// outside 0..4 or a slot outside 0..10.
    /// </summary>
    private int GetPrisonerPos(int player, Coord c)
    {
        int pos;
        if(player == 0)
        {
            pos = (-2-c.x)*5+(c.y);
        }
        else
        {
            pos = (c.x-5-1)*5 - (c.y)+5-1;
        
        }
        
        // The rank check stops wrap-around: sente (-2,5) would give pos 5, which is the slot of
        // (-3,0).
        if(pos>=0 && pos<11 && c.y>=0 && c.y<5 && prisoners[player][pos] != null)
            return pos;
        else
            return -1;
    }
    
    /// <summary>
    /// Walks the kinds in ascending order, subtracting counts until pos falls inside a group.
    /// Holding two pawns and a gold, slot 2 passes the pawns (pos 2, then 0) and returns gold. Past
    /// the last prisoner it logs an error and returns -1 cast to Koma.
    /// </summary>
    private Koma GetKomaFromPos(int player, int pos)
    {
        for (int i=0; i<11; i++)
        {
            if(game.GetPrisoners(player, i)>pos)
                return (Koma)i;
            pos-=game.GetPrisoners(player, i);
        }
        Debug.LogError("GetKomaFromPos(), can't find the koma!!!!!");
        return (Koma)(-1);
    }
    
    private Vector3 GetWorldCoordinatePrisoners(int player, int pos)
    {
        return GetWorldCoordinate(GetCoordinatePrisoners(player, pos));
    }
    
    /// <summary>
    /// One world unit per square, centered on the origin, with file 0 at x = 2 and rank 0 at z = 2.
    /// </summary>
    private Vector3 GetWorldCoordinate(int x, int y)
    {
        return new Vector3(2-x, 0, 2-y);
    }
    
    private Vector3 GetWorldCoordinate(Coord c)
    {
        return new Vector3(2-c.x, 0, 2-c.y);
    }
    
    /// <summary>
    /// Inverse of GetWorldCoordinate, rounding to the nearest square: world x 1.4 gives Floor(1.9)
    /// = 1, which is file 1; x -0.6 gives Floor(-0.1) = -1, which is file 3.
    /// </summary>
    private Coord GetBoardCoordinate (float x, float y)
    {
        return new Coord(2-(int)Mathf.Floor(x+0.5f), 2-(int)Mathf.Floor(y+0.5f));
    }

    /// <summary>
    /// Relies on ShogiGame.Move's firing order. CAPTURE comes before MOVE, so the captured model
    /// leaves board[c2] before the mover overwrites it; PROMOTION comes before MOVE, so the mover
    /// is still at c1. isSente is the side making the change, which also receives any capture.
    /// </summary>
    private void OnGameChanged(object sender, GameChangedEventArgs e)
    {
        switch(e.action)
        {
        case GameChangedEventArgs.Action.MOVE:
        {
            Transform pieceT = board[e.c1.x,e.c1.y];
            if(pieceT != null)
            {
                iTween.MoveTo(pieceT.gameObject, iTween.Hash("position", GetWorldCoordinate(e.c2), "easeType", "easeInOutCubic","time", 0.5f));
                board[e.c2.x, e.c2.y] = pieceT;
                board[e.c1.x, e.c1.y] = null;
            }
            audioSource.PlayOneShot(soundPlay);
        }
            break;
            
        case GameChangedEventArgs.Action.CAPTURE:
        {
            // c1 is the square taken and c2.y the unpromoted kind. The count already includes this
            // capture, so j is the last slot of the kind's group and later slots shift up one.
            // Holding a pawn and a gold, taking a pawn gives j = 1 and moves the gold to slot 2.
            Transform pieceT = board[e.c1.x,e.c1.y];
            if(pieceT != null)
            {
                board[e.c1.x,e.c1.y] = null;
            }
            int player = e.isSente ? 0 : 1;
            int pos = e.c2.y;
            int j = 0;
            for (int i=0; i<11; i++)
            {
                j+=game.GetPrisoners(player, i);
                if(i==pos)
                    break;
            }
            
            j--;
            
            for (int i=10; i>j; i--)
            {
                prisoners[player][i] = prisoners[player][i-1];
            }
            prisoners[player][j] = pieceT;
            
            // Re-animates the inserted and shifted models, turning each to face its owner and
            // turning its koma child back to the unpromoted side.
            for (int i=j; i<11; i++)
            {
                if(prisoners[player][i] == null)
                    break;
                iTween.MoveTo(prisoners[player][i].gameObject, iTween.Hash("position", GetWorldCoordinatePrisoners(player, i), "easeType", "easeInOutCubic","time", 0.5f));
                iTween.RotateTo(prisoners[player][i].gameObject, iTween.Hash("rotation", new Vector3(0, ((player!=0)?180:0), 0), "easeType", "easeInOutCubic","time", 0.5f));
                Transform komaT = prisoners[player][i].FindChild("koma");
                if(komaT)
                {
                    print(komaT.rotation);
                    iTween.RotateTo(komaT.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "islocal", true, "easeType", "easeInOutCubic","time", 0.5f));
                }
            }
        }
            break;
            
        case GameChangedEventArgs.Action.DROP:
        {
            int player = e.isSente ? 0 : 1;
            // DROP is fired before the count drops, so j is the last slot of the kind's group;
            // that model goes to the board and higher slots slide down. Holding two pawns and a
            // gold, dropping a pawn takes slot 1 and moves the gold from 2 to 1.
            int pos = e.c1.y;
            int j = 0;
            for (int i=0; i<11; i++)
            {
                j+=game.GetPrisoners(player, i);
                if(i==pos)
                    break;
            }
            
            j--;
            
            Transform pieceT = prisoners[player][j];
                
            board[e.c2.x,e.c2.y] = pieceT;
            iTween.MoveTo(pieceT.gameObject, iTween.Hash("position", GetWorldCoordinate(e.c2), "easeType", "easeInOutCubic","time", 0.5f));
            
            // KOMADAI_SIZE*2 is 10, the last index, so the loop reads up to slot 10, which is then
            // cleared.
            for (int i=j; i<KOMADAI_SIZE*2; i++)
            {
                prisoners[player][i] = prisoners[player][i+1];
            }
                
            prisoners[player][KOMADAI_SIZE*2] = null;
            
            for (int i=j; i<11; i++)
            {
                if(prisoners[player][i] == null)
                    break;
                iTween.MoveTo(prisoners[player][i].gameObject, iTween.Hash("position", GetWorldCoordinatePrisoners(player, i), "easeType", "easeInOutCubic","time", 0.5f));
            }
            audioSource.PlayOneShot(soundLightBeep);
        }
            break;
            
        case GameChangedEventArgs.Action.PROMOTION:
        {
            print("promotion");
            // The model is still at c1; its koma child turns to 180° about z, with a 5° tilt about
            // x, in local space.
            Transform pieceT = board[e.c1.x,e.c1.y];
            if(pieceT != null)
            {
                Transform komaT = pieceT.FindChild("koma");
                if(komaT)
                {
                    print(komaT.rotation);
                    iTween.RotateTo(komaT.gameObject, iTween.Hash("rotation", new Vector3(5, 0, 180), "islocal", true, "easeType", "easeInOutCubic","time", 0.5f));
                }
            }
            audioSource.PlayOneShot(soundBeep);
        }
            break;
        }
    }
    
    /// <summary>
    /// Stops at the first negative x, the Coord.NULL terminator; a full list of 25 has none and is
    /// read to its end.
    /// </summary>
    private void UpdatePossibleMoves (Coord[] coords) {
        foreach (Transform obj in possibleMoves)
        {
            Destroy(obj.gameObject);
        }
        possibleMoves.Clear();
        foreach (Coord coord in coords) {
            if(coord.x<0)
                break;
            Transform t = Instantiate(this.possibleMove, GetWorldCoordinate(coord), Quaternion.identity) as Transform;
            possibleMoves.Add(t);
        }
    }
    
    private void YouWin()
    {
        win.gameObject.active = true;
        iTween.MoveFrom(win.gameObject, iTween.Hash("y", -2, "easeType", "easeOutSine", "time", 0.6f));
    }
    
    private void YouLose()
    {
        lose.gameObject.active = true;
        iTween.MoveFrom(lose.gameObject, iTween.Hash("y", 2, "easeType", "easeOutSine", "time", 0.6f));
    }
    
    /// <summary>
    /// Called by InGameMenu's promotion buttons; Move rechecks legality and promotes a pawn even
    /// when wantIt is false.
    /// </summary>
    public void WantPromo (bool wantIt)
    {
        game.Move(firstClickCoord, secondClickCoord, wantIt);
    }
}
