/*
 * Times two ways of testing overlap between a sensor and watch towers, 100000 passes each, and
 * writes the elapsed milliseconds to time1 and time2 for the inspector. The first pass checks
 * bounds inline; the second asks the sensor itself.
 */
using System.Diagnostics;
using UnityEngine;

public class PerfTest : MonoBehaviour
{
    public string time1;
    public string time2;
    public bool result1;
    public bool result2;
    public WatchTowerCtrl[] towers;
    public Sensor towSens;
    public BoxCollider2D sensBox;
    Stopwatch stopwatch = new Stopwatch();

    // Start is called before the first frame update
    void Start()
    {
    }
    [ContextMenu("Test")]
    public void Test()
    {
        stopwatch.Reset();
        stopwatch.Start();
        for (int i = 0; i < 100000; i++)
        {
            var sensSize = sensBox.bounds.size;
            foreach (var t in towers)
            {
                var tsize = t.bodyCollider.bounds.size;
                var vect = (Vector2)transform.position - (Vector2)t.transform.position;

                // vect runs from the tower to this object, so a negative y means this object sits
                // below the tower; result1 keeps only the last tower's outcome.
                if (vect.y < 0)
                {
                    if (Mathf.Abs(vect.y) >= sensSize.y)
                    {
                        // Horizontal test: widths 2 and 1 with a centre gap of 1 give 1 - 1.5 < 0,
                        // so the result is true.
                        result1 = Mathf.Abs(vect.x) - (sensSize.x + tsize.x) * 0.5f < 0;
                    }
                    else
                    {
                        result1 = false;
                    }
                }
                else
                {
                    if (vect.y <= tsize.y)
                        result1 = Mathf.Abs(vect.x) - (sensSize.x + tsize.x) * 0.5f < 0;
                    else
                    {
                        result1 = false;
                    }
                }



            }
        }
        stopwatch.Stop();
        time1 = stopwatch.ElapsedMilliseconds.ToString();


        // Reset clears the first timing, so time2 measures only the second loop.
        stopwatch.Reset();
        stopwatch.Start();
        for (int i = 0; i < 100000; i++)
        {
            result2 = towSens.IsOverlapped();


        }
        stopwatch.Stop();
        time2 = stopwatch.ElapsedMilliseconds.ToString();

    }

}
