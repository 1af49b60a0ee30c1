/*
 * Runs a two-state, one-dimensional cellular automaton on a grid of instantiated cubes. The top
 * row holds the current generation, and every row below is rebuilt from the row above it using the
 * eight-entry table Interaction.CArules. A step copies the row under the top into the top. Steps
 * run continuously from a coroutine, or one or ten at a time from PixelsUpdateButton. After each
 * full update, four fixed cells are read as a 4-bit value that is counted for the UI labels and
 * appended to autocorrInput.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CACubeScript : MonoBehaviour
{
    public Transform pointPrefab;

    public int maxDepth = 36;
    public int maxHeight = 50;
    public float Scale;

    public Transform[] points;

    /// <summary>
    /// Values 0 or 1 in the same order as points, index y * maxDepth + x, so the last maxDepth
    /// entries are the top row.
    /// </summary>
    public int[] cells;

    int state = 3;

    int updated;

    public Text[] sum;

    /// <summary>
    /// One count per 4-bit value read in StateUpdate, so sum needs at least 16 labels.
    /// </summary>
    int[] sums; // store the random numbers

    // percentage thingy
    float generatedNumbers;
    bool percentage;

    public List<float> autocorrInput;
    void Awake()
    {
        //total area 36x50
        points = new Transform[maxDepth * maxHeight];
        cells = new int[maxDepth * maxHeight];

        for (int i = 0; i < points.Length; i++)
        {
            Transform point = Instantiate(pointPrefab);

            point.localScale = Vector3.one * Scale;
            point.SetParent(transform, false);
            points[i] = point;
        }


        for (int y = 0; y < maxHeight; ++y)
        {
            for (int x = 0; x < maxDepth; ++x)
            {
                // Columns are centred on the parent: with maxDepth 36 and Scale 1, x = 0 sits at
                // -17.5 and x = 35 at 17.5, while rows rise from y = 0.
                points[y * maxDepth + x].localPosition = new Vector3((x * Scale) + (Scale / 2) - (maxDepth * Scale / 2), y * Scale, 0);

            }
        }
    }

    void Start()
    {
        autocorrInput = new List<float>();
        // sums must exist before TextReset, which clears it together with the labels.
        sums = new int[sum.Length];
        TextReset();
        StartCoroutine(PixelsUpdateInfinite());
    }



    IEnumerator PixelsUpdateInfinite()
    {
        Debug.Log("WAITING 0.1 SECONDS");

        while (true)
        {
            // Polls every 0.05 s while power is off; while on, it steps every 0.01 s as long as
            // state stays 3, otherwise it idles until state returns to 3.
            if (Interaction.Power_ON == 1)
            {


                while (state == 3  && Interaction.Power_ON == 1)
                {

                    StateUpdate();
                    // The row under the top was just derived from the old top row, so copying it
                    // up advances one generation.
                    for (int i = cells.Length - 1; i >= cells.Length - maxDepth; i--)
                    {
                        cells[i] = cells[(i - maxDepth)];
                    }
                    yield return new WaitForSeconds(.01f);
                }
                yield return new WaitForSeconds(.01f);
            }
            else
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
    public void PixelsUpdateButton(int x)
    {
        state = x;

        // Mode 1 is a single step; any value other than 1, 2 or 3 only pauses the coroutine.
        if (state == 1)
        {
            // resuming from pause gets the new top row down
            partialUpdate();
            for (int i = cells.Length - 1; i >= cells.Length - maxDepth; i--)
            {
                
                    cells[i] = cells[(i - maxDepth)];
            }
            StateUpdate();
        }
        if (state == 2)
        {
            partialUpdate();
            for (int i = cells.Length - 1; i >= cells.Length - maxDepth; i--)
            {
                
                    // Row k below the top holds generation k, so copying from ten rows down jumps
                    // ten generations.
                    cells[i] = cells[(i - 10*maxDepth)];
            }
            StateUpdate();
        }
    }
    public void Reset()
    {
        // Clearing the top row is enough because StateUpdate rebuilds every row below from it.
        for (int i = cells.Length - 1; i >= cells.Length - maxDepth; i--)
        {
            cells[i] = 0;
        }

        StateUpdate();
        // Runs after StateUpdate so the value counted by that update is cleared as well.
        TextReset();
        autocorrInput = new List<float>();
        autocorrInput.Add(1);
    }
    
    public void Randomize()
    {
        for (int i = cells.Length - 1; i >= cells.Length - maxDepth; i--)
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.5)
            {
                cells[i] = 0;
            }
            else
            {
                cells[i] = 1;
            }
        }
        StateUpdate();

    }

    public void TextReset()
    {
        for (int j = 0; j < sum.Length; j++)
        {
            sum[j].text = "0";
            sums[j] = 0;
        }
    }


    // calculates the percentage of the random numbers, or show the regular integers
    public void PercentagePress()
    {
        if (!percentage)
        {
            percentage = true;
        } 
        else
        {
            percentage = false;
        }

        if(percentage)
        {
            generatedNumbers = 0;

            for (int k = 0; k < sums.Length; k++)
            {
                generatedNumbers += sums[k];
            }

            for (int i = 0; i < sum.Length; i++)
            {
                // Shares are rounded to two decimals, for example 37 of 120 gives 0.31; with none counted yet they are 0.
                sum[i].text = "" + (generatedNumbers == 0 ? 0 : (Mathf.Round(sums[i] / generatedNumbers * 100) / 100));
            }
        }
        else
        {
            for(int i = 0; i < sum.Length; i++)
            {
                sum[i].text = "" + sums[i];
            }
        }
    }

    public void StateUpdate() 
    {

        // The target t = cells.Length - maxDepth - 1 - i walks from the row under the top down to
        // 0, so each row is written after the one above it. Its neighbours are t + maxDepth - 1, t
        // + maxDepth and t + maxDepth + 1.
        for (int i = 0; i < cells.Length - maxDepth; ++i)
        {
            // Interior column: left*4 + centre*2 + right selects CArules[j], e.g. neighbours 1, 1,
            // 0 give j = 6.
            if ((cells.Length - i) % maxDepth != 0 && (cells.Length - 1 - i) % maxDepth != 0)
            {
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length - (i + 2)] * 4 + cells[cells.Length - (i + 1)] * 2 + cells[cells.Length - (i)] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }
            else if ((cells.Length - i) % maxDepth == 0)
            {
                // Rightmost column: the right neighbour wraps to t + 1, the leftmost cell of the
                // row above.
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length - (i + 2)] * 4 + cells[cells.Length - (i + 1)] * 2 + cells[cells.Length - (i + maxDepth)] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }
            else
            {
                // Leftmost column: the left neighbour wraps to t + 2 * maxDepth - 1, the rightmost
                // cell of the row above.
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length + maxDepth - i - 2] * 4 + cells[cells.Length - i - 1] * 2 + cells[(cells.Length - (i))] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }

        }



        for (int i = 0; i < cells.Length; i ++)
        {
            if (cells[i] == 1)
            {
                points[i].GetComponent<Renderer>().material.color = Color.black;
            }
            else
            {
                points[i].GetComponent<Renderer>().material.color = Color.white;
            }

        }

        // Cells 138, 115, 73 and 29 are bits 3 to 0, giving 0 to 15; e.g. 1, 0, 1, 1 gives 11.
        sums[cells[138] * 8 + cells[115] * 4 + cells[73] * 2 + cells[29]]++;

        // append the bin to autocorrelation
        autocorrInput.Add(cells[138] * 8 + cells[115] * 4 + cells[73] * 2 + cells[29]);
        // Every share changes, so all labels are refreshed; generatedNumbers is at least 1 here
        // because of the increment above.
        if (percentage) 
        {
            
            generatedNumbers = 0;
            for (int j = 0; j < sums.Length; j++)
            {
                generatedNumbers += sums[j];
            }

            for (int j = 0; j < sum.Length; j++)
            {
                sum[j].text = "" + ((Mathf.Round(sums[j] / generatedNumbers * 100) / 100));
            }
        }
        else
        {
            // Only the label of the value just counted changes.
            sum[cells[138] * 8 + cells[115] * 4 + cells[73] * 2 + cells[29]].text = "" + sums[cells[138] * 8 + cells[115] * 4 + cells[73] * 2 + cells[29]];
        }
    }

    /// <summary>
    /// Same neighbourhood pass as StateUpdate, without recolouring or counting, so the rows below
    /// can reflect top-row toggles before one is copied up.
    /// </summary>
    public void partialUpdate()
    {
        for (int i = 0; i < cells.Length - maxDepth; ++i)
        {
            if ((cells.Length - i) % maxDepth != 0 && (cells.Length - 1 - i) % maxDepth != 0)
            {
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length - (i + 2)] * 4 + cells[cells.Length - (i + 1)] * 2 + cells[cells.Length - (i)] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }
            else if ((cells.Length - i) % maxDepth == 0)
            {
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length - (i + 2)] * 4 + cells[cells.Length - (i + 1)] * 2 + cells[cells.Length - (i + maxDepth)] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }
            else
            {
                for (int j = 0; j < Interaction.CArules.Length; j++)
                {
                    if (cells[cells.Length + maxDepth - i - 2] * 4 + cells[cells.Length - i - 1] * 2 + cells[(cells.Length - (i))] == j)
                    {
                        cells[(cells.Length - (maxDepth + i + 1))] = Interaction.CArules[j];
                    }
                }
            }

        }
    }

}
