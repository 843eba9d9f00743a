/*
 * A clickable plate placed on a square that a piece can capture on. Init positions the plate and
 * records the piece and square. A mouse click makes that piece attack the square, clears the move
 * markers through MoveManager.Delete, and passes the turn through GameState.SwitchTurn.
 */
using Assets.Scripts;
using UnityEngine;

public class AttackScript : MonoBehaviour
{
    private Chesspiece chesspiece;
    private int row;
    private int col;

    public void Init(int row, int col, Chesspiece chesspiece)
    {
        // Maps board indices 0–7 to world coordinates −3.5 to 3.5 around the board centre; for
        // example, row 0, col 7 gives (3.5, −3.5).
        transform.position = new Vector3(col - 3.5f, row - 3.5f, -4.0f);
        this.chesspiece = chesspiece;
        this.row = row;
        this.col = col;
        gameObject.layer = LayerMask.NameToLayer("AttackPlate");
    }

    public void attack()
    {
        chesspiece.Attack(new Position(row, col));
    }

    public void OnMouseDown()
    {
        attack();
        GameObject.Find("Game").GetComponent<MoveManager>().Delete();        
        GameObject.Find("Game").GetComponent<GameState>().SwitchTurn();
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
