/*
 * Handles left clicks by raycasting from the main camera and toggling whatever was hit. A rule
 * cube flips its entry in the static CArules table, the start button flips the static Power_ON
 * flag, and a top-row cube of the CACubeScript on the same GameObject flips its cell. CACubeScript
 * reads these static fields to step the automaton. RuleText shows the rule number rebuilt after
 * each rule change.
 */
using UnityEngine;
using UnityEngine.UI;
public class Interaction : MonoBehaviour
{

    public static int Power_ON = 0;

    /// <summary>
    /// Entry j is the new cell value for the neighbourhood left*4 + centre*2 + right = j, which is
    /// why printArray's weighted sum gives the rule number.
    /// </summary>
    public static int[] CArules = new int[8];

    public GameObject[] ruleCubes;
    public Text RuleText;
    public GameObject StartButton;


    float rule;

    void Start()
    {
        RuleText.text = "Rule: 0";
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider != null)
                {
                    for (int i = 0; i < ruleCubes.Length; i++)
                    {
                        // Rule cube i maps to CArules[i]; black means 1, white 0.
                        if (hit.collider.gameObject == ruleCubes[i])
                        {
                            if (CArules[i] == 1)
                            {
                                CArules[i] = 0;
                                ruleCubes[i].GetComponent<Renderer>().material.color = Color.white;
                                printArray(CArules);
                                //turn off
                            }
                            else
                            {
                                CArules[i] = 1;
                                ruleCubes[i].GetComponent<Renderer>().material.color = Color.black;
                                Debug.Log(CArules);
                                printArray(CArules);
                            }
                            
                        }
                    }

                    if (hit.collider.gameObject == StartButton)
                    {
                        // Red marks running, green stopped.
                        if( Power_ON == 0)
                        {
                            Power_ON = 1;

                            StartButton.GetComponent<Renderer>().material.color = Color.red;
                        } else
                        {
                            Power_ON = 0;

                            StartButton.GetComponent<Renderer>().material.color = Color.green;
                        }
                                
                    }
                    for (int i = 0; i < this.GetComponent<CACubeScript>().points.Length; i++)
                    {
                        // Only indices from cells.Length - maxDepth up, the top row, can be
                        // toggled, since lower rows are rebuilt from it on the next update.
                        if (hit.collider.transform == this.GetComponent<CACubeScript>().points[i] && i > this.GetComponent<CACubeScript>().cells.Length - 1 - this.GetComponent<CACubeScript>().maxDepth)
                        {
                            Debug.Log("hit");
                            if (this.GetComponent<CACubeScript>().cells[i] == 1)
                            {
                                this.GetComponent<CACubeScript>().cells[i] = 0;
                                this.GetComponent<CACubeScript>().points[i].GetComponent<Renderer>().material.color = Color.white;
                            }
                            else
                            {
                                this.GetComponent<CACubeScript>().cells[i] = 1;
                                this.GetComponent<CACubeScript>().points[i].GetComponent<Renderer>().material.color = Color.black;
                            }
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Sums 2^i for each set entry of CArules, e.g. entries 1, 3, 4 and 6 give 2 + 8 + 16 + 64 =
    /// 90; the logged list runs from entry 7 down to 0.
    /// </summary>
    private void printArray(int[] array)
    {
        string result = "";
        rule = 0;
        for (int i = CArules.Length-1; i >= 0; i--)
        {
            result += CArules[i] + ", ";
            rule += Mathf.Pow(2, i) * CArules[i];
        }
        
        Debug.Log(result);
        Debug.Log("Rule " + rule);

        RuleText.text = "Rule: " + rule;
    }
}
