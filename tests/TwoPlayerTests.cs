/*
 * Plays two-player games by clicking squares and checks the move list, FEN and marked squares for
 * castling, en passant, pins, king safety and promotion. Clicks go in from-to pairs, and a
 * trailing single click only selects a piece so the picture shows its targets.
 */
using Xunit;

public class TwoPlayerTests
{
    [Fact]
    public void AGameByClicksCastlesShort()
    {
        using Play play = new Play();
        play.Run("press Start");
        // Black's pawn is clicked while White is to move, so nothing gets marked.
        play.Clicks("e7");
        Assert.DoesNotContain("*", play.host.Picture());
        play.Clicks("e2 e4 e7 e5 g1 f3 b8 c6 f1 c4 f8 c5 e1 g1");
        Assert.Equal("1.e4 e5 2.Nf3 Nc6 3.Bc4 Bc5 4.O-O", play.Pgn);
        Assert.StartsWith("r1bqk1nr/pppp1ppp/2n5/2b1p3/2B1P3/5N2/PPPP1PPP/RNBQ1RK1 b kq", play.Fen());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void BothSidesCastleLongOnTheTurningBoard()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("d2 d4 d7 d5 b1 c3 b8 c6 c1 f4 c8 f5 d1 d2 d8 d7 e1 c1 e8 c8");
        // The expected text has two spaces before Black's O-O-O and must match exactly.
        Assert.Equal("1.d4 d5 2.Nc3 Nc6 3.Bf4 Bf5 4.Qd2 Qd7 5.O-O-O  O-O-O", play.Pgn);
        Assert.StartsWith("2kr1bnr/pppqpppp/2n5/3p1b2/3P1B2/2N5/PPPQPPPP/2KR1BNR w", play.Fen());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void EnPassantCapturesOnlyRightAfterTheDoubleStep()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("e2 e4 a7 a6 e4 e5 d7 d5 e5");
        // After d7-d5, the pawn on e5 may go to d6 by en passant or to e6.
        Assert.Contains(" 6  p  .  .  *  *  .  .  .  6", play.host.Picture());
        play.Clicks("d6");
        Assert.Equal("1.e4 a6 2.e5 d5 3.exd6", play.Pgn);
        Assert.StartsWith("rnbqkbnr/1pp1pppp/p2P4/8/8/8/PPPP1PPP/RNBQKBNR b", play.Fen());
        play.AssertDrawnAsHeld();

        play.Run("press NewGame");
        // With h3 and h6 played in between, the double step is no longer the last move, so only e6
        // is marked.
        play.Clicks("e2 e4 a7 a6 e4 e5 d7 d5 h2 h3 h7 h6 e5");
        Assert.Contains(" 6  p  .  .  .  *  .  .  p  6", play.host.Picture());
    }

    [Fact]
    public void APinnedPieceAndAKingInDangerGetNoSuchMoves()
    {
        using Play play = new Play();
        play.Run("press Start");
        // The knight on d2 is pinned by the bishop on b4.
        play.Clicks("e2 e4 e7 e5 d2 d3 f8 b4 b1 d2 b8 c6 d2");
        // The pinned knight gets no marked squares at all.
        Assert.DoesNotContain("*", play.host.Picture());

        // Castling through (f1), into (g1) and out of check is refused; the king steps to no
        // attacked square.
        play.Run("press Menu", "press Analysis");
        play.LoadFen("4kr2/8/8/8/8/8/8/R3K2R w KQ - 0 1");
        play.Clicks("e1");
        // With the rook on f8, the king may go to d1, d2, e2 or castle long to c1, while f1, f2
        // and castling short stay unmarked.
        Assert.Contains(" 2  .  .  .  *  *  .  .  .  2", play.host.Picture());
        Assert.Contains(" 1  R  .  *  *  K  .  .  R  1", play.host.Picture());
        play.LoadFen("4k1r1/8/8/8/8/8/8/4K2R w K - 0 1");
        play.Clicks("e1");
        // The rook on g8 leaves f1 free but refuses castling onto g1.
        Assert.Contains(" 1  .  .  .  *  K  *  .  R  1", play.host.Picture());
        play.LoadFen("4r1k1/8/8/8/8/8/8/4K2R w K - 0 1");
        play.Clicks("e1");
        // In check from e8, the king may step off the e-file only; e2 and castling stay unmarked.
        Assert.Contains(" 2  .  .  .  *  .  *  .  .  2", play.host.Picture());
        Assert.Contains(" 1  .  .  .  *  K  *  .  R  1", play.host.Picture());
    }

    [Fact]
    public void APawnOnTheLastRankBecomesThePieceChosen()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("h2 h4 g7 g5 h4 g5 h7 h6 g5 h6 f8 g7 h6 g7 g8 f6 g7 h8");
        string picture = play.host.Picture();
        Assert.Contains("(Knight white_knight)", picture);
        Assert.Contains("(Queen white_queen)", picture);
        // currentPlayer is expected to be 8 while the promotion choice is open.
        Assert.Equal(8, play.gameState.currentPlayer);

        play.Run("press Knight");
        Assert.Equal("1.h4 g5 2.hxg5 h6 3.gxh6 Bg7 4.hxg7 Nf6 5.gxh8=N", play.Pgn);
        Assert.DoesNotContain("[PawnPromotion]", play.host.Picture());
        play.Clicks("a7 a6 h8");
        // The new knight on h8 marks f7 and g6, so it moves as a knight.
        Assert.Contains(" 8  r  n  b  q  k  .  .  N  8", play.host.Picture());
        Assert.Contains(" 7  .  p  p  p  p  *  .  .  7", play.host.Picture());
        Assert.Contains(" 6  p  .  .  .  .  n  *  .  6", play.host.Picture());

        // The pawn is a queen before the turn passes, so the mate it gives is seen.
        play.Run("press Menu", "press Analysis");
        play.LoadFen("k7/2P5/1K6/8/8/8/8/8 w - - 0 1");
        play.Clicks("c7 c8");
        play.Run("press Queen");
        // The reason text reports that Black is checkmated, and the move list ends with a mate
        // sign.
        Assert.Contains("ReasonText: Đen bị chiếu bí", play.host.Picture());
        Assert.EndsWith("1.c8=Q#", play.Pgn);
    }
}
