/*
 * Checks that Undo restores earlier positions exactly, including captured pieces, castling rights,
 * en passant chances and a promoted pawn. After each undo, the picture and the marked squares must
 * match the restored position. Against the engine, one Undo removes both the player's move and the
 * reply.
 */
using Xunit;

public class UndoTests
{
    /// <summary>
    /// The start position is compared whole, so the move counters must come back too.
    /// </summary>
    private const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

    [Fact]
    public void UndoBringsACapturedPieceBack()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("e2 e4 d7 d5 e4 d5");
        play.Run("press Undo");
        Assert.StartsWith("rnbqkbnr/ppp1pppp/8/3p4/4P3/8/PPPP1PPP/RNBQKBNR w KQkq", play.Fen());
        Assert.Equal("1.e4 d5", play.Pgn);
        Assert.StartsWith("    a  b  c  d  e  f  g  h", play.host.Picture());
        play.AssertDrawnAsHeld();

        play.Run("press Undo", "press Undo");
        Assert.Equal(Start, play.Fen());
        Assert.Equal("", play.Pgn);
        // An Undo with no moves left changes nothing.
        play.Run("press Undo");
        Assert.Equal(Start, play.Fen());
        play.AssertDrawnAsHeld();
        play.Clicks("e2");
        Assert.Contains(" 4  .  .  .  .  *  .  .  .  4", play.host.Picture());
    }

    [Fact]
    public void UndoTakesBackCastlingEnPassantAndPromotion()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("e2 e4 e7 e5 g1 f3 b8 c6 f1 c4 f8 c5 e1 g1");
        play.Run("press Undo");
        Assert.StartsWith("r1bqk1nr/pppp1ppp/2n5/2b1p3/2B1P3/5N2/PPPP1PPP/RNBQK2R w KQkq", play.Fen());
        play.AssertDrawnAsHeld();
        play.Clicks("e1");
        // The king again marks f1 and g1, so the short castling right was restored.
        Assert.Contains(" 1  R  N  B  Q  K  *  *  R  1", play.host.Picture());

        play.Run("press NewGame");
        play.Clicks("e2 e4 a7 a6 e4 e5 d7 d5 e5 d6");
        play.Run("press Undo");
        Assert.StartsWith("rnbqkbnr/1pp1pppp/p7/3pP3/8/8/PPPP1PPP/RNBQKBNR w", play.Fen());
        play.AssertDrawnAsHeld();
        play.Clicks("e5");
        // The en passant capture to d6 is offered again after the undo.
        Assert.Contains(" 6  p  .  .  *  *  .  .  .  6", play.host.Picture());

        play.Run("press NewGame");
        play.Clicks("h2 h4 g7 g5 h4 g5 h7 h6 g5 h6 f8 g7 h6 g7 g8 f6 g7 h8");
        play.Run("press Queen", "press Undo");
        // The pawn is back on g7 and Black's rook on h8, with White to choose the move again.
        Assert.StartsWith("rnbqk2r/ppppppP1/5n2/8/8/8/PPPPPPP1/RNBQKBNR w", play.Fen());
        Assert.Equal("1.h4 g5 2.hxg5 h6 3.gxh6 Bg7 4.hxg7 Nf6", play.Pgn);
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void UndoAgainstTheEngineTakesBackBothMoves()
    {
        using Play play = new Play();
        play.Run("press PlayWithAI", "press Easy", "press White");
        play.Clicks("e2 e4");
        play.WaitFor(() => play.Pgn.Split(' ').Length == 2);
        play.Run("press Undo");
        Assert.Equal(Start, play.Fen());
        Assert.Equal("", play.Pgn);
        play.AssertDrawnAsHeld();
    }
}
