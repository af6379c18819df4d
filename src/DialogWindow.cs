/*
 * Dialog box that steps through a DialogSequence one line at a time. ShowDialog resets to before
 * the first line and shows it. Each ShowDialogNext advances, raising onDialogLineShowed one frame
 * later; after the last line it hides the window and raises onDialogSequenceEnd with the sequence
 * index. A null sequence marks the window as idle.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class DialogWindow : MonoBehaviour
{
    public TMP_Text speakerText;
    public TMP_Text dialogText;

    public event Action<int> onDialogSequenceEnd;
    public event Action<int, int> onDialogLineShowed;

    private DialogSequence sequence;
    private int seqIndex;
    private int lineIndex;

    public void ShowDialog(DialogSequence seq, int index)
    {
        sequence = seq;
        seqIndex = index;
        lineIndex = -1;
        gameObject.SetActive(true);
        ShowDialogNext();
    }

    // "next" button
    public void ShowDialogNext()
    {
        // Pressing next with no dialog running, or after one has ended, does nothing.
        if (sequence == null)
        {
            return;
        }
        lineIndex++;
        if (lineIndex < sequence.lines.Count)
        {
            sequence.ShowLine(lineIndex, speakerText, dialogText);
            // The indices are passed by value, so the delayed event reports this line even if
            // another dialog starts before the next frame.
            StartCoroutine(LineShowed(seqIndex, lineIndex));
        }
        else
        {
            // Cleared before the end event is raised, so handlers see IsShowed as false and can
            // start a new dialog, which reactivates the window.
            sequence = null;
            gameObject.SetActive(false);
            DialogSequenceEnd(seqIndex);
        }
    }

    // the line is on screen from the next frame
    IEnumerator LineShowed(int seq, int line)
    {
        yield return null;
        DialogLineShowed(seq, line);
    }

    public bool IsShowed()
    {
        return sequence != null;
    }

    // posters report their lines through the same events
    public void DialogLineShowed(int seq, int line)
    {
        if (onDialogLineShowed != null)
        {
            onDialogLineShowed(seq, line);
        }
    }

    public void DialogSequenceEnd(int seq)
    {
        if (onDialogSequenceEnd != null)
        {
            onDialogSequenceEnd(seq);
        }
    }
}
