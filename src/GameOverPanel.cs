/*
 * Shows the game result: SetGameOver activates the panel and fills in the headline and reason
 * texts, skips everything when no panel is assigned, and logs exceptions instead of throwing them.
 * The Reset button hides the panel and calls GameState.Reset. The Close button only hides it and
 * leaves the board as it is.
 */
using System;
using TMPro;
using UnityEngine;

public class GameOverPanel : MonoBehaviour
{
    public GameObject gOverPanel;
    public GameState gameState;
    public TextMeshProUGUI gameOverText;
    public TextMeshProUGUI reasonText;

    public void SetGameOver(string gameOverText, string reason)
    {
        try
        {
            if(gOverPanel != null)
            {
                gOverPanel.SetActive(true);
                this.reasonText.text = reason;
                this.gameOverText.text = gameOverText;

            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    public void GameOverPanel_Reset_BTN()
    {
        gOverPanel.SetActive(false);
        // The panel is hidden before the game state is reset.
        gameState.Reset();
    }
    public void GameOverPanel_Close_BTN()
    {
        gOverPanel.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        gameState = GameObject.Find("Game").GetComponent<GameState>();
        if(gameState == null)
        {
            Debug.LogError("GameState is null");
        }
        if(gOverPanel == null)
        {
            Debug.LogError("GameOverPanel is null");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
