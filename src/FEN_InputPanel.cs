using System;
using TMPro;
using UnityEngine;

public class FEN_InputPanel : MonoBehaviour
{
    public GameObject _FEN_InputPanel;
    public GameState gameState;
    public TMP_InputField fenInputField;

    private Board board;

    public void Load_BTN()
    {
        try
        {
            // The board is cached on first use, because gameState is only assigned in Start.
            if(board == null)
            {
                board = gameState.board;
            }

            string fen = fenInputField.text;
            // Empty input is ignored so the current board is not deleted for nothing.
            if(string.IsNullOrEmpty(fen))
            {
                return;
            }
            Debug.Log("FEN: " + fen.Trim());
        
            // The old pieces are removed before the new position is loaded; if parsing fails, the
            // position that was on the board is loaded again.
            string previousFen = board.BoardToFENString(false);
            board.DeleteBoard();
            if(!board.LoadPositionFromFEN(fen.Trim()))
            {
                board.DeleteBoard();
                board.LoadPositionFromFEN(previousFen);
            }
            // The checkmate test runs on the loaded position so a finished position is reported at
            // once.
            board.gameState.IsCheckMate(board.gameState.currentPlayer);
            board.gameState.FlipBoardGraphically();
        
            // In analysis, the view follows the side to move in the loaded FEN.
            if(board.gameState.isAnalysisBoard)
            {
                if(board.gameState.isWhiteTurn)
                {
                    board.gameState.keepWhitePerspective = true;
                }
                else
                {
                    board.gameState.keepWhitePerspective = false;
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        gameState = GameObject.Find("Game").GetComponent<GameState>();
        if(gameState == null)
        {
            Debug.LogError("FEN_InputPanel: GameState is null");
        }
        fenInputField.onSubmit.AddListener(OnSubmit);
    }

    private void OnSubmit(string text)
    {
        Load_BTN();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
