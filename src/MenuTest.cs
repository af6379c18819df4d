using UnityEngine;
using MyMenus;
public class MenuTest : MonoBehaviour
{
	public string[] menusNames;
	public MenuManager manager;

	public void CallTest(int num)
	{
		manager.ShowWindow(menusNames[num]);
	}
	// Start is called before the first frame update
	void Start()
    {
		CallTest(0);
	}

    // Update is called once per frame
    void Update()
    {
        
    }
}
