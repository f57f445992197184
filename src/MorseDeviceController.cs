/*
 * Records on/off keying as timed MorseUnit spans and decodes them into letters and words using a
 * table of dot/dash patterns. MorseDeviceController timestamps each state change from ToggleState
 * and appends the span that just ended as a unit. In Update it also appends a long-space unit once
 * the key has stayed up long enough. After each append, MorseListener looks at the newest unit and
 * raises OnMorseUnit for a dot or dash, OnLetter when a mid space closes a letter, or OnWord when
 * a long space closes a word. MorseUnit.ToType turns durations into unit types by comparing them
 * with multiples of shortDuration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;
using System.Collections;
using Debug = UnityEngine.Debug;

using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// One keyed span: state is whether the key was down during it, and duration is its length in
/// seconds.
/// </summary>
public struct MorseUnit
{
    public enum UnitType
    {
        none, dot, dash, shortSpace, midSpace, longSpace
    }

    /// <summary>
    /// Base timing in seconds, shared by every unit. midDuration and longDuration are 3 and 7 times
    /// this, so changing it rescales every threshold, including the idle time that ends a word.
    /// </summary>
    public static float shortDuration = 0.15f;

    /// <summary>
    /// Patterns list only the marks; GetCharacter expects a short space between each pair of marks
    /// in its input. Only uppercase A–Z are present.
    /// </summary>
    private static readonly Dictionary<char, UnitType[]> letters = new Dictionary<char, UnitType[]>
    {
        { 'A', new [] {UnitType.dot, UnitType.dash} },
        { 'B', new [] {UnitType.dash, UnitType.dot, UnitType.dot, UnitType.dot} },
        { 'C', new [] {UnitType.dash, UnitType.dot, UnitType.dash, UnitType.dot} },
        { 'D', new [] {UnitType.dash, UnitType.dot, UnitType.dot} },
        { 'E', new [] {UnitType.dot} },
        { 'F', new [] {UnitType.dot, UnitType.dot, UnitType.dash, UnitType.dot} },
        { 'G', new [] {UnitType.dash, UnitType.dash, UnitType.dot} },
        { 'H', new [] {UnitType.dot, UnitType.dot, UnitType.dot, UnitType.dot} },
        { 'I', new [] {UnitType.dot, UnitType.dot} },
        { 'J', new [] {UnitType.dot, UnitType.dash, UnitType.dash, UnitType.dash} },
        { 'K', new [] {UnitType.dash, UnitType.dot, UnitType.dash} },
        { 'L', new [] {UnitType.dot, UnitType.dash, UnitType.dot, UnitType.dot} },
        { 'M', new [] {UnitType.dash, UnitType.dash} },
        { 'N', new [] {UnitType.dash, UnitType.dot} },
        { 'O', new [] {UnitType.dash, UnitType.dash, UnitType.dash} },
        { 'P', new [] {UnitType.dot, UnitType.dash, UnitType.dash, UnitType.dot} },
        { 'Q', new [] {UnitType.dash, UnitType.dash, UnitType.dot, UnitType.dash} },
        { 'R', new [] {UnitType.dot, UnitType.dash, UnitType.dot} },
        { 'S', new [] {UnitType.dot, UnitType.dot, UnitType.dot} },
        { 'T', new [] {UnitType.dash} },
        { 'U', new [] {UnitType.dot, UnitType.dot, UnitType.dash} },
        { 'V', new [] {UnitType.dot, UnitType.dot, UnitType.dot, UnitType.dash} },
        { 'W', new [] {UnitType.dot, UnitType.dash, UnitType.dash} },
        { 'X', new [] {UnitType.dash, UnitType.dot, UnitType.dot, UnitType.dash} },
        { 'Y', new [] {UnitType.dash, UnitType.dot, UnitType.dash, UnitType.dash} },
        { 'Z', new [] {UnitType.dash, UnitType.dash, UnitType.dot, UnitType.dot} }
    };

    public MorseUnit(bool state, float duration)
    {
        this.state = state;
        this.duration = duration;
    }

    public bool state;
    public float duration;

    public static float midDuration
    {
        get { return shortDuration * 3f; }
    }

    public static float longDuration
    {
        get { return shortDuration * 7f; }
    }

    /// <summary>
    /// Picks the nearest of the three reference durations. With the default 0.15 s (mid 0.45 s,
    /// long 1.05 s), a 0.4 s press is 0.05 from mid, so it is a dash. A 0.8 s gap is nearer long
    /// than mid, so it is a longSpace.
    /// </summary>
    public UnitType ToType()
    {
        var shortDistance = Mathf.Abs(duration - shortDuration);
        var midDistance = Mathf.Abs(duration - midDuration);
        var longDistance = Mathf.Abs(duration - longDuration);

        // Ties go to the short type, because Min then equals shortDistance.
        if (Mathf.Min(shortDistance, midDistance, longDistance) == shortDistance)
        {
            return state ? UnitType.dot : UnitType.shortSpace;
        }

        // For key-down spans, mid and long both give a dash; only gaps tell a letter break from a
        // word break.
        if (midDistance < longDistance)
        {
            return state ? UnitType.dash : UnitType.midSpace;
        }

        return state ? UnitType.dash : UnitType.longSpace;
    }

    public static char GetCharacter(IList<MorseUnit> input)
    {
        return GetCharacter(input.Select(item => item.ToType()).ToList());
    }

    /// <summary>
    /// Input must alternate mark, shortSpace, mark, so a letter of n marks needs exactly 2n−1
    /// units; for example, [dot, shortSpace, dash] matches 'A'. Patterns are distinct, so at most
    /// one entry matches. An empty or unmatched input returns '?'.
    /// </summary>
    public static char GetCharacter(IList<UnitType> input)
    {
        var result = '?';
        foreach (var keyValuePair in letters)
        {
            var good = input.Count == keyValuePair.Value.Length * 2 - 1;
            if (good)
            {
                // Even indices hold marks and are compared with pattern entry i/2. Odd indices
                // must be shortSpace, and the bounds guard skips the spacing check after the last
                // mark.
                for (var i = 0; i < input.Count; i += 2)
                {
                    if (input[i] != keyValuePair.Value[i/2])
                    {
                        good = false;
                        break;
                    }
                    if (i < input.Count - 1 && input[i + 1] != UnitType.shortSpace)
                    {
                        good = false;
                        break;
                    }
                }
            }
            
            if (good)
            {
                result = keyValuePair.Key;
                break;
            }
        }

        return result;
    }

    public static string GetCharacters(IList<MorseUnit> input)
    {
        return GetCharacters(input.Select(item => item.ToType()).ToList());
    }

    /// <summary>
    /// Splits on long spaces into words, then each word on mid spaces into letters, and appends a
    /// space after every word. Example: [dot, midSpace, dash, longSpace] gives one word, [dot] and
    /// [dash], which decodes to "ET ".
    /// </summary>
    public static string GetCharacters(IList<UnitType> input)
    {
        string result = "";
        var wordInput = Split(input, UnitType.longSpace);
        foreach (var wordList in wordInput)
        {
            var letterInput = Split(wordList, UnitType.midSpace);
            foreach (var letterList in letterInput)
            {
                result += GetCharacter(letterList);
            }
            result += " ";
        }
        return result;
    }

    private static List<List<UnitType>> Split(IList<MorseUnit> input, UnitType split)
    {
        return Split(input.Select(item => item.ToType()).ToList(), split);
    }

    /// <summary>
    /// Separators are dropped. Consecutive separators, or a leading one, produce an empty group. A
    /// trailing separator produces no extra group, because the remaining list is empty.
    /// </summary>
    private static List<List<UnitType>> Split(IList<UnitType> input, UnitType split)
    {
        var result = new List<List<UnitType>>();
        var rest = new List<UnitType>(input);
        while (rest.Contains(split))
        {
            var subInput = rest.TakeWhile(unit => unit != split).ToList();
            result.Add(subInput);
            rest.RemoveRange(0, subInput.Count + 1);
        }
        if (rest.Count > 0)
        {
            result.Add(rest);
        }

        return result;
    }
}

public class MorseDeviceController : MonoBehaviour
{
    public delegate void MorseUnitEntered(MorseUnit unit);
    public delegate void LetterEntered(char letter);
    public delegate void WordEntered(string word);
    public event MorseUnitEntered OnMorseUnit;
    public event LetterEntered OnLetter;
    public event WordEntered OnWord;

    /// <summary>
    /// Every completed span, key-down and key-up, accumulates here until Clear; both the events and
    /// GetInput decode from the whole list.
    /// </summary>
    private List<MorseUnit> input = new List<MorseUnit>();

    /// <summary>
    /// Count seen by the last MorseListener run, so the listener reacts only after a new unit has
    /// been appended.
    /// </summary>
    private int previousInputSize = 0;
    private bool state = false;
    /// <summary>
    /// Set once CheckDuration has appended the long key-up span. The next ToggleState then skips
    /// appending that same span, and CheckDuration adds no more until a toggle clears the flag.
    /// </summary>
    private bool silentlyAdded = false;
    /// <summary>
    /// Time.time of the last toggle, which is the start of the span currently being measured.
    /// </summary>
    private float previousStateChange = 0f;

    private void Update()
    {
        CheckDuration();
    }

    /// <summary>
    /// OnMorseUnit is handled first and returns after reporting a mark, so letter and word decoding
    /// only happen when the new unit is a space.
    /// </summary>
    private void MorseListener()
    {
        if (previousInputSize != input.Count)
        {
            previousInputSize = input.Count;
            
            if (OnMorseUnit != null)
            {
                var currentType = input.Last().ToType();
                if (input.Count > 0 && (currentType == MorseUnit.UnitType.dot || currentType == MorseUnit.UnitType.dash))
                {
                    OnMorseUnit.Invoke(input.Last());
                    return;
                }
            }

            if (OnLetter != null || OnWord != null)
            {
                var typeInput = input.Select(item => item.ToType()).ToList();
                var currentType = typeInput.Last();
                // On a mid space, removes it and decodes the units after the previous mid or long
                // space as one letter. For example, [dot, shortSpace, dash, midSpace] yields 'A'.
                // The last letter before a long space is never raised here, because that letter is
                // closed by a longSpace. The Count > 1 guard skips the lone key-up span recorded
                // at the first press.
                if (typeInput.Count > 1 && OnLetter != null && currentType == MorseUnit.UnitType.midSpace)
                {
                    typeInput.RemoveAt(typeInput.Count - 1);
                    var last1 = typeInput.LastIndexOf(MorseUnit.UnitType.midSpace);
                    var last2 = typeInput.LastIndexOf(MorseUnit.UnitType.longSpace);
                    last1 = Mathf.Max(last1, last2);
                    OnLetter.Invoke(MorseUnit.GetCharacter(typeInput.GetRange(last1 + 1, typeInput.Count - last1 - 1)));
                }
                else if (typeInput.Count > 1 && OnWord != null && currentType == MorseUnit.UnitType.longSpace)
                {
                    // On a long space, removes it and decodes everything since the previous long
                    // space as a word. OnWord therefore receives the trailing space that
                    // GetCharacters appends.
                    typeInput.RemoveAt(typeInput.Count - 1);
                    var last = typeInput.LastIndexOf(MorseUnit.UnitType.longSpace);
                    OnWord.Invoke(MorseUnit.GetCharacters(typeInput.GetRange(last + 1, typeInput.Count - last -1)));
                }
            }
        }
    }

    /// <summary>
    /// Acts only when the requested state differs from the current one, so it can be called every
    /// frame with the held button.
    /// </summary>
    public void ToggleState(bool onOff)
    {
        if (onOff != state)
        {
            ToggleState();
        }
    }

    /// <summary>
    /// Appends the span that just ended with its state before the flip, so a unit's state tells
    /// whether the key was down during that span.
    /// </summary>
    public void ToggleState()
    {
        if (!silentlyAdded)
        {
            var duration = Time.time - previousStateChange;
            input.Add(new MorseUnit(state, duration));
            MorseListener();
        }
        
        silentlyAdded = false;
        state = !state;
        previousStateChange = Time.time;
    }

    /// <summary>
    /// While the key is up, silence that reaches longDuration (1.05 s by default) is appended at
    /// once, without waiting for the next press. This is what lets OnWord fire while the user is
    /// idle. The recorded duration is at least longDuration, so ToType reads it as longSpace.
    /// </summary>
    private void CheckDuration()
    {
        if (!silentlyAdded && !state)
        {
            var duration = Time.time - previousStateChange;
            if (duration >= MorseUnit.longDuration)
            {
                input.Add(new MorseUnit(state, duration));
                silentlyAdded = true;
                MorseListener();
            }
        }
    }

    /// <summary>
    /// Resets previousInputSize together with the list so the next append is seen as new. The key
    /// state, the silentlyAdded flag and the timestamp are kept.
    /// </summary>
    public void Clear()
    {
        input.Clear();
        previousInputSize = 0;
    }

    public string GetInput()
    {
        return MorseUnit.GetCharacters(input);
    }
}
