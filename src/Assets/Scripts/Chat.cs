/*
 * Holds a fixed stack of chat lines with the newest at index 0. When AddChatLine accepts a
 * message, it moves each older line down one slot and drops the oldest. Filter rejects a message
 * that contains any word from a fixed list of offensive words.
 */
using UnityEngine;
using UnityEngine.UI;

public class Chat : MonoBehaviour
{
    public GameObject ChatInput;
    public InputField inputField;

    // Max 11 lines of chat
    public int chatMaxLines = 11;
    /// <summary>
    /// Start and AddChatLine index up to chatMaxLines - 1, so chatMaxLines must not exceed the
    /// length of this array.
    /// </summary>
    public Text[] chatLines = new Text[11];

    void Start()
    {
        for (int x = 0; x < chatMaxLines; x++)
        {
            chatLines[x].text = null;
        }
    }

    public void AddChatLine(string text, Color color)
    {
        if (Filter(text) == 1)
        {
            return;
        }

        for (int x = chatMaxLines - 1; x > 0; x--)
        {
            chatLines[x].text = chatLines[x - 1].text;
            chatLines[x].color = chatLines[x - 1].color;
        }

        chatLines[0].text = text;
        chatLines[0].color = color;
    }

    public void getInputField()
    {
        inputField = ChatInput.GetComponent<InputField>();
    }

    int Filter(string text)
    {
        // Lowercases the text, turns each run of other characters into one space and pads both
        // ends, so the spaced checks match whole words only: "Hi, there!" becomes " hi there  ".
        text = " " + System.Text.RegularExpressions.Regex.Replace(text.ToLower(), "[^a-z0-9]+", " ") + " ";
        if (
                text.Contains(" fuck ")
                || text.Contains(" suck ")
                || text.Contains(" dick ")
                || text.Contains(" pussy ")
                || text.Contains(" jizz ")
                || text.Contains(" boobs ")
                || text.Contains(" cunt ")
                || text.Contains(" cock ")
                || text.Contains(" cum ")
                || text.Contains(" blowjob ")
                )
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
