/*
 * Loading positions through the analysis board's FEN field, either with the LoadPosition button or
 * with Enter. The board turns to face the side to move, bad input opens the error panel, and a
 * loaded position gives back its exact FEN and is judged at once for mate and stalemate.
 */
using Xunit;

public class FenTests
{
    [Fact]
    public void APositionIsLoadedFromTheField()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.LoadFen("r1bqkbnr/pppp1ppp/2n5/4p3/4P3/5N2/PPPP1PPP/RNBQKB1R w KQkq - 2 3");
        Assert.Equal("r1bqkbnr/pppp1ppp/2n5/4p3/4P3/5N2/PPPP1PPP/RNBQKB1R w KQkq - 2 3", play.Fen());
        play.AssertDrawnAsHeld();
        play.Clicks("f1 c4");
        Assert.Equal("r1bqkbnr/pppp1ppp/2n5/4p3/2B1P3/5N2/PPPP1PPP/RNBQK2R b KQkq - 3 3", play.Fen());

        play.Run("type FENInput rnbqkbnr/pppp1ppp/8/4p3/4P3/8/PPPP1PPP/RNBQKBNR b KQkq - 0 2", "enter FENInput");
        // Black is to move in this FEN, so the files are drawn h to a.
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();
        // With the field cleared, LoadPosition leaves the previously loaded position in place.
        play.Run("type FENInput ", "press LoadPosition");
        Assert.Equal("rnbqkbnr/pppp1ppp/8/4p3/4P3/8/PPPP1PPP/RNBQKBNR b KQkq - 0 2", play.Fen());
        play.LoadFen("4k3/8/8/8/8/8/8/4K3 w - - 0 1");
        Assert.StartsWith("    a  b  c  d  e  f  g  h", play.host.Picture());
    }

    [Fact]
    public void ABadFenShowsTheErrorPanel()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.LoadFen("rnbqkbnr/ppppxppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1");
        // An unknown piece letter shows the dictionary lookup's message, and the board keeps the
        // starting position.
        Assert.Contains("ErrorText: The given key 'x' was not present in the dictionary.", play.host.Picture());
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w", play.Fen());
        play.AssertDrawnAsHeld();
        play.Run("press CloseError");
        Assert.DoesNotContain("[Error]", play.host.Picture());
        // A FEN cut off after the side to move also opens the error panel.
        play.LoadFen("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w");
        Assert.Contains("[Error]", play.host.Picture());
    }

    [Fact]
    public void ALoadedPositionGivesItsFenBackAndIsJudgedAtOnce()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        // Partial castling rights, an en passant target and non-zero move counters must all come
        // back unchanged.
        foreach (string fen in new[] { "r3k2r/pppq1ppp/2n2n2/3pp3/1b1PP1b1/2N2N2/PPPQ1PPP/R3K2R w Kq - 4 8",
            "rnbqkbnr/ppp1pppp/8/8/3pP3/8/PPPP1PPP/RNBQKBNR b KQkq e3 0 3", "4k3/8/8/8/8/8/8/4K2R b K - 17 40" })
        {
            play.LoadFen(fen);
            Assert.Equal(fen, play.Fen());
            play.AssertDrawnAsHeld();
        }

        play.LoadFen("rnbqkbnr/ppp1p1pp/8/3pPp2/8/8/PPPP1PPP/RNBQKBNR w KQkq f6 0 3");
        play.Clicks("e5");
        // Clicking the e5 pawn marks e6 and the en passant square f6, so rank 6 shows stars on e
        // and f.
        Assert.Contains(" 6  .  .  .  .  *  *  .  .  6", play.host.Picture());

        play.LoadFen("rnb1kbnr/pppp1ppp/8/4p3/6Pq/5P2/PPPPP2P/RNBQKBNR w KQkq - 1 3");
        // The position after fool's mate is judged on load, with White shown as mated.
        Assert.Contains("ReasonText: Trắng bị chiếu bí", play.host.Picture());
        play.Run("press Close");
        // Black's king on a8, boxed in by the queen on b6 without check, is stalemate and shows as
        // a draw.
        play.LoadFen("k7/8/1Q6/8/8/8/8/7K b - - 0 1");
        Assert.Contains("GameOverText: Hòa cờ", play.host.Picture());
    }
}
