/*
 * Tracks whose turn it is and how the game is played, as two humans, against the engine, or as an
 * analysis board, and drives turn changes, undo, board orientation and end-of-game detection.
 * After a move, SwitchTurn records it in PGN, hands over to PVP or PVE, advances the move clock
 * and declares a draw once the half-move clock reaches 100. PVP and PVE swap the side to move,
 * reset en passant, test for mate and send positions to the StockFish process as text commands.
 * IsCheckMate asks MoveManager, piece by piece, whether a legal move exists. Start finds the other
 * components by name, initialises the move classes and launches the engine.
 */
using System.Collections;
using System.IO;
using Assets.Scripts;
using UnityEngine;

public class GameState : MonoBehaviour
{
    /// <summary>
    /// currentPlayer and isWhiteTurn are separate fields; GetCurrentPlayer derives its answer from
    /// isWhiteTurn alone.
    /// </summary>
    public int currentPlayer = Constant.WHITE;
    public int humanPlayerColor = Constant.WHITE;
    public int aiPlayerColor = Constant.BLACK;
    /// <summary>
    /// Path under Application.dataPath; if the file is absent, StockFish creation fails. It is
    /// read when the engine starts, since Unity refuses dataPath in a component's constructor.
    /// </summary>
    private string stockFishPath => Path.Combine(Application.dataPath, "StockFish/stockfish-windows-x86-64-sse41-popcnt.exe");
    public bool isGameOver;
    public bool isWhiteTurn = true;
    public bool keepWhitePerspective = true;
    public bool isThereAnyActiveGame;
    public bool pausing;
    public Board board;
    public bool isAnalysisBoard = false;
    /// <summary>
    /// Private; GetIsAgainstAI and GetAgainstAI both return it, and SetAgainstAI, NewGame and
    /// NewGameAgainstAI set it.
    /// </summary>
    private bool isAgainstAI;
    /// <summary>
    /// Used as the engine's search depth for its opening move in NewGameAgainstAI, and stored in
    /// saved games; PVE and FindEvaluationValue send their own fixed depths.
    /// </summary>
    public int stockFishDepth = 5;
    public ChessEngine chessEngine;
    public StockFish stockFish;
    public MoveManager moveManager;
    public GameOverPanel gameOverPanel;
    public GameObject board_normal;
    public GameObject board_flipped;
    public UtilsPanel utilsPanel;

    public bool GetIsAgainstAI()
    {
        return isAgainstAI;
    }

    /// <summary>
    /// Copies of the four turn fields, taken by SaveCurrentState together with the board's own
    /// snapshot.
    /// </summary>
    private int _currentPlayer = Constant.WHITE;
    private int _humanPlayerColor = Constant.WHITE;
    private int _aiPlayerColor = Constant.BLACK;
    private bool _isWhiteTurn = true;
    public void SaveCurrentState()
    {
        _currentPlayer = currentPlayer;
        _humanPlayerColor = humanPlayerColor;
        _aiPlayerColor = aiPlayerColor;
        _isWhiteTurn = isWhiteTurn;
        board.SaveCurrentGameState();
    }
    public void SetSkillLevel(int level)
    {
        // Sends a UCI setoption command, so stockFish must already be started.
        stockFish.SendCommand($"setoption name Skill Level value {level}");
    }

    public void StartStockFish()
    {
        // stockFishPath is evaluated here, at launch, and the engine is then sent uci and isready,
        // the UCI start-up exchange.
        stockFish = new StockFish(stockFishPath, this);
        if (stockFish == null)
        {
            Debug.Log("StockFish not found");
            return;
        }
        stockFish.SendCommand("uci");
        stockFish.SendCommand("isready");
    }


    public bool isEvaluationCommand = false;
    /// <summary>
    /// FindEvaluationValue sets isEvaluationCommand before its search; nothing in this class sets
    /// isFindBestMoveCommand.
    /// </summary>
    public bool isFindBestMoveCommand = false;

