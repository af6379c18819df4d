/*
 * Test component whose Test method logs an error-level message.
 */
using UnityEngine;

public class TestClass : MonoBehaviour
{

    public void Test()
    {
        Debug.LogError("class1");
    }

}
