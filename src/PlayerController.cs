/*
 * Reads one Rewired player's buttons each frame and drives the scene from them. "Click" keys the
 * Morse device, while "Look" and "Cheat" ease the head and cheat-sheet scroll toward 1 while held
 * and toward 0 when released. The Morse device's events fill a speech bubble with raw dots and
 * dashes and the decoded letters. Each completed word is passed on through answeredQuestion. The
 * wordCompleted and letterCompleted flags put off clearing the texts until the next input, so
 * finished output stays visible until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Rewired;
using Debug = UnityEngine.Debug;

using Stopwatch = System.Diagnostics.Stopwatch;


public class PlayerController : MonoBehaviour
{
    public delegate void MadeAnswer(string givenAnswer);
    public event MadeAnswer answeredQuestion;

    public int playerId = 0;
    /// <summary>
    /// Resolved in Start from playerId; ControlStuff dereferences it every frame.
    /// </summary>
    private Player player;

    public MorseDeviceController morseCodeDevice;
    public HeadMovementController head;
    public ShiftController cheatSheet;

    public GameObject morseBubble;
    public Text rawMorseText;
    public Text morseResult;

    private bool wordCompleted = false;
    private bool letterCompleted = false;

    private void Start()
    {
        player = ReInput.players.GetPlayer(playerId);
        // Events are subscribed only here, so a device assigned after Start would have its events
        // unhandled.
        if (morseCodeDevice != null)
        {
            morseCodeDevice.OnMorseUnit += MorseCodeDevice_OnMorseUnit;
            morseCodeDevice.OnLetter += MorseCodeDevice_OnLetter;
            morseCodeDevice.OnWord += MorseCodeDevice_OnWord;
        }
    }

    /// <summary>
    /// A finished word turns the result text green, is forwarded as the answer, and hides the
    /// bubble.
    /// </summary>
    private void MorseCodeDevice_OnWord(string word)
    {
        if (morseResult)
        {
            morseResult.text = word;
            morseResult.color = Color.green;
        }
        wordCompleted = true;
        if (answeredQuestion != null) answeredQuestion.Invoke(word);
        morseBubble.SetActive(false);
    }

    private void MorseCodeDevice_OnLetter(char letter)
    {
        // Only the first letter after a finished word clears that word and turns the text back to
        // black.
        if (wordCompleted)
        {
            if (morseResult)
            {
                morseResult.text = "";
                morseResult.color = Color.black;
            }
            wordCompleted = false;
        }
        if (morseResult) morseResult.text += letter;
        letterCompleted = true;
    }

    /// <summary>
    /// Each mark shows the bubble again. Raw text is cleared on the first mark after a letter or
    /// word, so it shows only the marks of the letter in progress.
    /// </summary>
    private void MorseCodeDevice_OnMorseUnit(MorseUnit unit)
    {
        morseBubble.SetActive(true);
        if (letterCompleted)
        {
            if (rawMorseText) rawMorseText.text = "";
            letterCompleted = false;
        }
        if (wordCompleted)
        {
            if (rawMorseText) rawMorseText.text = "";
            letterCompleted = false;
            wordCompleted = false;

            if (morseResult)
            {
                morseResult.text = "";
                morseResult.color = Color.black;
            }
        }


        if (rawMorseText)
        {
            if (unit.ToType() == MorseUnit.UnitType.dot) rawMorseText.text += ".";
            if (unit.ToType() == MorseUnit.UnitType.dash) rawMorseText.text += "-";
        }
    }

    private void Update()
    {
        ControlStuff();
    }

    private void ControlStuff()
    {
        if (morseCodeDevice)
        {
            morseCodeDevice.ToggleState(player.GetButton("Click"));
        }
        if (head)
        {
            // The lerp factor Time.deltaTime * 8 closes about 13% of the remaining gap per frame
            // at 60 fps, so the scroll approaches its target gradually. SetScroll clamps the
            // result to 0–1.
            head.SetScroll(Mathf.Lerp(head.scroll, player.GetButton("Look") ? 1 : 0, Time.deltaTime * 8));
        }
        if (cheatSheet)
        {
            cheatSheet.SetScroll(Mathf.Lerp(cheatSheet.scroll, player.GetButton("Cheat") ? 1 : 0, Time.deltaTime * 8));
        }
    }
}
