/*
 * Games against the engine, played through the menus. The tests check that the engine replies to
 * the player's move, that it opens when the player takes Black, that the menus' back buttons
 * return to earlier panels, and that engine moves given as coordinate text are played as castling,
 * promotion and en passant. Engine replies are awaited by running frames until the PGN length or
 * the player to move changes.
 */
using Assets.Scripts;
using Xunit;

public class EngineTests
{
    [Fact]
    public void TheEngineRepliesToWhitesMove()
    {
        using Play play = new Play();
        play.Run("press PlayWithAI", "press Easy");
        Assert.Contains("[PickSide]", play.host.Picture());
        play.Run("press White");
        // The Easy button sets the search depth to 3.
        Assert.Equal(3, play.gameState.stockFishDepth);
        play.Clicks("e2 e4");
        // Two PGN tokens, "1.e4" and Black's reply, mean the engine has moved.
        play.WaitFor(() => play.Pgn.Split(' ').Length == 2);
        // currentPlayer is back at 8, the value it has with White to move, as the FEN below also
        // shows.
        Assert.Equal(8, play.gameState.currentPlayer);
        // White's ranks must match the position after e4, and Black's ranks must differ from the
        // start, so Black has moved.
        Assert.Matches("^[a-z1-8/]+/4P3/8/PPPP1PPP/RNBQKBNR w KQ", play.Fen());
        Assert.DoesNotMatch("^rnbqkbnr/pppppppp/", play.Fen());
        Assert.StartsWith("    a  b  c  d  e  f  g  h", play.host.Picture());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void TheEngineOpensAsWhiteWhenThePlayerTakesBlack()
    {
        using Play play = new Play();
        play.Run("press PlayWithAI", "press Medium", "press Black");
        // One PGN token while currentPlayer is 16 (the value the player as Black has to move)
        // means the engine has already made White's first move.
        play.WaitFor(() => play.Pgn.Split(' ').Length == 1 && play.Pgn.Length > 0 && play.gameState.currentPlayer == 16);
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();
        play.Clicks("e7 e6");
        // Three tokens are the engine's opening, the player's e6 and the engine's second move,
        // with Black to move again.
        play.WaitFor(() => play.Pgn.Split(' ').Length == 3 && play.gameState.currentPlayer == 16);
        Assert.Contains(" b ", play.Fen());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void BackButtonsRandomSideAndANewGameAgainstTheEngine()
    {
        using Play play = new Play();
        play.Run("press PlayWithAI", "press DifficultyBack");
        Assert.Contains("[FirstMenu]", play.host.Picture());
        play.Run("press PlayWithAI", "press Hard", "press SideBack");
        Assert.Contains("[AiDifficulty]", play.host.Picture());
        Assert.DoesNotContain("[PickSide]", play.host.Picture());
        play.Run("press Hard", "press Random");
        Assert.True(play.gameState.GetAgainstAI());
        Assert.Contains(play.gameState.humanPlayerColor, new[] { 8, 16 });
        // Random may give either side; waiting until the human is to move also covers the engine's
        // opening move when the player gets Black.
        play.WaitFor(() => play.gameState.currentPlayer == play.gameState.humanPlayerColor);

        play.Run("press NewGameVsAI");
        // NewGameVsAI restarts from the initial position with the player as White, whatever side
        // Random gave.
        Assert.Equal(8, play.gameState.humanPlayerColor);
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w", play.Fen());
        play.Clicks("d2 d4");
        play.WaitFor(() => play.Pgn.Split(' ').Length == 2);
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void TheEnginesCastlingPromotionAndEnPassantArePlayed()
    {
        using Play play = new Play();
        StockFishInterpreter interpreter = play.gameState.stockFish.stockFishInterpreter;
        play.Run("press Analysis");
        foreach (string[] move in new[] {
            new[] { "r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", "e1g1", "r3k2r/8/8/8/8/8/8/R4RK1 b kq", "1.O-O" },
            new[] { "8/4P2k/8/8/8/8/8/4K3 w - - 0 1", "e7e8q", "4Q3/7k/8/8/8/8/8/4K3 b", "1.e8=Q" },
            new[] { "rnbqkbnr/ppp1p1pp/8/3pPp2/8/8/PPPP1PPP/RNBQKBNR w KQkq f6 0 3", "e5f6", "rnbqkbnr/ppp1p1pp/5P2/3p4/8/8/PPPP1PPP/RNBQKBNR b KQkq", "1.exf6" } })
        {
            play.LoadFen(move[0]);
            // Each entry holds a start FEN, an engine move in coordinate form, the expected FEN
            // prefix and the PGN. e1g1 castles short, e7e8q promotes to a queen, and e5f6 captures
            // en passant on the f6 target, removing the f5 pawn.
            interpreter.CharToBoardCordinate(move[1]);
            play.host.RunFrames(0.1);
            Assert.StartsWith(move[2], play.Fen());
            Assert.Equal(move[3], play.Pgn);
            play.AssertDrawnAsHeld();
        }
    }
}
