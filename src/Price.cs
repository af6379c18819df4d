/*
 * A resource type and an amount, checked or paid through the shared MyResources instance.
 */
using System;

[Serializable]
public class Price
{
    public MyResources.ResourceType type;
    public int value;

    public bool CheckResources()
    {
        return MyResources.inst.CheckResources(this);
    }

    public bool SpentResources()
    {
        return MyResources.inst.SpentResources(this);
    }
}
