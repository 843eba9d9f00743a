/*
 * Checks the state right after a Play is built: the engine handshake appears in the log and the
 * first menu is shown. It then plays 1.e4 with two clicks and checks that the board picture turns
 * for Black.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartsWithTheFirstMenuAndTheEngineReady()
    {
        using Play play = new Play();
        play.WaitFor(() => play.Log().Contains("readyok"));
        Assert.Contains("uciok", play.Log());
        string picture = play.host.Picture();
        Assert.Contains("[FirstMenu]", picture);
        Assert.Contains("(Continue - disabled)", picture);
        Assert.DoesNotContain("[MainMenuPanel]", picture);
    }

    [Fact]
    public void ClicksPlayAPawnAndTurnTheBoard()
    {
        using Play play = new Play();
        play.Run("press Start", "click e2");
        // An asterisk marks each square the selected piece can reach, and in the rank 4 row only
        // e4 is marked.
        Assert.Contains(" 4  .  .  .  .  *  .  .  .  4", play.host.Picture());
        play.Run("click e4");
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b", play.Fen());
        string picture = play.host.Picture();
        Assert.StartsWith("    h  g  f  e  d  c  b  a", picture);
        Assert.Contains(" 4  .  .  .  P  .  .  .  .  4", picture);
        Assert.Contains(" 1  R  N  B  K  Q  B  N  R  1", picture);
    }
}
