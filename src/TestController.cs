/*
 * Builds a randomized test sheet and its answer key. GenerateQuestions must run before
 * GenerateAnswers, as GenerateTest does, because it fills possibleAnswers, which the answer key
 * indexes into. True/false uses the letters E and T, multiple choice uses distinct random letters,
 * and one-word tests use one random word per question. CompareAnswer then checks whether the
 * player's decoded text contains the expected string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

using Stopwatch = System.Diagnostics.Stopwatch;

public class TestController : MonoBehaviour
{
    public enum TestType
    {
        trueOrFalse, multipleChoice, oneWordAnswers
    }

    /// <summary>
    /// Candidate answer strings; each entry of answers is an index into this array.
    /// </summary>
    private string[] possibleAnswers;
    public int[] answers;
    public TestType testType;
    public int questionCount = 5;
    public int multipleChoiceAnswerCount = 4;
    public int wordSize = 3;
    private System.Random random = new System.Random();
    public Text testText;

    private float previousTime = 0;

    private void Update()
    {
    }

    public bool CompareAnswer(int questionIndex, string answer)
    {
        // A substring search, so extra characters still pass; for example, the decoded "ET " is
        // accepted when the key is "E".
        return answer.IndexOf(possibleAnswers[answers[questionIndex]]) > -1;
    }

    public void GenerateTest()
    {
        testText.text = GenerateQuestions();
        answers = GenerateAnswers();
    }

    private int[] GenerateAnswers()
    {
        var result = new int[questionCount];
        for (int i = 0; i < result.Length; i++)
        {
            // In one-word tests question i's answer is possibleAnswers[i], which GenerateQuestions
            // rewrites to match the word printed under question i. The other types pick a random
            // choice for each question.
            result[i] = testType == TestType.oneWordAnswers ? i : random.Next(0, possibleAnswers.Length);
        }
        return result;
    }

    private string GenerateQuestions()
    {
        if (testType == TestType.trueOrFalse)
        {
            // E and T are the single-mark letters, one dot and one dash.
            possibleAnswers = new string[] {"E", "T"};
        }
        if (testType == TestType.multipleChoice)
        {
            possibleAnswers = GenerateMultipleChoiceAnswers(multipleChoiceAnswerCount, random);
        }
        if (testType == TestType.oneWordAnswers)
        {
            possibleAnswers = GenerateOneWordAnswers(questionCount, wordSize, random);
        }

        // A copy from which words are drawn without repeats; it is only used for one-word tests,
        // where it holds questionCount words.
        var unselectedAnswers = new List<string>(possibleAnswers);
        string result = "";
        for (int i = 0; i < questionCount; i++)
        {
            // Each question is a random 10-letter uppercase string under a 1-based number.
            result += i + 1 + ". " + GenerateRandomString(10, random) + "?\n";
            if (testType == TestType.trueOrFalse)
            {
                result += " ✓ ✗";
            }
            if (testType == TestType.multipleChoice)
            {
                for (int p = 0; p < possibleAnswers.Length; p++)
                {
                    result += possibleAnswers[p];
                    if (p < possibleAnswers.Length - 1)
                    {
                        result += " ";
                    }
                }
            }
            if (testType == TestType.oneWordAnswers)
            {
                // Each question draws a remaining word and writes it into possibleAnswers[i], so
                // after the loop possibleAnswers holds the words in printed order.
                var answerIndex = random.Next(0, unselectedAnswers.Count);
                result += unselectedAnswers[answerIndex];
                possibleAnswers[i] = unselectedAnswers[answerIndex];
                unselectedAnswers.RemoveAt(answerIndex);
            }

            if (i < questionCount - 1)
            {
                result += "\n\n";
            }
        }

        return result;
    }

    private static string GenerateRandomString(int length, System.Random random)
    {
        var result = "";
        for (int i = 0; i < length; i++)
        {
            // 65 is 'A' in ASCII, so Next(0, 26) yields A to Z.
            result += (char)(65 + random.Next(0, 26));
        }

        return result;
    }

    /// <summary>
    /// Draws letters without replacement, so the choices are distinct. choiceCount must not exceed
    /// 26; past that the alphabet is empty and indexing it throws.
    /// </summary>
    private static string[] GenerateMultipleChoiceAnswers(int choiceCount, System.Random random)
    {
        var alphabet = GenerateAlphabet();
        var result = new string[choiceCount];
        for (int i = 0; i < result.Length; i++)
        {
            var index = random.Next(0, alphabet.Count);
            result[i] = alphabet[index].ToString();
            alphabet.RemoveAt(index);
        }
        
        return result;
    }

    private static string[] GenerateOneWordAnswers(int amount, int wordSize, System.Random random)
    {
        var result = new string[amount];
        for (int i = 0; i < result.Length; i++)
        {
            // Words are generated independently, so two questions can share the same word.
            result[i] = GenerateRandomString(wordSize, random);
        }
        return result;
    }

    private static List<char> GenerateAlphabet()
    {
        var alphabet = new List<char>();
        for (int i = 0; i < 26; i++)
        {
            alphabet.Add((char) (65 + i));
        }

        return alphabet;
    }
}
