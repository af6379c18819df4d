/*
 * Counter label showing collected against the target as "collected/toWin", for example 3/10;
 * SetValue stores both numbers and redraws the label.
 */
using TMPro;
using UnityEngine;

public class CollectableDisp : MonoBehaviour
{
    public TMP_Text valueText;
    public int collected;
    public int toWin;

    public void SetValue(int _collected, int _toWin)
    {
        collected = _collected;
        toWin = _toWin;
        valueText.text = collected + "/" + toWin;
    }
}
