/*
 * Drives a scene built by Example through Example.Run commands and checks what the scripts leave
 * behind: cell values, block colours, label texts, the rule text and the graph texture. The
 * constructor runs before each test, and the helpers read the 36 by 50 grid through its flat
 * arrays. In those arrays cell (x, y) sits at index y * 36 + x, and row 49 is the top row that
 * clicks edit.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Interaction keeps the rule and the power in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene as the example builds it, with the rule and power cleared, and
/// drives it with the example's commands. Rule cube i sits at (4 i, 53), the start button at (34, 53).
/// </summary>
public class SceneTests
{
    /// <summary>
    /// Clicks rule cube 4; cube i carries the bit value 2^i, so this click alone makes rule 16.
    /// </summary>
    const string Rule16 = "click 16 53";

    public SceneTests()
    {
        // These statics outlive each scene, so they are cleared before the new scene is built.
        Interaction.Power_ON = 0;
        Array.Clear(Interaction.CArules);
        Example.BuildScene();
        Example.Scene.Start();
    }

    static CACubeScript Grid => Example.Automaton.GetComponent<CACubeScript>();
    static Interaction Picks => Example.Automaton.GetComponent<Interaction>();
    static autocorrelationGraph Graph => Example.Automaton.GetComponent<autocorrelationGraph>();

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Example.Run(line);
        }
    }

    /// <summary>
    /// Row y as 36 digits, the cell values in column order.
    /// </summary>
    static string Row(int y) => string.Concat(Grid.cells.Skip(y * 36).Take(36));

    /// <summary>A row with the given columns set.</summary>
    static string Dots(params int[] columns) => string.Concat(Enumerable.Range(0, 36).Select(x => columns.Contains(x) ? '1' : '0'));

    static Color ColourOf(GameObject block) => block.GetComponent<Renderer>().material.color;

    static Color CellColour(int x, int y) => ColourOf(Grid.points[y * 36 + x].gameObject);

    /// <summary>
    /// The labels summed as integers, which is the number of counted generations while the labels
    /// show counts rather than shares.
    /// </summary>
    static int Counted() => Grid.sum.Sum(label => int.Parse(label.text));

    static string[] Labels() => Grid.sum.Select(label => label.text).ToArray();

    [Fact]
    public void StartLaysOutTheGridAndZeroesTheLabels()
    {
        // Each cell's world position equals its column and row at unit size, which is what lets a
        // click at (x, y) hit cell (x, y).
        Assert.Equal(36 * 50, Grid.points.Length);
        Assert.Equal(new Vector3(0, 0, 0), Grid.points[0].position);
        Assert.Equal(new Vector3(35, 49, 0), Grid.points[49 * 36 + 35].position);
        Assert.Equal(Vector3.one, Grid.points[0].lossyScale);
        Assert.All(Labels(), text => Assert.Equal("0", text));
        Assert.Equal("Rule: 0", Picks.RuleText.text);
    }

    [Fact]
    public void ClickingRuleCubesTogglesTheRule()
    {
        // Cubes 1 to 4 give 2 + 4 + 8 + 16 = 30.
        Run("click 4 53", "click 8 53", "click 12 53", Rule16);
        Assert.Equal(new[] { 0, 1, 1, 1, 1, 0, 0, 0 }, Interaction.CArules);
        Assert.Equal("Rule: 30", Picks.RuleText.text);
        Assert.Equal(Color.black, ColourOf(Picks.ruleCubes[2]));

        // A second click on cube 2 clears its value 4: 30 - 4 = 26.
        Run("click 8 53");
        Assert.Equal("Rule: 26", Picks.RuleText.text);
        Assert.Equal(Color.white, ColourOf(Picks.ruleCubes[2]));
    }

    [Fact]
    public void StartButtonRunsAGenerationAFrameUntilPressedAgain()
    {
        // rule 16 moves a lone seed one column right each generation
        Run(Rule16, "click 18 49", "click 34 53", "frames 60");
        Assert.Equal(Color.red, ColourOf(Picks.StartButton));
        int generations = Counted();
        Assert.InRange(generations, 55, 60);
        // The seed moves one column per generation and wraps at 36: 58 generations put it at (18 +
        // 58) % 36 = 4.
        Assert.Equal(Dots((18 + generations) % 36), Row(49));

        Run("click 34 53", "frames 30");
        Assert.Equal(0, Interaction.Power_ON);
        Assert.Equal(Color.green, ColourOf(Picks.StartButton));
        Assert.Equal(generations, Counted());
    }

    [Fact]
    public void OnlyTopRowCellsToggleOnClick()
    {
        Run("click 18 49");
        Assert.Equal(Dots(18), Row(49));
        Assert.Equal(Color.black, CellColour(18, 49));

        // The second click clears the seed; row 48 is not editable, and (60, 20) hits no block.
        Run("click 18 49", "click 18 48", "click 60 20");
        Assert.All(Grid.cells, cell => Assert.Equal(0, cell));
        Assert.Equal(Color.white, CellColour(18, 49));
        Assert.Equal(Color.white, CellColour(18, 48));
    }

    [Fact]
    public void StepButtonsAdvanceOneOrTenGenerationsRunAndPause()
    {
        // Argument 1 steps once, from 18 to 19; argument 2 then steps ten times, from 19 to 29.
        Run(Rule16, "click 18 49", "press PixelsUpdateButton 1");
        Assert.Equal(Dots(19), Row(49));
        Run("press PixelsUpdateButton 2");
        Assert.Equal(Dots(29), Row(49));

        Run("click 34 53", "frames 10");
        Assert.Equal(Dots(29), Row(49));
        // Argument 3 lets the frames advance the row, and argument 0 stops it again.
        Run("press PixelsUpdateButton 3", "frames 10");
        Assert.NotEqual(Dots(29), Row(49));
        string paused = Row(49);
        Run("press PixelsUpdateButton 0", "frames 10");
        Assert.Equal(paused, Row(49));
    }

    [Fact]
    public void RandomizeDrawsARandomTopRow()
    {
        Run("press Randomize");
        Assert.Contains('0', Row(49));
        Assert.Contains('1', Row(49));
        for (int x = 0; x < 36; x++)
        {
            Assert.Equal(Grid.cells[49 * 36 + x] == 1 ? Color.black : Color.white, CellColour(x, 49));
        }
    }

    [Fact]
    public void ResetClearsTheRowTheCountsAndTheSequence()
    {
        Run("click 4 53", "click 18 49", "press PixelsUpdateButton 1", "press PixelsUpdateButton 1", "press Reset");
        Assert.All(Grid.cells, cell => Assert.Equal(0, cell));
        Assert.Equal(Color.white, CellColour(17, 49));
        Assert.All(Labels(), text => Assert.Equal("0", text));
        Assert.Equal(new float[] { 1 }, Grid.autocorrInput);
    }

    [Fact]
    public void EachRowFollowsTheRuleWrappingAtTheEdges()
    {
        // Rule 30 with a seed in column 35: the next row blackens the seed's left neighbour, the
        // seed's own column, and column 0 as its right neighbour across the edge.
        Run("click 4 53", "click 8 53", "click 12 53", Rule16, "click 35 49");
        Grid.StateUpdate();
        Assert.Equal(Dots(0, 34, 35), Row(48));
        Assert.Equal(Color.black, CellColour(0, 48));
        Assert.Equal(Color.white, CellColour(1, 48));
    }

    [Fact]
    public void LeftEdgeColumnReadsItsOwnNeighbours()
    {
        // rule 204 keeps every cell as it is
        Run("click 8 53", "click 12 53", "click 24 53", "click 28 53", "click 0 49", "press PixelsUpdateButton 1");
        // Cubes 2, 3, 6 and 7 make 4 + 8 + 64 + 128 = 204, so one step copies column 0 down all 50
        // rows.
        Assert.All(Enumerable.Range(0, 50), y => Assert.Equal(Dots(0), Row(y)));

        // Moving the seed to column 1 and stepping rewrites every row below the top, so column 0
        // turns white in row 0 as well.
        Run("click 0 49", "click 1 49", "press PixelsUpdateButton 1");
        Assert.All(Enumerable.Range(0, 50), y => Assert.Equal(Dots(1), Row(y)));
        Assert.Equal(Color.white, CellColour(0, 0));
    }

    [Fact]
    public void FourFixedCellsAreCountedAsAFourBitValue()
    {
        // rule 51 inverts each row, so from a blank top row 138 and 115 stay white and 73 and 29 turn black
        Run("click 0 53", "click 4 53", Rule16, "click 20 53");
        Grid.StateUpdate();
        // Cubes 0, 1, 4 and 5 make 1 + 2 + 16 + 32 = 51; one update counts the value 3 once and
        // starts the sequence with it.
        Assert.Equal("1", Grid.sum[3].text);
        Assert.Equal(new float[] { 3 }, Grid.autocorrInput);

        // one step turns the top row black, and the bits the other way round
        Run("press PixelsUpdateButton 1");
        Assert.Equal("1", Grid.sum[12].text);
        Assert.Equal(new float[] { 3, 12 }, Grid.autocorrInput);
        Assert.Equal(2, Counted());
    }

    [Fact]
    public void PercentageShowsSharesAndBackCounts()
    {
        Run("click 0 53", "click 4 53", Rule16, "click 20 53");
        // Three steps count 3 once and 12 twice, so the shares are 1/3 and 2/3 to two places,
        // while a value never seen stays 0.
        Run("press PixelsUpdateButton 1", "press PixelsUpdateButton 1", "press PixelsUpdateButton 1", "press PercentagePress");
        Assert.Equal("0.33", Grid.sum[3].text);
        Assert.Equal("0.67", Grid.sum[12].text);
        Assert.Equal("0", Grid.sum[0].text);

        Run("press PixelsUpdateButton 1");
        // The shares follow each new step while they are shown: a fourth step makes 3 count twice
        // out of four, 0.5.
        Assert.Equal("0.5", Grid.sum[3].text);
        Run("press PercentagePress");
        // Pressing again goes back to counts, 2 and 2.
        Assert.Equal("2", Grid.sum[3].text);
        Assert.Equal("2", Grid.sum[12].text);
    }

    /// <summary>
    /// Returns the rightmost column that holds a black pixel, or -1 for none: how far right the
    /// plot reaches.
    /// </summary>
    static int RightmostBlack(Texture2D texture)
    {
        for (int x = texture.width - 1; x >= 0; x--)
        {
            for (int y = 0; y < texture.height; y++)
            {
                if (texture.GetPixel(x, y) == Color.black)
                {
                    return x;
                }
            }
        }
        return -1;
    }

    static Texture2D GraphTexture => Graph.image.GetComponent<Image>().sprite.texture;

    [Fact]
    public void GraphButtonDrawsTheAutocorrelationAndHidesIt()
    {
        Run("click 4 53", "click 8 53", "click 12 53", Rule16, "click 18 49", "click 34 53", "frames 120", "press buttonPressed");
        Assert.True(Graph.image.GetComponent<Image>().enabled);
        Assert.Equal("" + Grid.autocorrInput.Count, Graph.text.text);
        // The results hold count / 3 + 1 values, 40 for 119 entries, and the first value is 1 to
        // three decimals.
        Assert.Equal(Grid.autocorrInput.Count / 3 + 1, Graph.results.Length);
        Assert.Equal(1, Graph.results[0], 3);
        Assert.Equal((1300, 600), (GraphTexture.width, GraphTexture.height));
        Assert.InRange(RightmostBlack(GraphTexture), 100, 200);

        Run("press buttonPressed");
        Assert.False(Graph.image.GetComponent<Image>().enabled);
        Assert.False(Graph.text.enabled);

        // under rule 16 a lone seed comes back every 36 generations, a correlation no lag may score above 1
        Run("click 4 53", "click 8 53", "click 12 53", "press Reset", "click 18 49", "frames 120", "press buttonPressed");
        // Cubes 1 to 3 are clicked off to leave rule 16, and the start button is still on from
        // before, so the 120 frames add generations after Reset.
        Assert.InRange(Graph.results.Skip(1).Max(), 0.5f, 1f);
    }

    [Fact]
    public void LongSequenceFitsTheGraphUntilPressedReset()
    {
        Run("click 4 53", "click 8 53", "click 12 53", Rule16, "click 18 49", "click 34 53", "frames 3000", "press buttonPressed");
        Assert.InRange(Grid.autocorrInput.Count, 2900, 3000);
        // After 3000 frames the plot stops at least 31 pixels short of the right edge, and that
        // edge stays white at mid-height.
        Assert.InRange(RightmostBlack(GraphTexture), 0, 1300 - 31);
        Assert.Equal(Color.white, GraphTexture.GetPixel(1299, 300));

        // the zoom stays up for a shorter sequence until pressedReset
        Run("press buttonPressed", "press Reset", "frames 300", "press buttonPressed");
        Assert.InRange(RightmostBlack(GraphTexture), 0, 200);
        Run("press buttonPressed", "press pressedReset", "press buttonPressed");
        // After pressedReset, the same shorter sequence reaches between columns 250 and 400.
        Assert.InRange(RightmostBlack(GraphTexture), 250, 400);
    }
}
