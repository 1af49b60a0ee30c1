/*
 * Builds a scene of GameObjects for the project's scripts, starts it, and turns each line of
 * standard input into frames of that scene. BuildScene creates the EngineLoop first and keeps it
 * and the Automaton object in statics that Run and Show read, so it has to run before either of
 * them. Main sends every line through Run and writes what Run returns; a line that throws is
 * logged, and the next line is read. Run plays frames, calls a named public method on the
 * Automaton's three scripts, or returns Show's text picture of the labels, the cell grid and the
 * graph texture.
 */
using System;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds the scene that the engine would load, starts it, then delivers the
/// commands read from standard input as frames, clicks and UI button presses.
/// </summary>
public static class Example
{
    public static EngineLoop Scene;
    public static GameObject Automaton;

    /// <summary>
    /// Screen point (x, y) is the centre of cell column x, row y; rule cube i sits at (4 i, 53) and the
    /// start button at (34, 53).
    /// </summary>
    public static void BuildScene()
    {
        // Created before any GameObject, because each new GameObject joins the scene of the latest
        // EngineLoop; objects made earlier would get no Awake, Start, Update or raycast hits from
        // this scene.
        Scene = new EngineLoop();
        // ScreenPointToRay adds the camera position to the screen point, so a click at (x, y)
        // casts a ray from (x, y, -10) along +z.
        new GameObject("Main Camera").AddComponent<Camera>().transform.localPosition = new Vector3(0, 0, -10);

        Automaton = new GameObject("Automaton");
        Automaton.transform.localPosition = new Vector3(17.5f, 0, 0);
        CACubeScript grid = Automaton.AddComponent<CACubeScript>();
        // The prefab block sits at (-100, -100), so its own collider lies away from the cell and
        // button points that clicks aim at.
        grid.pointPrefab = Block("Cell", -100, -100).transform;
        grid.Scale = 1;
        grid.sum = new Text[16];
        for (int i = 0; i < grid.sum.Length; i++)
        {
            grid.sum[i] = new GameObject("Label " + i).AddComponent<Text>();
        }

        Interaction interaction = Automaton.AddComponent<Interaction>();
        interaction.ruleCubes = new GameObject[8];
        for (int i = 0; i < interaction.ruleCubes.Length; i++)
        {
            // Each block has unit scale, so its box spans half a unit each way: cube 0 covers x
            // -0.5 to 0.5, and cube 7 covers 27.5 to 28.5.
            interaction.ruleCubes[i] = Block("Rule " + i, 4 * i, 53);
        }
        interaction.RuleText = new GameObject("Rule Text").AddComponent<Text>();
        interaction.StartButton = Block("Start Button", 34, 53);
        interaction.StartButton.GetComponent<Renderer>().material.color = Color.green;

        autocorrelationGraph graph = Automaton.AddComponent<autocorrelationGraph>();
        Image image = new GameObject("Graph").AddComponent<Image>();
        image.enabled = false;
        graph.image = image.gameObject;
        graph.text = new GameObject("Graph Text").AddComponent<Text>();
        graph.text.enabled = false;
    }

    static GameObject Block(string name, float x, float y)
    {
        GameObject block = new GameObject(name);
        block.transform.localPosition = new Vector3(x, y, 0);
        block.AddComponent<Renderer>();
        block.AddComponent<Collider>();
        return block;
    }

    static void Main()
    {
        BuildScene();
        Scene.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Run(line));
            }
            catch (Exception e)
            {
                // the engine logs what a script throws and goes on
                Debug.Log(e);
            }
        }
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Dropping empty entries copes with repeated spaces; a blank line has no words, matches no
        // case and returns an empty string.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "click":
                // One frame with the button down, since GetMouseButtonDown is true only in that
                // frame; a missing coordinate throws, and Main logs it.
                Scene.Frame(true, new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0));
                break;
            case "frames":
                for (int i = 0; i < int.Parse(words[1]); i++)
                {
                    // Each frame is 1/60 s with the button up and the last click position kept, so
                    // "frames 60" moves the clock one second.
                    Scene.Frame(false, Input.mousePosition);
                }
                break;
            case "press":
                // The optional third word becomes a single int argument, so "press
                // PixelsUpdateButton 2" calls PixelsUpdateButton(2); without it, null passes no
                // arguments.
                object[] arguments = words.Length > 2 ? new object[] { int.Parse(words[2]) } : null;
                foreach (MonoBehaviour script in new MonoBehaviour[] { Automaton.GetComponent<CACubeScript>(), Automaton.GetComponent<Interaction>(), Automaton.GetComponent<autocorrelationGraph>() })
                {
                    // A script without a public method of that name is skipped, and every script
                    // that has one is called; DoNotWrapExceptions lets the script's own exception
                    // reach Main's log.
                    script.GetType().GetMethod(words[1])?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
                break;
            case "show":
                return Show();
        }
        return "";
    }

    static string Show()
    {
        CACubeScript grid = Automaton.GetComponent<CACubeScript>();
        Interaction interaction = Automaton.GetComponent<Interaction>();
        autocorrelationGraph graph = Automaton.GetComponent<autocorrelationGraph>();
        Image image = graph.image.GetComponent<Image>();
        StringBuilder screen = new StringBuilder();
        screen.AppendLine(interaction.RuleText.text);
        screen.AppendLine("Start button: " + (interaction.StartButton.GetComponent<Renderer>().material.color == Color.red ? "red" : "green"));
        screen.AppendLine("Labels: " + string.Join(" ", Array.ConvertAll(grid.sum, label => label.text)));
        screen.AppendLine("Graph: " + (image.enabled ? "shown, " + graph.text.text : "hidden"));
        // Rows run from maxHeight - 1 down to 0, so row 0 prints last; a black cell prints as #.
        for (int y = grid.maxHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < grid.maxDepth; x++)
            {
                screen.Append(grid.points[y * grid.maxDepth + x].GetComponent<Renderer>().material.color == Color.black ? '#' : '.');
            }
            screen.AppendLine();
        }
        if (image.enabled && image.sprite != null)
        {
            Texture2D texture = image.sprite.texture;
            // Rounding up caps the picture at 100 characters by 30 lines: a 1300 by 600 texture
            // gives blocks of 13 by 20 pixels.
            int blockWidth = (texture.width + 99) / 100;
            int blockHeight = (texture.height + 29) / 30;
            for (int top = texture.height - 1; top >= 0; top -= blockHeight)
            {
                for (int left = 0; left < texture.width; left += blockWidth)
                {
                    screen.Append(HasBlack(texture, left, Math.Max(top - blockHeight + 1, 0), blockWidth, blockHeight) ? '#' : ' ');
                }
                screen.AppendLine();
            }
        }
        return screen.ToString();
    }

    static bool HasBlack(Texture2D texture, int left, int bottom, int width, int height)
    {
        // The bounds are clamped because GetPixel wraps coordinates outside the texture, so an
        // unclamped edge block would read pixels from the opposite side.
        for (int x = left; x < Math.Min(left + width, texture.width); x++)
        {
            for (int y = bottom; y < Math.Min(bottom + height, texture.height); y++)
            {
                if (texture.GetPixel(x, y) == Color.black)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
