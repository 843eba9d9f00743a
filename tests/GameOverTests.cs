/*
 * Ends of games and checks. A checkmate shows the winner and brackets the mated king, and
 * stalemate and the fifty-move rule end as draws. Reset after a draw starts a fresh analysis
 * board, and a check by each kind of piece is shown by a "+" in the PGN and a bracketed king.
 */
using Xunit;

public class GameOverTests
{
    [Fact]
    public void CheckmateEndsTheGameOnThePanel()
    {
        using Play play = new Play();
        play.Run("press Start");
        // Fool's mate: after Qh4#, White's king on e1 is drawn in brackets.
        play.Clicks("f2 f3 e7 e5 g2 g4 d8 h4");
        string picture = play.host.Picture();
        Assert.Contains("GameOverText: Đen thắng!!!", picture);
        Assert.Contains("ReasonText: Trắng bị chiếu bí", picture);
        Assert.Contains(" 1  R  N  B  Q [K] B  N  R  1", picture);
        Assert.EndsWith("2.g4 Qh4#", play.Pgn);
        // After mate, clicking a piece marks no moves.
        play.Clicks("e2");
        Assert.DoesNotContain("*", play.host.Picture());
    }

    [Fact]
    public void StalemateAndTheFiftyMoveRuleAreDraws()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.LoadFen("k7/8/8/1Q6/8/8/8/7K w - - 0 1");
        play.Clicks("b5 b6");
        Assert.Contains("GameOverText: Hòa cờ", play.host.Picture());
        Assert.Contains("ReasonText: The game is a draw", play.host.Picture());
        play.Run("press Close");
        Assert.DoesNotContain("[GameOver]", play.host.Picture());

        // The halfmove clock starts at 99; loading alone ends nothing, but the quiet rook move
        // makes it 100, the fifty-move draw.
        play.LoadFen("4k3/8/8/8/8/8/8/R3K3 w - - 99 80");
        Assert.DoesNotContain("[GameOver]", play.host.Picture());
        play.Clicks("a1 a2");
        Assert.Contains("ReasonText: The game is a draw", play.host.Picture());
        Assert.True(play.gameState.isGameOver);

        play.Run("press Reset");
        Assert.DoesNotContain("[GameOver]", play.host.Picture());
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq", play.Fen());
        Assert.True(play.gameState.isAnalysisBoard);
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void EachKindOfPieceGivesCheck()
    {
        using Play play = new Play();
        play.Run("press Start");
        play.Clicks("e2 e4 f7 f5 d1 h5");
        Assert.EndsWith("2.Qh5+", play.Pgn);
        Assert.Contains(" 8  r  n  b [k] q  b  n  r  8", play.host.Picture());
        play.Clicks("g7 g6");
        // After g6 blocks the check, nothing above the menu panel is bracketed, so the black
        // king's check mark has been cleared.
        Assert.DoesNotContain("[", play.host.Picture().Split("[MainMenuPanel]")[0]);

        play.Run("press Menu", "press Analysis");
        // Each pair is a position and a checking move by one kind of piece; the last is a black
        // pawn checking White's king from d2.
        foreach (string[] check in new[] { new[] { "4k3/8/8/8/8/8/8/Q3K3 w", "a1 a8" }, new[] { "4k3/8/8/8/8/8/8/R3K3 w", "a1 a8" },
            new[] { "4k3/8/8/8/8/3B4/8/4K3 w", "d3 b5" }, new[] { "4k3/8/8/8/4N3/8/8/4K3 w", "e4 d6" },
            new[] { "4k3/8/5P2/8/8/8/8/4K3 w", "f6 f7" }, new[] { "4k3/8/8/8/8/3p4/8/4K3 b", "d3 d2" } })
        {
            play.LoadFen(check[0] + " - - 0 1");
            play.Clicks(check[1]);
            Assert.EndsWith("+", play.Pgn);
            Assert.Contains(check[0].EndsWith("w") ? "[k]" : "[K]", play.host.Picture());
        }
        // The rook on e2 is blocked by the e7 pawn, so there is no check: no "+" in the PGN and no
        // bracketed king.
        play.LoadFen("4k3/4p3/8/8/8/8/R7/4K3 w - - 0 1");
        play.Clicks("a2 e2");
        Assert.EndsWith("Re2", play.Pgn);
        Assert.DoesNotContain("[k]", play.host.Picture());
    }
}
