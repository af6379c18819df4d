/*
 * Records each scroll item's position at start and, when testToPos is set, jumps the scroll
 * content to the chosen item; locPos mirrors the live content position for inspection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TestScrollSnap : MonoBehaviour
{
    public ScrollRect rect;
    private List<Vector3> positions;
    public bool testToPos;
    public int testPosNum;
    public Vector3 locPos;
    private void Start()
    {
        positions = new List<Vector3>(rect.content.childCount);
        foreach (RectTransform rt in rect.content)
        {
            var pos = rt.localPosition;
            // The content moves opposite to the item, so x is negated and y is kept.
            pos.x = -pos.x;
            positions.Add(pos);
        }

    }
    void Update()
    {
        locPos = rect.content.localPosition;
        if (testToPos)
        {
            rect.content.localPosition = positions[testPosNum];
            testToPos = false;
        }

    }
}
