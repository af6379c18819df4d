/*
 * Lets inspector checkboxes drive a dialog window, each flag acting only once because Update
 * clears it before acting.
 */
using UnityEngine;

public class DialogTest : MonoBehaviour
{
    public string dialogPath;
    public DialogWindow dialogWindow;
    public bool load;
    public int seq;
    public bool showDialog;
    public bool next;
    private DialogXMLParser parser;

    // Update is called once per frame
    void Update()
    {
        if (load)
        {
            load = false;
            parser = DialogXMLParser.Load(dialogPath);
         
        }
        if (showDialog)
        {
            showDialog = false;
            // Needs load to have run first, since parser stays null until then; seq picks the
            // sequence and is also passed to the window.
            dialogWindow.ShowDialog(parser.sequences[seq],seq);

        }
        if(next)
        {
            next = false;
            dialogWindow.ShowDialogNext();
        }
    }
}
