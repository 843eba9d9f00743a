/*
 * Shows an error message: SetErrorPanel activates the panel and writes the text, does nothing if
 * no panel is assigned, and logs any exception instead of rethrowing it. The close button hides
 * the panel again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanel : MonoBehaviour
{
    public TextMeshProUGUI exceptionText;
    
    public GameObject errorPanel;

    public void SetErrorPanel(string exceptionText)
    {
        try
        {
            if(errorPanel != null)
            {
                errorPanel.SetActive(true);
                this.exceptionText.text = exceptionText;
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }
    
    public void ErrorPanel_Close_BTN()
    {
        
        errorPanel.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
