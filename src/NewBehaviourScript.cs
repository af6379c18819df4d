/*
 * Test toggle: ticking test makes the next Update run testobj.Noise(time) once and clear the flag.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{

    public bool test;
    public PerlinNoisedObj testobj;
	public float time;
    // Update is called once per frame
    void Update()
    {
        if (test) 
        {
            test = false;

            Test();
        }
    }
    public void Test()
    {
        testobj.Noise(time);
    }
}
