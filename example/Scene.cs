// What Unity's scene file and prefabs would hold: the objects, their components, the inspector
// references, the button bindings and blank placeholder sprites.
using System.Reflection;
using Assets.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    public static void Build()
    {
        // Clear empties the objects, coroutines, quit flag and click first, so Build always starts
        // from an empty scene.
        PlayerLoop.Clear();
        // The MainCamera tag is what lets Camera.main find this camera. Its x and y at the origin
        // put world (0,0) at the screen's centre.
        GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(0, 0, -10);
        // Host finds "Canvas" by name and shows each of its active children as a panel.
        GameObject canvasObject = new GameObject("Canvas");
        canvasObject.AddComponent<RectTransform>();
        Canvas canvas = canvasObject.AddComponent<Canvas>();

        // Only the normal board starts active, so the board begins unflipped; Host works out
        // flipping from which of the two is active.
        GameObject boardNormal = SpriteObject("board_normal", true);
        GameObject boardFlipped = SpriteObject("board_flipped", false);
        // The prefabs are inactive objects in the scene, so Host's picture, the collider test and
        // the frame loop all skip them.
        GameObject piecePrefab = SpriteObject("Chesspiece", false);
        piecePrefab.tag = "Chesspiece";
        // The collider is what lets a click find a piece. Where colliders overlap, the one with
        // the lowest z is chosen.
        piecePrefab.AddComponent<BoxCollider2D>();
        piecePrefab.AddComponent<Chesspiece>();
        GameObject moveTilePrefab = SpriteObject("move_tile", false);
        moveTilePrefab.AddComponent<BoxCollider2D>();
        moveTilePrefab.AddComponent<MoveScript>();
        // The check highlight has no collider, so it never catches a click.
        GameObject highlightPrefab = SpriteObject("check_highlight", false);

        // Frame starts and updates behaviours object by object in creation order, so the
        // components on Game run before the panel scripts.
        GameObject game = new GameObject("Game");
        Board board = game.AddComponent<Board>();
        board.chesspiece = piecePrefab;
        board.squarePrefab = highlightPrefab;
        board.board_normal = boardNormal;
        board.board_flipped = boardFlipped;
        GameState gameState = game.AddComponent<GameState>();
        gameState.board_normal = boardNormal;
        gameState.board_flipped = boardFlipped;
        game.AddComponent<MoveManager>().moveTile = moveTilePrefab;
        game.AddComponent<ChessEngine>();
        ButtonHandler buttonHandler = game.AddComponent<ButtonHandler>();
        PawnPromotionManager promotion = game.AddComponent<PawnPromotionManager>();
        SpriteManager sprites = game.AddComponent<SpriteManager>();
        // Every public field of SpriteManager gets a blank sprite named after that field. Host
        // reads the piece letters from those names.
        foreach (FieldInfo field in typeof(SpriteManager).GetFields())
        {
            field.SetValue(sprites, new Sprite(field.Name));
        }
        game.AddComponent<UnityMainThreadDispatcher>();

        // The panel scripts live on an always-active object separate from the panels, so they
        // still get Start and Update while their panels are hidden.
        GameObject panelScripts = new GameObject("PanelScripts");
        ErrorPanel errorPanel = panelScripts.AddComponent<ErrorPanel>();
        GameOverPanel gameOverPanel = panelScripts.AddComponent<GameOverPanel>();
        UtilsPanel utilsPanel = panelScripts.AddComponent<UtilsPanel>();
        FirstMenuPanel firstMenu = panelScripts.AddComponent<FirstMenuPanel>();
        AiDifficultyPanel aiDifficulty = panelScripts.AddComponent<AiDifficultyPanel>();
        FEN_InputPanel fenInput = panelScripts.AddComponent<FEN_InputPanel>();

        // At start, only FirstMenu and DropdownSample are active; every other panel is built
        // inactive.
        GameObject firstMenuPanel = Panel(canvasObject, "FirstMenu", true);
        Button(firstMenuPanel, "Start", firstMenu.FirstMenu_Start_BTN);
        Button(firstMenuPanel, "PlayWithAI", firstMenu.FirstMenu_PlayWithAI_BTN);
        Button(firstMenuPanel, "Analysis", firstMenu.Analysis_BTN);
        Button continueButton = Button(firstMenuPanel, "Continue", firstMenu.Continue_BTN);
        // Continue starts disabled, so "press Continue" only reports that it is disabled until
        // code enables the button.
        continueButton.interactable = false;
        Button(firstMenuPanel, "Quit", firstMenu.QuitGame_BTN);

        GameObject aiDifficultyPanel = Panel(canvasObject, "AiDifficulty", false);
        Button(aiDifficultyPanel, "Easy", aiDifficulty.Easy_BTN);
        Button(aiDifficultyPanel, "Medium", aiDifficulty.Medium_BTN);
        Button(aiDifficultyPanel, "Hard", aiDifficulty.Hard_BTN);
        Button(aiDifficultyPanel, "DifficultyBack", aiDifficulty.AiDifficulty_Back_BTN);
        GameObject pickSidePanel = Panel(canvasObject, "PickSide", false);
        Button(pickSidePanel, "White", aiDifficulty.WhiteSide);
        Button(pickSidePanel, "Black", aiDifficulty.BlackSide);
        Button(pickSidePanel, "Random", aiDifficulty.RandomSide);
        // Both the difficulty panel's back button and the side panel's back button call the same
        // handler.
        Button(pickSidePanel, "SideBack", aiDifficulty.AiDifficulty_Back_BTN);

        GameObject mainMenuPanel = Panel(canvasObject, "MainMenuPanel", false);
        Button(mainMenuPanel, "Menu", firstMenu.MainMenu_Back_BTN);
        Button(mainMenuPanel, "Undo", buttonHandler.UndoButtonPressed);
        Button(mainMenuPanel, "NewGame", buttonHandler.StartButtonPressed);
        Button(mainMenuPanel, "NewGameVsAI", buttonHandler.PlayWithAiButtonPressed);
        Button(mainMenuPanel, "SaveGame", buttonHandler.SaveGameState_BTN);
        Button(mainMenuPanel, "LoadGame", buttonHandler.LoadGameState_BTN);
        Button(mainMenuPanel, "SaveFEN", buttonHandler.SaveButtonPressed);
        GameObject loadFenButton = Button(mainMenuPanel, "LoadFEN", buttonHandler.LoadButtonPressed).gameObject;
        // LoadFEN is built and then hidden. firstMenu keeps a reference so its code can show it
        // later.
        loadFenButton.SetActive(false);

        GameObject utils = Panel(canvasObject, "Utils", false);
        utilsPanel.utilsPanel = utils;
        utilsPanel.flipBoardBTN = Button(utils, "Flip", utilsPanel.FlipBoard_BTN);
        // The groups sit inside Utils and start inactive, so they stay hidden even while Utils is
        // shown. Host prints them nested under Utils.
        utilsPanel.moveSuggestion = Panel(utils, "MoveSuggestionGroup", false);
        utilsPanel.findBestMove_BTN = Button(utilsPanel.moveSuggestion, "FindBestMove", utilsPanel.FindBestMove);
        utilsPanel.bestMoveValue = Text(utilsPanel.moveSuggestion, "BestMove");
        utilsPanel.evaluation = Panel(utils, "EvaluationGroup", false);
        utilsPanel.evaluationValue = Text(utilsPanel.evaluation, "Evaluation");
        utilsPanel.misc = Panel(utils, "MiscGroup", false);

        GameObject fenPanel = Panel(canvasObject, "FEN_InputPanel", false);
        fenInput._FEN_InputPanel = fenPanel;
        // Loading a position takes "type FENInput" followed by the FEN text, then "press
        // LoadPosition".
        fenInput.fenInputField = Element<TMP_InputField>(fenPanel, "FENInput");
        Button(fenPanel, "LoadPosition", fenInput.Load_BTN);

        gameOverPanel.gOverPanel = Panel(canvasObject, "GameOver", false);
        gameOverPanel.gameOverText = Text(gameOverPanel.gOverPanel, "GameOverText");
        gameOverPanel.reasonText = Text(gameOverPanel.gOverPanel, "ReasonText");
        Button(gameOverPanel.gOverPanel, "Reset", gameOverPanel.GameOverPanel_Reset_BTN);
        Button(gameOverPanel.gOverPanel, "Close", gameOverPanel.GameOverPanel_Close_BTN);

        errorPanel.errorPanel = Panel(canvasObject, "Error", false);
        errorPanel.exceptionText = Text(errorPanel.errorPanel, "ErrorText");
        Button(errorPanel.errorPanel, "CloseError", errorPanel.ErrorPanel_Close_BTN);

        promotion.PawnPromotionPanel = Panel(canvasObject, "PawnPromotion", false);
        promotion.QueenButton = Button(promotion.PawnPromotionPanel, "Queen", buttonHandler.QueenPressed);
        promotion.KnightButton = Button(promotion.PawnPromotionPanel, "Knight", buttonHandler.KnightPressed);
        promotion.BishopButton = Button(promotion.PawnPromotionPanel, "Bishop", buttonHandler.BishopPressed);
        promotion.RookButton = Button(promotion.PawnPromotionPanel, "Rook", buttonHandler.RookPressed);
        foreach (Button button in new[] { promotion.QueenButton, promotion.KnightButton, promotion.BishopButton, promotion.RookButton })
        {
            // The promotion buttons get an Image so their sprite can be set and Host can print its
            // name.
            button.gameObject.AddComponent<Image>();
        }
        promotion.UICanvas = canvas;

        GameObject dropdownPanel = Panel(canvasObject, "DropdownSample", true);
        DropdownSample dropdownSample = dropdownPanel.AddComponent<DropdownSample>();
        // These fields are private, so they are filled by reflection, the way the inspector fills
        // serialized fields.
        Serialized(dropdownSample, "dropdownWithoutPlaceholder", Element<TMP_Dropdown>(dropdownPanel, "DropdownWithoutPlaceholder"));
        TMP_Dropdown withPlaceholder = Element<TMP_Dropdown>(dropdownPanel, "DropdownWithPlaceholder");
        // The dropdown with a placeholder starts at -1, which is not an option index.
        withPlaceholder.value = -1;
        Serialized(dropdownSample, "dropdownWithPlaceholder", withPlaceholder);
        Serialized(dropdownSample, "text", Text(dropdownPanel, "DropdownText"));
        Button(dropdownPanel, "ShowSelection", dropdownSample.OnButtonClick);

        // References are wired after every panel exists. No Start can run before this, because
        // frames only run once Host starts them.
        firstMenu.firstMenuPanel = firstMenuPanel;
        firstMenu.loadFENButton = loadFenButton;
        firstMenu.aiDifficultyPanel = aiDifficultyPanel;
        firstMenu.utilsPanel = utils;
        firstMenu.MainMenuPanel = mainMenuPanel;
        firstMenu.FEN_InputPanel = fenPanel;
        // firstMenu and aiDifficulty hold the same Continue button and the same panels.
        firstMenu.continueButton = continueButton;
        aiDifficulty.aiDifficultyPanel = aiDifficultyPanel;
        aiDifficulty.firstMenuPanel = firstMenuPanel;
        aiDifficulty.pickSidePanel = pickSidePanel;
        aiDifficulty.utilsPanel = utils;
        aiDifficulty.MainMenuPanel = mainMenuPanel;
        aiDifficulty.continueButton = continueButton;
    }

    private static GameObject SpriteObject(string name, bool active)
    {
        GameObject gameObject = new GameObject(name);
        // The sprite is named after the object, which is how Host recognises move tiles and check
        // highlights.
        gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static GameObject Panel(GameObject parent, string name, bool active)
    {
        GameObject panel = new GameObject(name);
        // Setting the parent builds the hierarchy that Host's Children and the active-in-hierarchy
        // tests follow. Panels take the given active state.
        panel.AddComponent<RectTransform>().parent = parent.transform;
        panel.SetActive(active);
        return panel;
    }

    /// <summary>
    /// Elements stay active themselves and are visible only while every ancestor panel is active.
    /// </summary>
    private static T Element<T>(GameObject parent, string name) where T : Component, new()
    {
        GameObject element = new GameObject(name);
        element.AddComponent<RectTransform>().parent = parent.transform;
        return element.AddComponent<T>();
    }

    private static TextMeshProUGUI Text(GameObject parent, string name)
    {
        return Element<TextMeshProUGUI>(parent, name);
    }

    private static Button Button(GameObject parent, string name, UnityAction onClick)
    {
        Button button = Element<Button>(parent, name);
        // The listener is what "press" calls through onClick.Invoke.
        button.onClick.AddListener(onClick);
        return button;
    }

    private static void Serialized(object component, string field, object value)
    {
        // Sets only private instance fields; a name that matches none makes GetField return null,
        // and the call then throws.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }
}
