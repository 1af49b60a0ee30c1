using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Shows the autocorrelation of the values CACubeScript collects in autocorrInput as a line graph
/// drawn into a texture, with a text showing how many values were used.
/// </summary>
public class autocorrelationGraph : MonoBehaviour
{
    public GameObject image;
    public Text text;
    public int imageHeight = 600;
    public int imageWidth = 1300;

    List<float> input;

    float average1;
    float average2;
    List<float> result;


    public float[] results;
    public bool pressed;
    Texture2D texture;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Every call to doTheArt raises graphZoom until the graph fits, and only pressedReset sets it
    /// back to 1.
    /// </summary>
    private int graphZoom = 1;
    public void pressedReset()
    {
        graphZoom = 1;
    }

    private void generateArt()
    {
        result = new List<float>();
    }

    /// <summary>
    /// Runs after AutocorrelationFunction, because it reads results and draws one line segment from
    /// each lag to the next, each step being 3 pixels wide.
    /// </summary>
    private void doTheArt()
    {
        // the texture and sprite of the last press are freed before new ones are made
        if (texture != null)
        {
            Destroy(image.GetComponent<Image>().sprite);
            Destroy(texture);
        }
        texture = new Texture2D(imageWidth, imageHeight, TextureFormat.RGBA32, false);


        // extend the x axis to screen length
        while (3*results.Length/graphZoom > imageWidth - 50)
        {
            // graphZoom adds more results to one pixel
            graphZoom++;
        }

        // coordinates the points to the next one
        for (int x = 1; x < results.Length/graphZoom; x++)
        {

            // With graphZoom 2, x = 5 gives xx = 10, and xx - xx / x = 10 - 2 = 8, the previous
            // sampled lag.
            int xx = x*graphZoom;

            // values are multiplied by 10000 and rounded to enhance resolution
            float y1 = Mathf.Round(results[xx] * 10000f);
            float y2 = Mathf.Round(results[xx - xx / x] * 10000f);
          
            // Scaled by 10000 and then divided by 20000 over the height, so a value of 1 lands at
            // the top edge, -1 at the bottom, and 0 at the middle row.
            DrawLine(texture, 3 * x + 17, (Mathf.RoundToInt(y2)* imageHeight)/20000 + imageHeight / 2, 3 * x + 20,(Mathf.RoundToInt(y1) * imageHeight)/20000 + imageHeight / 2, Color.black);

        }

        // conditional loop for fitting graph in white box
        for (int x = 0; x < imageWidth; x++)
        {
            // Every pixel that isn't black becomes white, so the texture background is fully white
            // behind the line.
            for (int y = 0; y < imageHeight; y++)
            {
                if (texture.GetPixel(x, y) != Color.black)
                {
                    texture.SetPixel(x, y, Color.white);
                }
            }
        }


        texture.Apply();
        image.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, imageWidth, imageHeight), new Vector2(.5f, .5f));

    }

    /// <summary>
    /// Toggles the graph panel, and only recomputes and redraws when it is shown.
    /// </summary>
    public void buttonPressed()
    {

        if (pressed)
        {
            pressed = false;
            image.GetComponent<Image>().enabled = false;
            text.GetComponent<Text>().enabled = false;
        }
        else
        {
            pressed = true;
            image.GetComponent<Image>().enabled = true;
            text.GetComponent<Text>().enabled = true;

            Debug.Log("AUTOCORR PRESSED");
            // Reads the list by reference from CACubeScript on the same GameObject, so it must be
            // on the same object.
            input = this.GetComponent<CACubeScript>().autocorrInput;

            Debug.Log(input.FirstOrDefault());

            generateArt();
            AutocorrelationFunction(input.ToArray());
            doTheArt();
            text.text = "" + input.Count;
            Debug.Log("AUTOCORR DONE!");

        }
        

    }

    /// <summary>
    /// Fills results with one correlation per lag from 0 up to about a third of the input length,
    /// so 300 values give 100 lags.
    /// </summary>
    public void AutocorrelationFunction(float[] inputArray)
    {
        // An empty array gives a 0/0 average here, so the result is NaN.
        average1 = 0;

        // average1 = sum of all data/data amount 
        for(int i = 0; i < inputArray.Length; i++)
        {
            average1 += inputArray[i];

        }
        average1 /= inputArray.Length;

        //go through input array for Autocorrelation function
        for (int k = 0; k < inputArray.Length - 2 * inputArray.Length/3; k++)
        {
            float sum1 = 0;
            float sum2 = 0;


            // average2 = i downward sum/ data amount - k
            average2 = 0;
            // The lagged mean uses only the tail starting at k, so its value changes with each
            // lag.
            for(int i=0; i < inputArray.Length - k; i++)
            {
                average2 = average2 + inputArray[i+k];
            }
            average2 /= inputArray.Length - k;

            // the numerator for each function step
            for(int i = 0; i < inputArray.Length - k; i++)
            {
                sum1 += (inputArray[i] - average1) * (inputArray[i+k] - average2);
                
            }


            // the denominator for each function step
            for(int i = 0; i < inputArray.Length; i++)
            {
                sum2 += Mathf.Pow((inputArray[i] - average1), 2);
            }

            // the result is added to the list
            result.Add(sum1/sum2);
            Debug.Log("SUM1/SUM2 :::" + (sum1 / sum2));
        }

        // conversion from list to array
        results = result.ToArray();
        
    }

    // Bresenham line algorithm
    // https://stackoverflow.com/a/30410891
    private void DrawLine(Texture2D tex, int x0, int y0, int x1, int y1, Color col)
    {
        int dy = y1 - y0;
        int dx = x1 - x0;
        int stepx, stepy;

        if (dy < 0) { dy = -dy; stepy = -1; }
        else { stepy = 1; }
        if (dx < 0) { dx = -dx; stepx = -1; }
        else { stepx = 1; }
        dy <<= 1;
        dx <<= 1;

        float fraction = 0;

        tex.SetPixel(x0, y0, col);
        if (dx > dy)
        {
            fraction = dy - (dx >> 1);
            while (Mathf.Abs(x0 - x1) > 1)
            {
                if (fraction >= 0)
                {
                    y0 += stepy;
                    fraction -= dx;
                }
                x0 += stepx;
                fraction += dy;
                tex.SetPixel(x0, y0, col);
            }
        }
        else
        {
            fraction = dx - (dy >> 1);
            while (Mathf.Abs(y0 - y1) > 1)
            {
                if (fraction >= 0)
                {
                    x0 += stepx;
                    fraction -= dy;
                }
                y0 += stepy;
                fraction += dx;
                tex.SetPixel(x0, y0, col);
            }
        }
    }

}
