/*
 * Saves and loads games and shows file dialogs through SimpleFileBrowser. A full save serialises a
 * GameStateData, built from the Board and GameState components on the "Game" object, to JSON, and
 * LoadGameState rebuilds the game from it. A lighter .txt format holds a FEN line followed by PGN
 * text; SaveToFileFEN writes it and ReadSelectedFile reads it back. The async browser methods wrap
 * the dialog callbacks in a TaskCompletionSource so callers can await the chosen path, which is
 * empty on cancel. The load, save and read paths catch exceptions and report them through
 * errorPanel, so it must be set before they run.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Assets.Scripts;
using Assets.Scripts.SaveGameData;
using SimpleFileBrowser;
using UnityEngine;
/// <summary>
/// This is a plain class rather than a component, so scene objects are found by name with
/// GameObject.Find on each call.
/// </summary>
public class FileHandler
{
    public ErrorPanel errorPanel;
    public void LoadGameState(string path)
    {
        Board board = GameObject.Find("Game").GetComponent<Board>();
        GameState gameState = GameObject.Find("Game").GetComponent<GameState>();
        // The game state to be read
        try
        {
            // Whatever extension the path has, the .json file of the same name is opened, matching
            // SaveGameState; for example, game.txt becomes game.json.
            path = Path.ChangeExtension(path, ".json");
            // Create a serializer
            DataContractJsonSerializer serializer = new(typeof(GameStateData));

            // Read the object from the JSON file
            using FileStream stream = new(path, FileMode.Open);
            GameStateData gameStateData = (GameStateData)serializer.ReadObject(stream);

            // Load the game state of board
            string[] components = gameStateData.FEN.Split(' ');
            // The FEN must have all six space-separated fields, or the indexing throws and the
            // catch shows the error; like the move list below, this is read before the board is
            // deleted.
            string positions = components[0];
            string activeColor = components[1];
            string castlingRights = components[2];
            string enPassantTargetSquare = components[3];
            string halfMoveClock = components[4];
            string fullMoveNumber = components[5];
            // int.Parse throws a FormatException on a non-numeric clock field, which ends up in
            // the catch.
            board.halfMoveClock = int.Parse(halfMoveClock);
            board.fullMoveClock = int.Parse(fullMoveNumber);
            // Restores the stack's order. Saving enumerates the stack top first, and a Stack built
            // from a list pushes in list order. For example, pushing A then B saves [B,A];
            // reversed this is [A,B], which rebuilds a stack with B on top again.
            gameStateData.MiniBoardStates.Reverse();

            board.DeleteBoard();
            // Deserialize the GameStateData object
            board.tempIsWhiteTurn = gameStateData.isWhiteTurn;

            board.temp_isBoardFlipped = gameStateData.isBoardFlipped;
            board.PGN = gameStateData.PGN;
            board.pgnNumber = gameStateData.pgnNumber;
            board.miniBoardStates = new Stack<MiniBoardState>(gameStateData.MiniBoardStates);

            // Only the en passant square and the clocks are taken from the FEN; pieces come from
            // the saved piece lists.
            board.LoadGameState(gameStateData.WhitePieces, gameStateData.BlackPieces, gameStateData.WhitePieceGraveyard, gameStateData.BlackPieceGraveyard, enPassantTargetSquare,
            gameStateData.isAgainstAi, gameStateData.aiPlayerColor, gameStateData.humanPlayerColor, gameStateData.stockFishDepth, gameStateData.isAnalysisBoard, gameStateData.keepWhitePerspective);
            // Reached only if every step above succeeded.
            gameState.isThereAnyActiveGame = true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("An error occurred while loading the game state: " + e.Message);
            errorPanel.SetErrorPanel("An error occurred while loading the game state: " + e.Message);
        }


    }

    public void SaveGameState(string path)
    {
        try
        {
            Board board = GameObject.Find("Game").GetComponent<Board>();

            path = Path.ChangeExtension(path, ".json");
            // The FEN comes from BoardToFENString(true). The undo stack is copied into a list top
            // first, the order LoadGameState reverses, and the four piece lists start empty.
            GameStateData gameStateData = new()
            {
                FEN = board.BoardToFENString(true),
                PGN = board.PGN,
                isWhiteTurn = board.gameState.isWhiteTurn,
                pgnNumber = board.pgnNumber,
                MiniBoardStates = new List<MiniBoardState>(board.miniBoardStates),
                WhitePieceGraveyard = new List<PieceState>(),
                BlackPieceGraveyard = new List<PieceState>(),
                WhitePieces = new List<PieceState>(),
                BlackPieces = new List<PieceState>(),
                isAgainstAi = board.gameState.GetIsAgainstAI(),
                aiPlayerColor = board.gameState.aiPlayerColor,
                humanPlayerColor = board.gameState.humanPlayerColor,
                stockFishDepth = board.gameState.stockFishDepth,
                isBoardFlipped = board.isBoardFlipped,
                isAnalysisBoard = board.gameState.isAnalysisBoard,
                keepWhitePerspective = board.gameState.keepWhitePerspective
            };
            // These fill the empty graveyard and piece lists from the board.
            gameStateData.AddToGraveYard(board);
            gameStateData.AddToPieces(board);

            // Log FEN and other gameStateData fields
            Debug.Log("FEN: " + gameStateData.FEN);
            Debug.Log("PGN: " + gameStateData.PGN);
            Debug.Log($"pgnNumber: {gameStateData.pgnNumber}");
            Debug.Log($"MiniBoardStates Count: {gameStateData.MiniBoardStates.Count}");
            Debug.Log($"WhitePieceGraveyard Count: {gameStateData.WhitePieceGraveyard.Count}");
            Debug.Log($"BlackPieceGraveyard Count: {gameStateData.BlackPieceGraveyard.Count}");

            // Create a serializer
            DataContractJsonSerializer serializer = new(typeof(GameStateData));
            // FileMode.Create replaces any existing file of that name.
            using (FileStream stream = new(path, FileMode.Create))
            {
                serializer.WriteObject(stream, gameStateData);
            }

            // Write the serialized data to a file
            Debug.Log("Serialized JSON saved to: " + path);
        }
        catch (System.Exception ex)
        {
            // Save errors are logged and shown on the error panel.
            Debug.LogError(ex);
            errorPanel.SetErrorPanel("An error occurred while saving the game state: " + ex.Message);
        }
    }


    public async Task<string> OpenLoadBrowser()
    {
        var tcs = new TaskCompletionSource<string>();

        FileBrowser.SetFilters(true, new[]
        {
        new FileBrowser.Filter("Text Files", ".txt"),
        new FileBrowser.Filter("Json", ".json"),
        new FileBrowser.Filter("All files", "*")
        });

        // A successful pick gives the first path and a cancel gives an empty string, so callers
        // test for empty rather than null.
        FileBrowser.ShowLoadDialog(
            paths => tcs.SetResult(paths.Length > 0 ? paths[0] : string.Empty),
            () => tcs.SetResult(string.Empty),
            FileBrowser.PickMode.Files,
            false,
            "D:\\",
            "",
            "Load Game",
            "Load"
        );

        // This completes only when one of the two dialog callbacks sets the result.
        return await tcs.Task;
    }


    public async Task<string> OpenSaveBrowser()
    {
        var tcs = new TaskCompletionSource<string>();

        FileBrowser.SetFilters(true, new[]
        {
        new FileBrowser.Filter("Text Files", ".txt"),
        new FileBrowser.Filter("Json", ".json"),
        new FileBrowser.Filter("All files", "*")
        });

        // Same pattern as OpenLoadBrowser, using the save dialog.
        FileBrowser.ShowSaveDialog(
            paths => tcs.SetResult(paths.Length > 0 ? paths[0] : string.Empty),
            () => tcs.SetResult(string.Empty),
            FileBrowser.PickMode.Files,
            false,
            "D:\\",
            "",
            "Save As",
            "Save"
        );

        return await tcs.Task;
    }
    /// <summary>
    /// This overload returns nothing to await: a pick passes the first path and the given FEN
    /// straight to SaveToFileFEN, and no cancel handler is given.
    /// </summary>
    public void OpenSaveBrowser(string FEN)
    {
        FileBrowser.SetFilters(true, new[]
        {
        new FileBrowser.Filter("Text Files", ".txt"),
        new FileBrowser.Filter("Json", ".json"),
        new FileBrowser.Filter("All files", "*")
        });

        FileBrowser.ShowSaveDialog(
            paths => SaveToFileFEN(paths[0], FEN),
            null,
            FileBrowser.PickMode.Files,
            false,
            "D:\\",
            "",
            "Save As",
            "Save"
        );
    }


    public void SaveToFileFEN(string path, string FEN)
    {
        Debug.Log(path);
        // Always writes a .txt file; for example, game.json becomes game.txt.
        string filePath = Path.ChangeExtension(path, ".txt");
        Board board = GameObject.Find("Game").GetComponent<Board>();
        // With no Board component the PGN is empty, and the file then holds only the FEN line.
        string PGN = board != null ? board.PGN : string.Empty;
        string[] words = PGN.Trim().Split(' ');
        PGN = string.Empty;
        // Tokens are joined with spaces, and a newline follows each token whose index is a nonzero
        // multiple of 14. The first line therefore holds tokens 0 to 14 (15 tokens), and each
        // later line holds 14.
        for (int i = 0; i < words.Length; i++)
        {
            PGN += words[i] + " ";
            if (i % 14 == 0 && i != 0)
            {
                PGN += System.Environment.NewLine;
            }
        }
        // The FEN goes on the first line and the wrapped PGN after it; Trim drops the final
        // trailing space or newline.
        string toWrite = FEN + System.Environment.NewLine + PGN.Trim();
        File.WriteAllText(filePath, toWrite);
    }

    public void OpenFileBrowser()
    {

        FileBrowser.SetFilters(true, new[] { new FileBrowser.Filter("Text Files", ".txt") });

        // Add a default filter
        FileBrowser.SetDefaultFilter(".txt");

        // Exclude file extensions from the file browser
        FileBrowser.SetExcludedExtensions(".lnk", ".tmp", ".zip", ".rar", ".exe");

        // A pick reads the first chosen file; a cancel only logs.
        FileBrowser.ShowLoadDialog((paths) => { ReadSelectedFile(paths[0]); },
                               () => { Debug.Log("Canceled"); },
                               FileBrowser.PickMode.Files, false, null, null, "Select File", "Select");

    }

    public void ReadSelectedFile(string path)
    {
        Board board = GameObject.Find("Game").GetComponent<Board>();
        GameState gameState = GameObject.Find("Game").GetComponent<GameState>();
        Debug.Log("Selected: " + path);
        // The game state to be read
        try
        {
            string fileContent = File.ReadAllText(path);
            Debug.Log(fileContent);
            string[] lines = fileContent.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            // Only the first line is used, as the FEN; any PGN lines after it are not read here.
            string FEN = lines.Length > 0 ? lines[0] : string.Empty;
            Debug.Log("FEN: " + FEN);
            // A line that fails to parse puts the position that was on the board back.
            string previousFen = board.BoardToFENString(false);
            // LoadPositionFromFEN reports failure by returning false, and the board is cleared
            // again before previousFen is reloaded.
            board.DeleteBoard();
            if (!board.LoadPositionFromFEN(FEN))
            {
                board.DeleteBoard();
                board.LoadPositionFromFEN(previousFen);
            }
            gameState.isThereAnyActiveGame = true;
            // The mate or stalemate test also sets isGameOver for the loaded position, and the
            // board graphic is then matched to the board's flipped flag.
            gameState.IsCheckMate(gameState.currentPlayer);
            gameState.FlipBoardGraphically();
            // In analysis mode the fixed perspective follows gameState.isWhiteTurn: white to move
            // gives white's view.
            if (gameState.isAnalysisBoard)
            {
                if (gameState.isWhiteTurn)
                {
                    gameState.keepWhitePerspective = true;
                }
                else
                {
                    gameState.keepWhitePerspective = false;
                }
            }

        }
        catch (System.Exception e)
        {
            Debug.LogError("An error occurred while reading the file: " + e.Message);
            errorPanel.SetErrorPanel("An error occurred while reading the file: " + e.Message);
        }
    }
}