    public void NewGameAgainstAI(int humanPlayerColor = Constant.WHITE)
    {
        isGameOver = false;
        isAgainstAI = true;
        this.humanPlayerColor = humanPlayerColor;
        // The AI always takes the other colour; when the human is black, the engine is asked for
        // its move as soon as the board is set up.
        aiPlayerColor = humanPlayerColor == Constant.WHITE ? Constant.BLACK : Constant.WHITE;
        currentPlayer = humanPlayerColor;
        isWhiteTurn = true;
        isThereAnyActiveGame = true;
        board.NewGame();
        if (humanPlayerColor == Constant.BLACK)
        {
            stockFish.SendCommand("position fen " + board.BoardToFENString(true));
            stockFish.SendCommand("go depth " + stockFishDepth);
        }
    }

    public void NewGame()
    {
        isThereAnyActiveGame = true;
        isGameOver = false;
        isAgainstAI = false;
        isWhiteTurn = true;
        board.NewGame();
    }

    public void Reset()
    {
        // Restarts in the same mode, and afterwards the unflipped board graphic is shown in every
        // mode.
        if (!isAgainstAI)
        {
            NewGame();
            if (isAnalysisBoard)
            {
                FindEvaluationValue();
            }
        }
        else
        {
            NewGameAgainstAI(humanPlayerColor);
        }
        board_normal.SetActive(true);
        board_flipped.SetActive(false);
    }

    public int GetCurrentPlayer()
    {
        return isWhiteTurn ? Constant.WHITE : Constant.BLACK;
    }

    public void FlipBoardGraphically()
    {

        // Shows exactly one of the two board graphics, matching board.isBoardFlipped.
        if (board.isBoardFlipped)
        {
            board_normal.SetActive(false);
            board_flipped.SetActive(true);
        }
        else
        {
            board_normal.SetActive(true);
            board_flipped.SetActive(false);
        }
    }


    public void FindEvaluationValue()
    {
        // Asks the engine for a depth-10 search of the current position, with isEvaluationCommand
        // raised first.
        isEvaluationCommand = true;
        stockFish.SendCommand("position fen " + board.BoardToFENString(false));
        stockFish.SendCommand("go depth 10");
    }

    public void PVP()
    {
        // FlipBoard(true) both flips and unflips in PerspectiveManager, so outside analysis mode
        // the board turns after each move; an analysis board keeps its orientation.
        if (!isAnalysisBoard)
        {
            board.FlipBoard(true);
            FlipBoardGraphically();
        }

        if (isWhiteTurn)
        {
            currentPlayer = Constant.BLACK;
            // ResetEnpassant is given the colour about to move, before the mate test.
            board.enpasantHandler.ResetEnpassant(Constant.BLACK);
        }
        else
        {
            currentPlayer = Constant.WHITE;
            board.enpasantHandler.ResetEnpassant(Constant.WHITE);
        }
        isWhiteTurn = !isWhiteTurn;

        // If the new side has no legal move, the turn ends here without an evaluation request.
        if (IsCheckMate(currentPlayer))
        {
            isGameOver = true;
            return;
        }

        FindEvaluationValue();
    }

    public void PrintEvaluationValue()
    {
        int value = chessEngine.Evaluate();
        Debug.Log(currentPlayer + " evaluation value: " + value);
    }

    public void PVE()
    {
        // isWhiteTurn flips first, and the branch is then chosen by currentPlayer, not by
        // isWhiteTurn.
        isWhiteTurn = !isWhiteTurn;
        if (currentPlayer == humanPlayerColor)
        {
            currentPlayer = aiPlayerColor;
            board.enpasantHandler.ResetEnpassant(aiPlayerColor);
            if (IsCheckMate(currentPlayer))
            {
                isGameOver = true;
                return;
            }
            // The engine gets the position only after the mate test, so no search is started once
            // the game is over.
            stockFish.SendCommand("position fen " + board.BoardToFENString(false));

            if (aiPlayerColor == Constant.WHITE && board.isBoardFlipped)
            {
                board.FlipBoard(false);
            }
            stockFish.SendCommand("go depth 5");
        }
        else
        {
            currentPlayer = humanPlayerColor;
            board.enpasantHandler.ResetEnpassant(humanPlayerColor);
            // A black human gets the board turned to their side when their turn comes.
            if (humanPlayerColor == Constant.BLACK && !board.isBoardFlipped)
            {
                board.FlipBoard(true);
            }
            if (IsCheckMate(currentPlayer))
            {
                isGameOver = true;
            }
        }
        FlipBoardGraphically();
    }

