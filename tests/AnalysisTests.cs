/*
 * Tests of the analysis board, driven through Play. They check that the engine's evaluation and
 * best move reach the panel, that engine score lines are shown from White's side, and that a
 * flipped board keeps its orientation through long castling and undo. Each test builds a fresh
 * scene and reads its results off the host's drawn picture, the board's FEN and this test's part
 * of the log.
 */
using System.Globalization;
using System.Linq;
using Assets.Scripts;
using Xunit;

public class AnalysisTests
{
    /// <summary>
    /// Finds the first picture line whose trimmed text starts with the label and a colon, and
    /// returns the trimmed text between the first and second colon: "Evaluation: 0.35" gives
    /// "0.35". It throws when no line has the label, and a value that itself holds a colon would be
    /// cut short.
    /// </summary>
    private static string Shown(Play play, string name)
    {
        return play.host.Picture().Split('\n').First(line => line.Trim().StartsWith(name + ":")).Split(':')[1].Trim();
    }

    [Fact]
    public void AMoveIsEvaluatedAndTheBestMoveIsFound()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        string picture = play.host.Picture();
        Assert.Contains("[FEN_InputPanel]", picture);
        Assert.Contains("(LoadFEN)", picture);
        Assert.Contains("BestMove:", picture);
        // Log only returns what was written since this Play began, so this waits for the engine's
        // first answer in this test.
        play.WaitFor(() => play.Log().Contains("bestmove"));
        play.Clicks("e2 e4");
        Assert.StartsWith("    a  b  c  d  e  f  g  h", play.host.Picture());
        // Splitting on "bestmove" gives more than three pieces only once the word occurs at least
        // three times, so the engine has answered again after e4.
        play.WaitFor(() => play.Log().Split("bestmove").Length > 3);
        // InvariantCulture makes the decimal point parse the same under any locale.
        float evaluation = float.Parse(Shown(play, "Evaluation"), CultureInfo.InvariantCulture);
        Assert.InRange(evaluation, -1.5f, 1.5f);

        play.Run("press FindBestMove");
        // The button reads disabled right after the press; the last wait expects it to be enabled
        // again after a move has been shown.
        Assert.Contains("(FindBestMove - disabled)", play.host.Picture());
        play.WaitFor(() => Shown(play, "BestMove") != "");
        // Only a plain four-character coordinate move passes; a promotion suffix such as e7e8q
        // would not match.
        Assert.Matches("^[a-h][1-8][a-h][1-8]$", Shown(play, "BestMove"));
        play.WaitFor(() => play.host.Picture().Contains("(FindBestMove)"));
    }

    [Fact]
    public void ScoresAndMatesAreShownFromWhitesSide()
    {
        using Play play = new Play();
        // These lines are fed straight into the interpreter, so the shown values come from the
        // given lines and not from a search.
        StockFishInterpreter interpreter = play.gameState.stockFish.stockFishInterpreter;
        play.Run("press Analysis");
        play.WaitFor(() => play.Log().Contains("bestmove"));
        play.host.RunFrames(0.1);
        foreach (bool whiteToMove in new[] { true, false })
        {
            play.LoadFen(whiteToMove ? "4k3/8/8/8/8/8/8/R3K3 w - - 0 1" : "4k3/8/8/8/8/8/8/R3K3 b - - 0 1");
            string sign = whiteToMove ? "" : "-";
            // The cp score is in hundredths of a pawn for the side to move: 735 shows as 7.35, and
            // as -7.35 when Black is to move, so the value is from White's side.
            interpreter.ReadData("info depth 12 seldepth 14 multipv 1 score cp 735 nodes 9000 nps 90000 tbhits 0 time 100 pv e1d2");
            play.host.RunFrames(0.05);
            Assert.Equal(sign + "7.35", Shown(play, "Evaluation"));
            interpreter.ReadData("info depth 12 seldepth 14 multipv 1 score mate 6 nodes 9000 nps 90000 tbhits 0 time 100 pv e1d2");
            play.host.RunFrames(0.05);
            // A mate score shows as 999 and is signed like a centipawn score, so mate 6 with Black
            // to move shows -999.
            Assert.Equal(sign + "999", Shown(play, "Evaluation"));
            interpreter.ReadData("info depth 12 seldepth 14 multipv 1 score mate -6 nodes 9000 nps 90000 tbhits 0 time 100 pv e1d2");
            play.host.RunFrames(0.05);
            // A negative mate count flips the sign again: -999 with White to move, 999 with Black
            // to move.
            Assert.Equal((whiteToMove ? "-" : "") + "999", Shown(play, "Evaluation"));
        }
    }

    [Fact]
    public void TheFlippedBoardStaysTurnedAndCastlesLongAsItHoldsIt()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.LoadFen("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1");
        play.Run("press Flip");
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.Clicks("e1 c1");
        // e1 to c1 castles long, so the king lands on c1 and the rook on d1 (2KR3R), and White's
        // KQ rights are gone.
        Assert.StartsWith("r3k2r/8/8/8/8/8/8/2KR3R b kq", play.Fen());
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();
        play.Run("press Undo");
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();
    }
}
