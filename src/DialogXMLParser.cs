/*
 * Loads dialog sequences from an XML text asset in Resources. Each sequence child of the root
 * element becomes a DialogSequence numbered by its position, and each line inside it becomes a
 * line with its speaker attribute and trimmed text. A missing asset logs an error and returns a
 * parser with no sequences.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Dialog file in Resources:
// <dialog><sequence><line speaker="Bob">Text</line>...</sequence>...</dialog>
public class DialogXMLParser
{
    public List<DialogSequence> sequences = new List<DialogSequence>();

    public static DialogXMLParser Load(string path)
    {
        DialogXMLParser parser = new DialogXMLParser();
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("Dialog file not found: " + path);
            return parser;
        }

        XmlDocument doc = new XmlDocument();
        // Only a missing asset is handled; malformed XML throws here.
        doc.LoadXml(asset.text);
        foreach (XmlNode seqNode in doc.DocumentElement.SelectNodes("sequence"))
        {
            DialogSequence seq = new DialogSequence();
            // The index equals the sequence's position in sequences, so sequences[i].index is i.
            seq.index = parser.sequences.Count;
            foreach (XmlNode lineNode in seqNode.SelectNodes("line"))
            {
                // A line without a speaker attribute gets an empty speaker.
                XmlAttribute speaker = lineNode.Attributes["speaker"];
                seq.lines.Add(new DialogSequence.Line
                {
                    speaker = speaker != null ? speaker.Value : string.Empty,
                    text = lineNode.InnerText.Trim()
                });
            }
            parser.sequences.Add(seq);
        }
        return parser;
    }
}
