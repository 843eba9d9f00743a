/*
 * UI button callbacks for file loading and saving, starting and undoing games, closing the
 * game-over panel, and finishing a pawn promotion. For a promotion, PawnPromotionManager hands the
 * pawn to SetPawn and keeps the move's from, to and type. Each piece button promotes the pawn,
 * passes those stored values and a piece letter to GameState.SwitchTurn, and closes the panel.
 * Start looks up its collaborators on the "Game" and "PanelScripts" objects and creates its own
 * FileHandler.
 */
using System;
using Assets.Scripts;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class ButtonHandler : MonoBehaviour
{
    public FileHandler fileHandler;
    public PawnPromotionManager pawnPromotionManager;
    public GameOverPanel gameOverPanel;
    public GameState gameState;

    /// <summary>
    /// Set through SetPawn by PawnPromotionManager; while it is null, the four promotion buttons do
    /// nothing.
    /// </summary>
    private Chesspiece pawn;

    public async void LoadGameState_BTN()
    {
        // The game is paused while the file dialog is open, and both branches unpause it after the
        // await returns.
        gameState.pausing = true;
        string path = await fileHandler.OpenLoadBrowser();
        if(!string.IsNullOrEmpty(path))
        {
            fileHandler.LoadGameState(path);
            gameState.pausing = false;
        }
        else
        {
            Debug.Log("Path is null or empty");
            gameState.pausing = false;
        }

    }
    
    public async void SaveGameState_BTN()
    {

        // Unlike loading, saving does not change the pausing flag.
        string path = await fileHandler.OpenSaveBrowser();
        if(!string.IsNullOrEmpty(path))
        {
            fileHandler.SaveGameState(path);
        }
    }
    
    public void GameOverPanel_Close_BTN()
    {
    
            gameOverPanel.gOverPanel.SetActive(false);
    }

    public void PlayWithAiButtonPressed()
    {
        
        // This path keeps whatever engine depth was last set.
        gameState.NewGameAgainstAI(Player.WHITE);
    }
    
    public void SaveButtonPressed()
    {
        // With no active game, nothing is saved and no dialog opens.
        if (!gameState.isThereAnyActiveGame)
            return;
        
        string fenString = gameState.board.BoardToFENString(true);
        // Uses the OpenSaveBrowser overload that receives the board's FEN text directly, instead
        // of the path-based save above.
        fileHandler.OpenSaveBrowser(fenString);

    }
    
    public void LoadButtonPressed()
    {
        fileHandler.OpenFileBrowser();
    }

    public void StartButtonPressed()
    {
        gameState.NewGame();
    }

    public void UndoButtonPressed()
    {
        gameState.Undo();
    }

    /// <summary>
    /// Each promotion button first swaps the pawn's piece type, then reports the move with its
    /// letter to GameState.
    /// </summary>
    public void QueenPressed()
    {
        if(pawn != null)
        {
            pawn.PawnPromotion(pawn, Piece.QUEEN, true);
            gameState.SwitchTurn(pawnPromotionManager.moveType, pawnPromotionManager.from, pawnPromotionManager.to, pawn, 'Q');
            Debug.Log("Queen pressed");
            pawnPromotionManager.ClosePawnPromotionPanel();
        }
    }

    public void KnightPressed()
    {
        if(pawn != null)
        {
            // The knight uses 'N' because 'K' is the king in algebraic notation.
            pawn.PawnPromotion(pawn, Piece.KNIGHT, true);
            gameState.SwitchTurn(pawnPromotionManager.moveType, pawnPromotionManager.from, pawnPromotionManager.to, pawn, 'N');
            Debug.Log("Knight pressed");
            pawnPromotionManager.ClosePawnPromotionPanel();
        }
    }

    public void BishopPressed()
    {
        if(pawn != null)
        {
            pawn.PawnPromotion(pawn, Piece.BISHOP, true);
            gameState.SwitchTurn(pawnPromotionManager.moveType, pawnPromotionManager.from, pawnPromotionManager.to, pawn, 'B');
            Debug.Log("Bishop pressed");
            pawnPromotionManager.ClosePawnPromotionPanel();
        }
    }

    public void RookPressed()
    {
        if(pawn != null)
        {
            pawn.PawnPromotion(pawn, Piece.ROOK, true);
            gameState.SwitchTurn(pawnPromotionManager.moveType, pawnPromotionManager.from, pawnPromotionManager.to, pawn, 'R');
            Debug.Log("Rook pressed");
            pawnPromotionManager.ClosePawnPromotionPanel();
        }
    }

    public void SetPawn(Chesspiece pawn)
    {
        this.pawn = pawn;
    }
    
    public Chesspiece GetPawn()
    {
        return pawn;
    }
        
    // Start is called before the first frame update
    void Start()
    {
        pawnPromotionManager = GameObject.Find("Game").GetComponent<PawnPromotionManager>();
        gameOverPanel = GameObject.Find("PanelScripts").GetComponent<GameOverPanel>();
        gameState = GameObject.Find("Game").GetComponent<GameState>();
        // FileHandler is created with new rather than found as a component, and is given the
        // ErrorPanel from "PanelScripts" immediately afterwards.
        fileHandler = new FileHandler();
        fileHandler.errorPanel = GameObject.Find("PanelScripts").GetComponent<ErrorPanel>();

        // These checks only log; Start continues, and the null fields would still be used later.
        if(gameOverPanel == null)
        {
            Debug.LogError("GameOverPanel is null");
        }
        if(pawnPromotionManager == null)
        {
            Debug.LogError("PawnPromotionManager is null");
        }
        if(gameState == null)
        {
            Debug.LogError("GameState is null");
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
