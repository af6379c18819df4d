/*
 * One dialog: an ordered list of speaker and text lines, plus the dialog's index in its file.
 * ShowLine writes one line into two text fields and logs it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[Serializable]
public class DialogSequence
{
    [Serializable]
    public class Line
    {
        public string speaker;
        public string text;
    }

    public int index;
    public List<Line> lines = new List<Line>();

    public void ShowLine(int line, TMP_Text speakerText, TMP_Text lineText)
    {
        // A line number outside lines throws.
        Line l = lines[line];
        speakerText.text = l.speaker;
        lineText.text = l.text;
        Debug.Log(l.speaker + ": " + l.text);
    }
}
