// The console host: typed commands for input (click, press, type, enter, send, wait, quit) and a
// text picture of the screen, printed after every command and whenever a frame changes it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Seconds of frames that run after each command and at start-up, and the default for a command
    /// that sets no time of its own; "wait" uses its own argument instead, or 1 second if that
    /// argument is not a number.
    /// </summary>
    private const double settleSeconds = 0.2;
    /// <summary>
    /// Stays null until the first Print, so the settling frames in Start print nothing until Start
    /// prints the first picture itself.
    /// </summary>
    private string lastPicture;
    /// <summary>
    /// Cleared before a command's frames run; if RunFrames printed nothing, Execute prints once, so
    /// every command is followed by a picture.
    /// </summary>
    private bool printed;
    private readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// Runs the first frames and shows the first picture.
    /// </summary>
    public void Start()
    {
        RunFrames(settleSeconds);
        Print();
    }

    /// <summary>
    /// Executes commands, one a line, until quit, Application.Quit or the end of input. Returns
    /// true when the program is to end.
    /// </summary>
    public bool Run(TextReader input)
    {
        string line;
        // End of input gives false; a "quit" command or a quit request from a component gives
        // true. Either way the caller still has to call Quit.
        while ((line = input.ReadLine()) != null)
        {
            if (!Execute(line))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One command; false once the program is to end.
    /// </summary>
    public bool Execute(string line)
    {
        // A count of 3 puts the command and its first argument in separate words and leaves the
        // rest of the line, spaces included, in one word; this keeps a FEN string or a sentence
        // for "type" whole.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing: it is not echoed and no frames run.
        if (words.Length == 0)
        {
            return true;
        }
        output.WriteLine("> " + line.Trim());
        string argument = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";
        double seconds = settleSeconds;
        switch (words[0])
        {
            case "click":
                Click(argument);
                break;
            case "press":
                // Checking interactable makes a disabled button report "is disabled" instead of
                // firing, and returning early skips the frames and the picture.
                Button button = Shown<Button>(argument);
                if (button == null || !button.interactable)
                {
                    output.WriteLine(button == null ? "No shown button " + argument : argument + " is disabled");
                    return true;
                }
                // An exception from a handler is logged, and the frames and picture still follow.
                Catch(() => button.onClick.Invoke());
                break;
            case "type":
                TMP_InputField field = Shown<TMP_InputField>(argument);
                TMP_Dropdown dropdown = Shown<TMP_Dropdown>(argument);
                // If a field and a dropdown share a name, the field wins. A dropdown needs an
                // integer, for example "type DropdownWithPlaceholder 2"; any other text falls
                // through to the message, though the frames still run.
                if (field != null)
                {
                    field.text = rest;
                }
                else if (dropdown != null && int.TryParse(rest, out int value))
                {
                    dropdown.value = value;
                }
                else
                {
                    output.WriteLine("No shown field or dropdown " + argument + " for " + rest);
                }
                break;
            case "enter":
                TMP_InputField submitted = Shown<TMP_InputField>(argument);
                if (submitted == null)
                {
                    output.WriteLine("No shown field " + argument);
                    return true;
                }
                // Acts like pressing Enter in the field: the submit listeners get the field's
                // current text.
                Catch(() => submitted.onSubmit.Invoke(submitted.text));
                break;
            case "send":
                GameObject target = GameObject.Find(argument);
                if (target == null)
                {
                    output.WriteLine("No object " + argument);
                    return true;
                }
                // The rest of the line is the method name, so "send Game Method" calls Method on
                // every component of the object named Game.
                target.SendMessage(rest);
                break;
            case "wait":
                seconds = double.TryParse(argument, out double wait) ? wait : 1;
                break;
            case "quit":
                // Ends the program at once, without running frames or printing.
                return false;
            default:
                // An unknown command prints this list and runs no frames.
                output.WriteLine("Commands: click e2, press Name, type Name text, enter Name, send Object Method, wait seconds, quit");
                return true;
        }
        printed = false;
        RunFrames(seconds);
        if (!printed)
        {
            Print();
        }
        // A component can ask to quit during the frames; returning false then makes Run stop.
        return !PlayerLoop.QuitRequested;
    }

    /// <summary>
    /// Ends the program as closing the window would: OnApplicationQuit goes to every component.
    /// </summary>
    public void Quit()
    {
        PlayerLoop.Quit();
    }

    /// <summary>
    /// A click on a square as labelled on the drawn board.
    /// </summary>
    public void Click(string square)
    {
        // Only a lowercase file a–h followed by a rank 1–8 is accepted. For example, "e2" gives
        // file 4 and rank 1.
        if (square.Length != 2 || square[0] < 'a' || square[0] > 'h' || square[1] < '1' || square[1] > '8')
        {
            output.WriteLine("No square " + square);
            return;
        }
        int file = square[0] - 'a';
        int rank = square[1] - '1';
        // When the board is flipped, the labels are drawn reversed, so each index is mirrored. For
        // example, e2 becomes file 3 and rank 6.
        if (Flipped())
        {
            file = 7 - file;
            rank = 7 - rank;
        }
        // Square centres lie 3.5 units either side of the origin. Unflipped e2 is therefore the
        // world point (0.5, -2.5), which is the same place where Square looks for that square's
        // sprites.
        PlayerLoop.Click(new Vector3(file - 3.5f, rank - 3.5f, 0));
        // The frame that sees the mouse down is the only one that delivers OnMouseDown, because
        // the frame loop clears the click at the end of it. Running it here makes the click land
        // before the command's usual frames.
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Lets frames run for that long, printing the picture whenever one changes it.
    /// </summary>
    public void RunFrames(double seconds)
    {
        // The do-while always runs at least one frame, even with zero seconds, and it stops early
        // on a quit request. With 10 ms sleeps, 0.2 seconds allows at most about 20 frames.
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            PlayerLoop.Frame();
            // The picture is rebuilt after every frame and compared with the last one printed, so
            // a move made by a coroutine or the AI shows up as soon as it happens.
            if (lastPicture != null && Picture() != lastPicture)
            {
                Print();
            }
            Thread.Sleep(10);
        }
        while (clock.Elapsed.TotalSeconds < seconds && !PlayerLoop.QuitRequested);
    }

    private void Print()
    {
        // The printed text is stored, so only a later change prints again.
        lastPicture = Picture();
        output.WriteLine(lastPicture);
        printed = true;
    }

    private static void Catch(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            // The exception is logged instead of unwinding through the host, so the command loop
            // keeps going.
            UnityEngine.Debug.LogError(e);
        }
    }

    private static T Shown<T>(string name) where T : Component
    {
        // Takes the first match in creation order among objects with that name, active in the
        // hierarchy and holding a T. A same-named object without a T does not hide one that has
        // it.
        return PlayerLoop.Objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    private static bool Flipped()
    {
        GameObject flipped = GameObject.Find("board_flipped");
        // The board counts as flipped only when board_flipped is found and board_normal is not;
        // the scene builds both, and one is active at a time.
        return flipped != null && GameObject.Find("board_normal") == null;
    }

    /// <summary>
    /// The board as drawn (a piece by its sprite, * a move tile, [ ] the check highlight) with its
    /// labels, then each shown panel with its buttons and texts.
    /// </summary>
    public string Picture()
    {
        bool flipped = Flipped();
        string files = flipped ? "hgfedcba" : "abcdefgh";
        StringBuilder picture = new StringBuilder();
        string fileLine = "   " + string.Concat(files.Select(f => " " + f + " "));
        picture.AppendLine(fileLine);
        // Row and column are world positions, and only the labels change when flipped. The
        // top-left square is labelled a8 normally and h1 when flipped, and Click maps both labels
        // back to column 0, row 7.
        for (int row = 7; row >= 0; row--)
        {
            char rank = (char)('1' + (flipped ? 7 - row : row));
            picture.Append(" " + rank + " ");
            for (int column = 0; column < 8; column++)
            {
                picture.Append(Square(column, row));
            }
            picture.AppendLine(" " + rank);
        }
        picture.AppendLine(fileLine);
        GameObject canvas = GameObject.Find("Canvas");
        // Only direct children of Canvas that are active themselves are listed as panels.
        foreach (GameObject panel in Children(canvas).Where(p => p.activeSelf))
        {
            picture.AppendLine("[" + panel.name + "]");
            AppendElements(picture, panel, "  ");
        }
        // TrimEnd drops the final line break, so WriteLine adds no blank line.
        return picture.ToString().TrimEnd();
    }

    private static string Square(int column, int row)
    {
        char shown = '.';
        bool highlighted = false;
        // Only sprites within 0.01 of the square's centre count. Sorting by descending z visits
        // the sprite nearest the camera last, so its character wins; the check highlight adds
        // brackets whatever its depth.
        foreach (SpriteRenderer renderer in PlayerLoop.Objects.Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<SpriteRenderer>()).Where(r => r != null && r.sprite != null)
            .Where(r => Math.Abs(r.transform.position.x - (column - 3.5f)) < 0.01f && Math.Abs(r.transform.position.y - (row - 3.5f)) < 0.01f)
            .OrderByDescending(r => r.transform.position.z))
        {
            string sprite = renderer.sprite.name;
            if (sprite == "check_highlight")
            {
                highlighted = true;
            }
            else if (sprite == "move_tile")
            {
                shown = '*';
            }
            else if (sprite.StartsWith("white_") || sprite.StartsWith("black_"))
            {
                // The letter after the colour prefix names the kind, so "white_queen" gives Q.
                // Knights use N to avoid clashing with the king, and black pieces are written in
                // lowercase.
                char letter = sprite.EndsWith("knight") ? 'N' : char.ToUpper(sprite[6]);
                shown = sprite.StartsWith("white_") ? letter : char.ToLower(letter);
            }
        }
        return highlighted ? "[" + shown + "]" : " " + shown + " ";
    }

    private static void AppendElements(StringBuilder picture, GameObject parent, string indent)
    {
        // Each element is shown by its first matching component: button, text, input field,
        // dropdown. Anything else is a group, so its name is written and its children follow with
        // two more spaces of indent.
        foreach (GameObject element in Children(parent).Where(e => e.activeSelf))
        {
            Button button = element.GetComponent<Button>();
            TextMeshProUGUI text = element.GetComponent<TextMeshProUGUI>();
            TMP_InputField field = element.GetComponent<TMP_InputField>();
            TMP_Dropdown dropdown = element.GetComponent<TMP_Dropdown>();
            if (button != null)
            {
                Sprite sprite = element.GetComponent<Image>()?.sprite;
                // A button is written as, for example, "(Continue - disabled)". If it has an Image
                // with a sprite, that sprite's name is added.
                picture.AppendLine(indent + "(" + element.name + (sprite != null ? " " + sprite.name : "") + (button.interactable ? "" : " - disabled") + ")");
            }
            else if (text != null)
            {
                // Continuation lines of a multi-line text are indented two spaces past the
                // element.
                picture.AppendLine(indent + element.name + ": " + text.text.Replace("\n", "\n" + indent + "  "));
            }
            else if (field != null)
            {
                picture.AppendLine(indent + element.name + ": [" + field.text + "]");
            }
            else if (dropdown != null)
            {
                picture.AppendLine(indent + element.name + ": " + dropdown.value);
            }
            else
            {
                picture.AppendLine(indent + element.name + ":");
                AppendElements(picture, element, indent + "  ");
            }
        }
    }

    private static GameObject[] Children(GameObject parent)
    {
        // Returns only direct children, in creation order, found by scanning every object in the
        // scene.
        return PlayerLoop.Objects.Where(o => o.transform.parent == parent.transform).ToArray();
    }
}
