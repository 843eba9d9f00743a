/*
 * Menu logic that leads the player from choosing a difficulty to choosing a side and then starts a
 * game against the engine. Each difficulty button stores a number in aiDifficulty, passes the same
 * number to GameState.SetSkillLevel, and replaces the difficulty panel with the side panel. Each
 * side button then copies the stored number into gameState.stockFishDepth, starts the AI game, and
 * shows the in-game panels. The back button steps back one panel at a time.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class AiDifficultyPanel : MonoBehaviour
{
    public GameObject aiDifficultyPanel;
    public GameObject firstMenuPanel;
    public GameObject pickSidePanel;
    public GameObject utilsPanel;
    public GameObject MainMenuPanel;
    public GameState gameState;

    public Button continueButton;
    
    /// <summary>
    /// Set only by the difficulty buttons; until one of them runs it holds 0, which the side
    /// buttons would then pass on as the depth.
    /// </summary>
    private int aiDifficulty;

    public void AiDifficulty_Back_BTN()
    {
        // The order of the two checks matters: when leaving the side panel, the second block
        // activates the difficulty panel. If the blocks were swapped, the next check would find
        // that panel active and jump straight back to the first menu.
        if(aiDifficultyPanel.activeSelf)
        {
            aiDifficultyPanel.SetActive(false);
            firstMenuPanel.SetActive(true);
        }
        
        if(pickSidePanel.activeSelf)
        {
            pickSidePanel.SetActive(false);
            aiDifficultyPanel.SetActive(true);
        }
    }
    
    public void WhiteSide()
    {
        // The stored depth is written to GameState before the new game is started.
        gameState.stockFishDepth = aiDifficulty;
        gameState.NewGameAgainstAI(Player.WHITE);
        pickSidePanel.SetActive(false);
        MainMenuPanel.SetActive(true);
        utilsPanel.SetActive(true);
        // Enables Continue on the first menu now that a game exists to return to.
        continueButton.interactable = true;
        gameState.pausing = false;
        gameState.isAnalysisBoard = false;
    }
    public void BlackSide()
    {
        gameState.stockFishDepth = aiDifficulty;
        gameState.NewGameAgainstAI(Player.BLACK);
        pickSidePanel.SetActive(false);
        MainMenuPanel.SetActive(true);
        utilsPanel.SetActive(true);
        continueButton.interactable = true;
        gameState.pausing = false;
        gameState.isAnalysisBoard = false;
    }
    public void RandomSide()
    {
        // The int overload of Random.Range excludes its upper bound, so this gives 0 or 1 with
        // equal odds.
        int random = Random.Range(0, 2);
        if(random == 0)
        {
            WhiteSide();
        }
        else
        {
            BlackSide();
        }
    }

    

    // setting the ai difficulty level
    public void Easy_BTN()
    {
        // Easy, Medium and Hard use 3, 5 and 10, and each sends the same number both to the depth
        // field and to SetSkillLevel.
        aiDifficulty = 3;
        aiDifficultyPanel.SetActive(false);
        pickSidePanel.SetActive(true);
        gameState.SetSkillLevel(3);
        Debug.Log("Ai level: " + aiDifficulty);
    }
    
    public void Medium_BTN()
    {
        aiDifficulty = 5;
        aiDifficultyPanel.SetActive(false);
        pickSidePanel.SetActive(true);
        gameState.SetSkillLevel(5);
        Debug.Log("Ai level: " + aiDifficulty);
    }
    
    public void Hard_BTN()
    {
        aiDifficulty = 10;
        aiDifficultyPanel.SetActive(false);
        pickSidePanel.SetActive(true);
        gameState.SetSkillLevel(10);
        Debug.Log("Ai level: " + aiDifficulty);
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // Start replaces any Inspector value with the GameState found on the object named "Game";
        // if the lookup returns null, the error is only logged.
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