    public void PerspectiveManager()
    {
        // Brings the board to the wanted orientation with at most one FlipBoard call: an analysis
        // board follows keepWhitePerspective, an AI game follows the human's colour, and a
        // two-player game follows the side to move.
        if (isAnalysisBoard)
        {
            // keep white perspective
            if (keepWhitePerspective && board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
            //keep black perspective
            if (!keepWhitePerspective && !board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
            return;
        }
        else if (isAgainstAI)
        {
            if (humanPlayerColor == Constant.WHITE && board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
            if (humanPlayerColor == Constant.BLACK && !board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
            return;
        }
        else
        {
            if (currentPlayer == Constant.WHITE && board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
            if (currentPlayer == Constant.BLACK && !board.isBoardFlipped)
            {
                board.FlipBoard(true);
                return;
            }
        }
    }

    public void Undo()
    {
        // In a two-player game one half-move is taken back, and currentPlayer flips only if a
        // saved state existed. Against the AI, two half-moves are undone so the same side is to
        // move again, and fewer than two saved states refuses the undo.
        if (!isAgainstAI)
        {
            board.RemoveLastMoveFromPGN();
            Debug.Log("PGN: " + board.PGN);
            if (board.miniBoardStates.Count > 0)
            {
                currentPlayer = currentPlayer == Constant.WHITE ? Constant.BLACK : Constant.WHITE;
            }
            board.UnmakeMiniMove();

            if (isAnalysisBoard)
            {
                FindEvaluationValue();
            }
            board.MoveManager.Delete();
        }
        else if (board.miniBoardStates.Count < 2)
        {
            Debug.Log("No move to undo");
        }
        else
        {
            board.UnmakeMiniMove();
            board.UnmakeMiniMove();
            board.RemoveLastMoveFromPGN();
            board.RemoveLastMoveFromPGN();
            board.MoveManager.Delete();

        }
        // Orientation and the mate flag are recomputed after every undo, including a refused one.
        PerspectiveManager();
        FlipBoardGraphically();
        IsCheckMate(currentPlayer);
    }

    public void SwitchTurn(int moveType = -1, Position from = null, Position to = null, Chesspiece chesspiece = null, char promoteType = ' ')
    {
        // The move goes into PGN only when a move type and both squares are given, so the defaults
        // switch the turn with no PGN entry.
        if (moveType != -1 && from != null && to != null)
        {
            board.MoveToPGN(moveType, from, to, chesspiece, promoteType);
        }
        if (!isAgainstAI)
        {
            PVP();
        }
        else
        {
            PVE();
        }
        // Passes true when isWhiteTurn is now false, that is, right after white's move.
        board.UpdateFullMoveClock(!isWhiteTurn);
        // A half-move clock of 100 is fifty moves by each side without a reset, which is declared
        // a draw here.
        if (board.halfMoveClock >= 100)
        {
            Debug.Log("Stalemate");
            isGameOver = true;
            gameOverPanel.SetGameOver("Stalemate", "The game is a draw");
        }
        Debug.Log("PGN: " + board.PGN);

    }

    public bool IsCheckMate(int player)
    {
        // Any legal move means the game goes on. With none, being in check decides mate against
        // stalemate, and the result is written into isGameOver, so a call also clears that flag
        // when a move exists.
        bool isEnded = false;
        // Colour names for the game-over text: the player asked about, and the opponent.
        string playerColorName = player == Constant.WHITE ? "Trắng" : "Đen";
        string opponentColorName = player == Constant.WHITE ? "Đen" : "Trắng";
        bool playerIsInCheck = false;
        bool isCheck = false;
        // An exception is only logged and leaves isEnded false, so the game is treated as still
        // running.
        try
        {
            playerIsInCheck = board.IsInCheck(player);
            if (playerIsInCheck)
            {
                if (!AskForAnyLegalMove(player))
                {
                    Debug.Log("Player: " + player + " is checkmated");
                    isEnded = true;
                    isCheck = true;
                    gameOverPanel.SetGameOver($"{opponentColorName} thắng!!!", $"{playerColorName} bị chiếu bí");
                }
            }
            if (!playerIsInCheck)
            {
                if (!AskForAnyLegalMove(player))
                {
                    Debug.Log("Stalemated");
                    isEnded = true;
                    gameOverPanel.SetGameOver("Hòa cờ", "The game is a draw");
                }
            }

            // This runs whether or not the game ended; isCheck is true only for mate.
            board.AddCheckToPGN(playerIsInCheck, isCheck);
        }
        catch (System.Exception e)
        {
            Debug.Log("IsCheckMate Exception: " + e.Message);
        }


        isGameOver = isEnded;
        return isEnded;
    }

    public void CopyHashTable(Hashtable source, Hashtable copyTable)
    {
        // copyTable is cleared first, so it ends up holding exactly the entries of source.
        copyTable.Clear();
        foreach (DictionaryEntry entry in source)
        {
            copyTable.Add(entry.Key, entry.Value);
        }
    }
    public bool AskForAnyLegalMove(int player)
    {
        bool isLegalMove = false;
        // The loop runs over a copy, so it stays valid even if checking legal moves changes the
        // board's table; enumerating a Hashtable while it changes throws.
        Hashtable piecesCopy = new();
        // The search stops at the first piece with a legal move; a colour other than WHITE or
        // BLACK finds none and returns false.
        if (player == Constant.WHITE)
        {
            CopyHashTable(board.whitePiece, piecesCopy);
            foreach (DictionaryEntry entry in piecesCopy)
            {
                Chesspiece chesspiece = (Chesspiece)entry.Value;
                if (moveManager.IsThereAnyLegalMove(chesspiece).Count > 0)
                {
                    isLegalMove = true;
                    break;
                }
            }
        }
        else if (player == Constant.BLACK)
        {
            CopyHashTable(board.blackPiece, piecesCopy);
            foreach (DictionaryEntry entry in piecesCopy)
            {
                Chesspiece chesspiece = (Chesspiece)entry.Value;
                if (moveManager.IsThereAnyLegalMove(chesspiece).Count > 0)
                {
                    isLegalMove = true;
                    break;
                }
            }
        }
        return isLegalMove;
    }

    public void SetAgainstAI(bool againstAI)
    {
        isAgainstAI = againstAI;
    }
    public bool GetAgainstAI()
    {
        return isAgainstAI;
    }


    // Start is called before the first frame update
    void Start()
    {
        // Every lookup is by object name; a missing component is only logged, and later calls
        // through that null field throw.
        board = GameObject.Find("Game").GetComponent<Board>();
        chessEngine = GameObject.Find("Game").GetComponent<ChessEngine>();
        moveManager = GameObject.Find("Game").GetComponent<MoveManager>();
        gameOverPanel = GameObject.Find("PanelScripts").GetComponent<GameOverPanel>();
        utilsPanel = GameObject.Find("PanelScripts").GetComponent<UtilsPanel>();
        if (utilsPanel == null)
        {
            Debug.Log("UtilsPanel not found");
        }
        if (gameOverPanel == null)
        {
            Debug.Log("GameOverPanel not found");
        }
        if (moveManager == null)
        {
            Debug.Log("MoveManager not found");
        }
        if (board == null)
        {
            Debug.Log("Board not found");
        }
        if (chessEngine == null)
        {
            Debug.Log("ChessEngine not found");
        }
        // This runs only if SetAgainstAI(true) was called before Start, since isAgainstAI starts
        // false.
        if (isAgainstAI && humanPlayerColor == Constant.BLACK)
        {
            board.FlipBoard(true);
        }
        // The move classes are given this GameState and the Board here, before the engine is
        // launched.
        BishopMove.Initialize(this, board);
        KingMove.Initialize(this, board);
        KnightMove.Initialize(this, board);
        PawnMove.Initialize(this, board);
        QueenMove.Initialize(this, board);
        RookMove.Initialize(this, board);
        StartStockFish();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
