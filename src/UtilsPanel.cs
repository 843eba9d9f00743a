/*
 * In-game utility actions: flipping the board, asking the engine for the best move, and setting
 * the evaluation text. FindBestMove fetches the board and engine from GameState on first use, sets
 * isFindBestMoveCommand, sends the UCI commands "position fen …" and "go depth 20", and disables
 * its button; nothing in this class re-enables the button.
 */
using System;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UtilsPanel : MonoBehaviour
{
    public GameObject utilsPanel;
    public GameObject moveSuggestion;
    public GameObject evaluation;
    public GameObject misc;
    public TextMeshProUGUI evaluationValue;
    public TextMeshProUGUI bestMoveValue;

    public Button findBestMove_BTN;
    public Button flipBoardBTN;
    
    private GameState gameState;
    private Board board;
    private StockFish stockFish;

    public void FlipBoard_BTN()
    {
        // The Board is fetched from "Game" on first use. Then the logical board is flipped, the
        // graphics are redrawn, and the perspective flag is toggled.
        if(board == null)
        {
            board = GameObject.Find("Game").GetComponent<Board>();
        }
        board.FlipBoard(true);
        gameState.FlipBoardGraphically();
        gameState.keepWhitePerspective = !gameState.keepWhitePerspective;
    }
    
    public void SetEvaluationValue(string value)
    {
        try
        {
            evaluationValue.text = value;
        }
        catch(Exception e)
        {
            Debug.Log("Error: " + e);
        }
    }

    public void FindBestMove()
    {
        if(board == null)
        {
            board = gameState.board;
            // A failed lookup is only logged; using the null reference inside the try below then
            // throws, and that exception is caught and logged as well.
            if(board == null)
            {
                Debug.LogError("Board is null");
            }
        }

        if(stockFish == null)
        {
            stockFish = gameState.stockFish;
            if(stockFish == null)
            {
                Debug.LogError("StockFish is null");
            }
        }

        try
        {
            // The flag is set before the commands are sent. "position fen" loads the current
            // board, and "go depth 20" asks for a search 20 plies deep.
            gameState.isFindBestMoveCommand = true;
            stockFish.SendCommand("position fen " + board.BoardToFENString(true));
            stockFish.SendCommand("go depth 20");
            findBestMove_BTN.interactable = false;
        }
        catch(Exception e)
        {
            Debug.Log("Error: " + e);
        }
    }
    

    // Start is called before the first frame update
    void Start()
    {
        // A missing GameState is only logged, and the buttons would then throw when used.
        gameState = GameObject.Find("Game").GetComponent<GameState>();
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
