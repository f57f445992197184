/*
 * Plays the classroom from Classroom.Build, or a bare scene after Engine.NewScene, for whole
 * frames with Rewired actions held, then checks what the morse bubble, head camera, shifts, other
 * student, test paper and round show. The scene, Time.time and Rewired player 0 are static, so
 * test parallelization is off for the assembly and each test starts a new scene. Times are seconds
 * at 60 frames per second, and Key spells Morse with a short unit of 0.15 s.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ClassroomTests
{
    /// <summary>
    /// Each call replaces the held actions, so a call with none releases every button.
    /// </summary>
    internal static void Play(float seconds, params string[] held)
    {
        Classroom.Play(0, seconds, held, null);
    }

    /// <summary>
    /// A dot is Click held 0.15 s, a dash 0.45 s, with 0.15 s released between them and the pause
    /// after the last: Key(".-", 0.45f) takes 0.15 + 0.15 + 0.45 + 0.45 = 1.2 s.
    /// </summary>
    internal static void Key(string morse, float pause)
    {
        for (var i = 0; i < morse.Length; i++)
        {
            Play(morse[i] == '.' ? 0.15f : 0.45f, "Click");
            Play(i < morse.Length - 1 ? 0.15f : pause);
        }
    }

    [Fact]
    public void ThePlayerKeysAWordIntoTheMorseBubble()
    {
        var player = Classroom.Build().player;
        string answer = null;
        player.answeredQuestion += givenAnswer => answer = givenAnswer;

        Play(1.2f);
        Key(".", 0.15f);
        Assert.True(player.morseBubble.activeSelf);
        Assert.Equal(".", player.rawMorseText.text);
        // The 0.15 s after the dot plus this 0.3 s is a 0.45 s mid space, which closes the letter
        // E, so the raw text then holds only the dash; the 1 s after the dash closes the word.
        Play(0.3f);
        Key("-", 0.15f);
        Assert.Equal("-", player.rawMorseText.text);
        Assert.Equal("E", player.morseResult.text);
        Play(1f);

        Assert.Equal("ET ", player.morseResult.text);
        Assert.Equal(Color.green, player.morseResult.color);
        Assert.Equal("ET ", answer);
        Assert.False(player.morseBubble.activeSelf);
    }

    [Fact]
    public void LookMovesTheHeadCameraFromTheBottomToTheTopOfThePaper()
    {
        var head = Classroom.Build().player.head;
        var camera = head.GetComponent<Camera>();

        // The view's bottom-left corner starts at half the paper's size below and left of the
        // origin, and after 3 s of Look its top-right corner reaches half above and right.
        Play(0.1f);
        var bottomLeft = camera.ScreenToWorldPoint(Vector3.zero);
        Assert.Equal(-4.25f, bottomLeft.x, 3);
        Assert.Equal(-5.5f, bottomLeft.y, 3);

        Play(3f, "Look");
        var topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        Assert.Equal(4.25f, topRight.x, 3);
        Assert.Equal(5.5f, topRight.y, 3);
    }

    [Fact]
    public void CheatLiftsTheCheatSheetAndTheTeacherPatrols()
    {
        var round = Classroom.Build();
        var sheet = round.player.cheatSheet.transform;

        Play(1f, "Cheat");
        Assert.Equal(6f, sheet.position.y, 1);
        Assert.Equal(3f, round.teacher.transform.position.x, 1);
        // The teacher keeps moving whether or not Cheat is held, from x 3 to 6, while the sheet
        // drops back to y 0 once Cheat is released.
        Play(1f);
        Assert.Equal(0f, sheet.position.y, 1);
        Assert.Equal(6f, round.teacher.transform.position.x, 1);
    }

    [Fact]
    public void AShiftStandsBetweenItsStartAndItsOffsetByItsClampedScroll()
    {
        Engine.NewScene();
        var shift = new GameObject().AddComponent<ShiftController>();
        shift.transform.position = new Vector3(1f, 2f, 0f);
        shift.offset = new Vector3(0f, 6f, 0f);
        // Start takes the position set before this first frame as the base; a scroll of 2 clamps
        // to 1 for y 2 + 6 = 8, and -1 clamps to 0, back at the start.
        Engine.RunFrame();

        shift.SetScroll(2f);
        Engine.RunFrame();
        Assert.Equal(new Vector3(1f, 8f, 0f), shift.transform.position);
        shift.SetScroll(-1f);
        Engine.RunFrame();
        Assert.Equal(new Vector3(1f, 2f, 0f), shift.transform.position);
    }

    [Fact]
    public void TheOtherStudentsTurnComesAfterDeltaTimeOnceUntilStartedAgain()
    {
        Engine.NewScene();
        var otherStudent = new GameObject().AddComponent<RandomChanceController>();
        otherStudent.percentChance = 1f;
        var turns = 0;
        otherStudent.elapsed += () => turns++;

        Play(1.4f);
        Assert.Equal(0, turns);
        Play(3f);
        Assert.Equal(1, turns);
        otherStudent.StartCountdown();
        Play(1.6f);
        Assert.Equal(2, turns);

        otherStudent.percentChance = 0f;
        otherStudent.StartCountdown();
        Play(5f);
        Assert.Equal(2, turns);
    }

    [Theory]
    [InlineData(TestController.TestType.trueOrFalse)]
    [InlineData(TestController.TestType.multipleChoice)]
    [InlineData(TestController.TestType.oneWordAnswers)]
    public void EachTestTypeWritesItsNumberedQuestionsAndKeysOneOfItsAnswers(TestController.TestType testType)
    {
        var test = Classroom.Build().test;
        test.testType = testType;
        // 0.02 s rounds to one frame, enough for the paper to be written: one question per
        // blank-line block, each beginning "n. ".
        Play(0.02f);

        var questions = test.testText.text.Split("\n\n");
        Assert.Equal(test.questionCount, questions.Length);
        for (var i = 0; i < questions.Length; i++)
        {
            Assert.StartsWith(i + 1 + ". ", questions[i]);
        }
        // True-or-false answers are keyed as E or T; otherwise each question's second line lists
        // its answers, and exactly one answer among them must match the first question.
        var shown = testType == TestController.TestType.trueOrFalse ? new[] { "E", "T" }
            : questions.SelectMany(question => question.Split('\n')[1].Split(' ')).Distinct().ToArray();
        Assert.Single(shown, answer => test.CompareAnswer(0, answer));
        if (testType == TestController.TestType.oneWordAnswers)
        {
            Assert.All(Enumerable.Range(0, questions.Length), i => Assert.True(test.CompareAnswer(i, questions[i].Split('\n')[1])));
        }
    }

    private static RoundController AskingRound()
    {
        var round = Classroom.Build();
        round.otherStudent.percentChance = 1f;
        // With percentChance 1, 1.6 s is enough for the other student's first question to be
        // asked.
        Play(1.6f);
        return round;
    }

    private static string Answer(RoundController round, bool right)
    {
        // The bubble shows the 1-based question number; answer 0 is keyed as a dot and any other
        // as a dash, flipped when a wrong answer is wanted.
        var question = int.Parse(round.otherStudentBubbleText.text) - 1;
        return (round.test.answers[question] == 0) == right ? "." : "-";
    }

    [Fact]
    public void AWrongAnswerToTheAskedQuestionIsAStrikeAndARightOneIsNot()
    {
        var round = AskingRound();
        Assert.True(round.otherStudentBubbleObject.activeSelf);
        Key(Answer(round, true), 1.2f);
        Assert.Equal(0, round.strikes);
        Assert.False(round.otherStudentBubbleObject.activeSelf);

        Play(1.6f);
        Key(Answer(round, false), 1.2f);
        Assert.Equal(1, round.strikes);
    }

    [Fact]
    public void AWordWithNoQuestionAskedIsNoStrike()
    {
        var round = Classroom.Build();
        round.otherStudent.percentChance = 0f;
        Play(1.2f);
        Key("-", 1.2f);
        Assert.Equal(0, round.strikes);
    }

    [Fact]
    public void NoAnswerInTimeIsAStrikeAndMaxStrikesLoses()
    {
        var round = AskingRound();
        round.maxStrikes = 1;
        // The unanswered question times out between 6.4 and 6.6 s after Build, and with maxStrikes
        // 1 that first strike loses.
        Play(4.8f);
        Assert.False(round.loseScreen.activeSelf);
        Play(0.2f);
        Assert.Equal(1, round.strikes);
        Assert.True(round.loseScreen.activeSelf);
    }

    [Fact]
    public void TheCheatSheetUpWhileTheTeacherLooksLoses()
    {
        var round = Classroom.Build();
        Play(2f);
        Play(1f, "Cheat");
        Assert.False(round.loseScreen.activeSelf);

        round = Classroom.Build();
        Play(0.5f, "Cheat");
        Assert.True(round.loseScreen.activeSelf);
    }

    [Fact]
    public void TheWinScreenShowsOnceTheLastQuestionIsClosedAndNotWithTheLoseScreen()
    {
        var round = Classroom.Build();
        round.test.questionCount = 1;
        round.otherStudent.percentChance = 1f;
        Play(1.6f);
        Assert.True(round.otherStudentBubbleObject.activeSelf);
        Assert.False(round.winScreen.activeSelf);
        Key(Answer(round, true), 1.2f);
        Assert.True(round.winScreen.activeSelf);
        Assert.False(round.loseScreen.activeSelf);

        round = Classroom.Build();
        round.test.questionCount = 1;
        round.otherStudent.percentChance = 1f;
        round.maxStrikes = 1;
        // 6.6 s is the 1.6 s for the question plus the 5 s it may go unanswered, so the only
        // strike loses.
        Play(6.6f);
        Assert.True(round.loseScreen.activeSelf);
        Assert.False(round.winScreen.activeSelf);
    }
}
