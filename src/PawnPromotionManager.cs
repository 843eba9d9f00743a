/*
 * Shows the piece-choice panel next to a promoting pawn. Init starts a coroutine that waits for
 * the end of the frame, then opens the panel, loads button sprites in the pawn's colour, positions
 * the panel, and hands the pawn to ButtonHandler. The coroutine also stores from, to and moveType,
 * which ButtonHandler reads when a piece button is pressed, so those values are only current after
 * that frame has ended.
 */
using System.Collections;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class PawnPromotionManager : MonoBehaviour
{
    public ButtonHandler buttonHandler;
    public GameObject PawnPromotionPanel;
    public Button QueenButton;
    public Button KnightButton;
    public Button BishopButton;
    public Button RookButton;
    public Canvas UICanvas;

    /// <summary>
    /// These three are public so that ButtonHandler can read them; to is null when Init is called
    /// without it.
    /// </summary>
    public Position from;
    public Position to;
    public int moveType;
    
    private Board boardObj;

    // Start is called before the first frame update
    void Start()
    {
        buttonHandler = GameObject.Find("Game").GetComponent<ButtonHandler>();
        boardObj = GameObject.Find("Game").GetComponent<Board>();
        if(boardObj == null)
        {
            Debug.LogError("Board is null");
        }
        if(buttonHandler == null)
        {
            Debug.LogError("ButtonHandler is null");
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OpenPawnPromotionPanel()
    {

        if(PawnPromotionPanel != null)
        {
            PawnPromotionPanel.SetActive(true);
        }
    }
    public void ClosePawnPromotionPanel()
    {
        if(PawnPromotionPanel != null)
        {
            PawnPromotionPanel.SetActive(false);
        }
    }
    public void SetPosition(Chesspiece pawn)
    {
        // The panel goes one unit below the pawn by default, and one unit above it for a black
        // pawn on an unflipped board or a white pawn on a flipped board. For example, a white pawn
        // at y 3.5 on an unflipped board puts the anchor at y 2.5.
        float yOffset = -1f; 

        if (PawnPromotionPanel != null && UICanvas != null)
        {
            Vector2 pawnPosition = pawn.transform.position;
            if(!boardObj.isBoardFlipped && pawn.color == Player.BLACK)
            {
                yOffset = 1f;
            }
            if(boardObj.isBoardFlipped && pawn.color == Player.WHITE)
            {
                yOffset = 1f;
            }
            pawnPosition.y += yOffset;
            
            // World position to screen point through Camera.main, then to coordinates local to the
            // canvas; for a Screen Space Overlay canvas, worldCamera is null, which this Unity
            // method accepts.
            Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, pawnPosition);
            
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UICanvas.transform as RectTransform, screenPosition, UICanvas.worldCamera, out localPoint);

            PawnPromotionPanel.GetComponent<RectTransform>().localPosition = localPoint;
            
            Debug.Log("Pawn Position: " + pawn.transform.position);
            Debug.Log("Panel World Position: " + pawnPosition);
        }
    }

    public void LoadButton(int color)
    {
        // SpriteManager is looked up again on every call; each button whose reference is missing
        // is skipped.
        SpriteManager spriteManager = GameObject.Find("Game").GetComponent<SpriteManager>();
        if(QueenButton != null)
        {
            QueenButton.GetComponent<Image>().sprite = spriteManager.getSprite(Piece.QUEEN, color);
        }
        if(KnightButton != null)
        {
            KnightButton.GetComponent<Image>().sprite = spriteManager.getSprite(Piece.KNIGHT, color);
        }
        if(BishopButton != null)
        {
            BishopButton.GetComponent<Image>().sprite = spriteManager.getSprite(Piece.BISHOP, color);
        }
        if(RookButton != null)
        {
            RookButton.GetComponent<Image>().sprite = spriteManager.getSprite(Piece.ROOK, color);
        }
    }

    public void Init(Chesspiece pawn, int moveType, Position from, Position to = null)
    {
        StartCoroutine(ShowPromotionPanelWithDelay(pawn, moveType, from, to));
    }
    
    private IEnumerator ShowPromotionPanelWithDelay(Chesspiece pawn, int moveType, Position from, Position to)
    {
        // Everything below runs only after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        
        OpenPawnPromotionPanel();
        LoadButton(pawn.color);
        SetPosition(pawn);
        // The pawn is handed over last among the UI steps, and the move fields are filled just
        // after it, in the same frame.
        buttonHandler.SetPawn(pawn);
        this.from = from;
        this.to = to;
        this.moveType = moveType;
        
    }
}
