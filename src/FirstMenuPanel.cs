/*
 * Controls the first menu and the change into and out of the in-game panels for four entries: a
 * local game, an AI game, an analysis board, and Continue. Analysis sets isAnalysisBoard and shows
 * the evaluation, suggestion, misc and FEN input panels. Continue reads that flag to decide which
 * of these to show again, so each entry sets it: the local Start and the AI side buttons set it to
 * false. MainMenu_Back_BTN pauses the game and hides the in-game panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstMenuPanel : MonoBehaviour
{
    public GameObject firstMenuPanel;
    public GameObject loadFENButton;
    public GameObject aiDifficultyPanel;
    public GameObject utilsPanel;
    public GameObject MainMenuPanel;
    public GameObject FEN_InputPanel;
    public GameState gameState;

    public Button continueButton;

    public UtilsPanel utilsPanelScript;

    public void OnApplicationQuit()
    {
        Debug.Log("Quit");
    }
    
    public void QuitGame_BTN()
    {
        // The engine is told to quit before the application closes; in the Unity editor,
        // Application.Quit has no effect.
        gameState.stockFish.Quit();
        Application.Quit();
    }

    public void Analysis_BTN()
    {
        gameState.isAnalysisBoard = true;
        firstMenuPanel.SetActive(false);
        FEN_InputPanel.SetActive(true);
        utilsPanel.SetActive(true);
        MainMenuPanel.SetActive(true);
        utilsPanelScript.evaluation.SetActive(true);
        utilsPanelScript.moveSuggestion.SetActive(true);
        utilsPanelScript.misc.SetActive(true);
        loadFENButton.SetActive(true);
        gameState.pausing = false;
        // Analysis starts a fresh game, redraws the board orientation, sets skill level 20,
        // requests an evaluation, and then empties the best-move and evaluation texts.
        gameState.NewGame();
        gameState.FlipBoardGraphically();
        gameState.SetSkillLevel(20);
        gameState.FindEvaluationValue();
        gameState.utilsPanel.bestMoveValue.SetText("", true);
        gameState.utilsPanel.evaluationValue.SetText("", true);
        continueButton.interactable = true;
    }

    public void MainMenu_Back_BTN()
    {
        gameState.pausing = true;
        firstMenuPanel.SetActive(true);
        MainMenuPanel.SetActive(false);
        utilsPanel.SetActive(false);
        FEN_InputPanel.SetActive(false);
        utilsPanelScript.evaluation.SetActive(false);
        utilsPanelScript.moveSuggestion.SetActive(false);
        utilsPanelScript.misc.SetActive(false);
        loadFENButton.SetActive(false);
    }
    
    public void Continue_BTN()
    {
        gameState.pausing = false;
        firstMenuPanel.SetActive(false);
        MainMenuPanel.SetActive(true);
        utilsPanel.SetActive(true);
        // The analysis flag set by the last entry point decides which extra panels come back when
        // the player continues.
        if(gameState.isAnalysisBoard)
        {
            utilsPanelScript.evaluation.SetActive(true);
            utilsPanelScript.moveSuggestion.SetActive(true);
            utilsPanelScript.misc.SetActive(true);
            loadFENButton.SetActive(true);
            FEN_InputPanel.SetActive(true);
        }
        else
        {
            utilsPanelScript.evaluation.SetActive(false);
            utilsPanelScript.moveSuggestion.SetActive(false);
            loadFENButton.SetActive(false);
            FEN_InputPanel.SetActive(false);
        }
    }
    
    public void FirstMenu_Start_BTN()
    {
        
        
        gameState.NewGame();
        firstMenuPanel.SetActive(false);
        MainMenuPanel.SetActive(true);
        utilsPanel.SetActive(true);
        loadFENButton.SetActive(false);
        continueButton.interactable = true;
        gameState.pausing = false;
        gameState.isAnalysisBoard = false;
    }
    
    /// <summary>
    /// Only opens the difficulty panel; the AI game itself starts later from a side button on
    /// AiDifficultyPanel.
    /// </summary>
    public void FirstMenu_PlayWithAI_BTN()
    {
        aiDifficultyPanel.SetActive(true);
        firstMenuPanel.SetActive(false);
        loadFENButton.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both references are looked up here and override Inspector values; a failed lookup is
        // only logged.
        gameState = GameObject.Find("Game").GetComponent<GameState>();
        utilsPanelScript = GameObject.Find("PanelScripts").GetComponent<UtilsPanel>();
        if(gameState == null)
        {
            Debug.LogError("GameState is null");
        }
        if(utilsPanelScript == null)
        {
            Debug.LogError("UtilsPanelScript is null");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
