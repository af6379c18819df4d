using System.Diagnostics;
using UnityEngine;

public class CastPerfTest : MonoBehaviour
{
    private Stopwatch sw = new Stopwatch();

    [ContextMenu("test1")]
    public void Test1()
    {
        sw.Reset();
        sw.Start();
        for (int i = 0; i < 1000000; i++)
        {

        }
        sw.Stop();
        UnityEngine.Debug.Log("test = " + sw.ElapsedMilliseconds + " ms");
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
