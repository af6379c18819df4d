/*
 * Shows a dialog sequence one line at a time. ShowPoster activates the panel and positions it
 * before the first line. Each ShowNext call then advances one line until the lines run out, and at
 * that point it hides the panel and reports the finished sequence's index to the dialog window.
 */
using TMPro;
using UnityEngine;

public class PosterDialog : MonoBehaviour
{
    public TMP_Text speakerText;
    public TMP_Text dialogText;

    protected DialogSequence sequence;
    protected int lineIndex;

    public void ShowPoster(DialogSequence seq)
    {
        sequence = seq;
        lineIndex = -1;
        gameObject.SetActive(true);
        ShowNext();
    }

    public virtual void ShowDialogLine(int index)
    {
        lineIndex = index;
        sequence.ShowLine(index, speakerText, dialogText);
        InGameUI.inst.dialogWindow.DialogLineShowed(sequence.index, index);
    }

    // "next" button
    public void ShowNext()
    {
        if (sequence == null)
        {
            return;
        }
        if (lineIndex + 1 < sequence.lines.Count)
        {
            ShowDialogLine(lineIndex + 1);
        }
        else
        {
            int seq = sequence.index;
            sequence = null;
            gameObject.SetActive(false);
            InGameUI.inst.dialogWindow.DialogSequenceEnd(seq);
        }
    }
}
