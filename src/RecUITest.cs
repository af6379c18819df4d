/*
 * Forwards inspector checkboxes and context-menu commands to the shared MyResources instance, so
 * resources can be changed, checked, hidden or shown while the scene runs.
 */
using UnityEngine;

public class RecUITest : MonoBehaviour
{
    public MyResources.ResourceType res;
    public int value;
    public Price price;
    public bool add;
    public bool spend;
    public bool hide;
    public bool show;
    // Update is called once per frame
    void Update()
    {
        // Each flag runs its action and is then cleared, so it fires once; flags set together run
        // in this order within one frame.
        if (add)
        {
            AddRes();
            add = false;
        }
        if(spend)
        {
            SpendRes();
            spend = false;
        }
        if(hide)
        {
            Hide();
            hide = false;
        }
        if(show)
        {
            Show();
            show = false;
        }
    }
    [ContextMenu("AddRes")]
    public void AddRes()
    {
        MyResources.inst.AddResource(res, value);
    }
    [ContextMenu("SpendRes")]
    public void SpendRes()
    {
        // The returned value is only logged, so it can be compared with CheckRes on the same
        // price.
        var result = MyResources.inst.SpentResources(price);
        Debug.Log("result " + result);
    }
    [ContextMenu("CheckRes")]
    public void CheckRes()
    {
        var result = MyResources.inst.CheckResources(price);
        Debug.Log("result " + result);
    }

    [ContextMenu("hide")]
    public void Hide()
    {
        MyResources.inst.HideResources();
    }
    [ContextMenu("show")]
    public void Show()
    {
        MyResources.inst.ShowResources();
    }
}
