/*
 * Runs a round: generates a test, and each time the other student's chance event fires it picks an
 * unused question at random and shows its number in a bubble. The player must answer in Morse
 * within timeToAnswer. A wrong or late answer adds a strike, and either outcome hides the bubble
 * and restarts the chance countdown. Meanwhile the teacher sweeps back and forth between scroll 0
 * and 1. The round is lost at maxStrikes or when the cheat sheet is out while the teacher's scroll
 * is below the threshold, and won once every question has been asked and none is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoundController : MonoBehaviour
{
    public GameObject winScreen;

    public GameObject loseScreen;

    /// <summary>
    /// Indexes of questions not yet asked, refilled by StartRound.
    /// </summary>
    private List<int> questionsLeft; 
    private System.Random random = new System.Random();
    public TestController test;
    public RandomChanceController otherStudent;
    public GameObject otherStudentBubbleObject;
    public Text otherStudentBubbleText;
    public ShiftController teacher;
    private float teacherScroll = 0;
    private bool down = false;

    public PlayerController player;

    public int strikes = 0;
    [Range(0f, 0.5f)]
    public float teacherLoseThreshold = 0.2f;
    [Range(0f, 0.5f)]
    public float teacherSpeed = 0.005f;

    public int maxStrikes = 3;
    public float timeToAnswer = 5f;

    /// <summary>
    /// -1 means no question is open; every check in this class relies on that value.
    /// </summary>
    private int currentQuestion = -1;
    private float questionStartTime;
    private void Start()
    {
        player.answeredQuestion += Player_answeredQuestion;
        otherStudent.elapsed += OtherStudent_elapsed;

        StartRound();
    }

    private void Update()
    {
        MoveTeacher();
        BubbleTime();
        CheckResult();
    }

    private void FillQuestionsLeft()
    {
        questionsLeft = new List<int>();
        for (int i = 0; i < test.questionCount; i++)
        {
            questionsLeft.Add(i);
        }
    }

    private void OtherStudent_elapsed()
    {
        GetNextQuestion();
        ShowBubble();
    }

    private void Player_answeredQuestion(string givenAnswer)
    {
        // An answer given while no question is open is ignored rather than counted.
        if (currentQuestion != -1 && !test.CompareAnswer(currentQuestion, givenAnswer))
        {
            strikes++;
        }
        HideBubble();
    }

    public void StartRound()
    {
        test.GenerateTest();
        FillQuestionsLeft();
    }

    private void CheckResult()
    {
        // && binds tighter than ||, so this reads: too many strikes, or the teacher is low while
        // the cheat sheet is raised past the same threshold.
        if (strikes >= maxStrikes || teacherScroll < teacherLoseThreshold && player.cheatSheet.scroll > teacherLoseThreshold)
        {
            loseScreen.SetActive(true);
        }
        else if (questionsLeft.Count <= 0 && currentQuestion == -1)
        {
            winScreen.SetActive(true);
        }
    }

    private void MoveTeacher()
    {
        // Direction flips at each end. At teacherSpeed 0.005 per frame, one sweep takes 200
        // frames, so the sweep time depends on the frame rate.
        if (teacherScroll >= 1f)
        {
            down = true;
        }
        else if (teacherScroll <= 0)
        {
            down = false;
        }

        teacherScroll = Mathf.Clamp01(teacherScroll + (down ? -teacherSpeed : teacherSpeed));
        teacher.SetScroll(teacherScroll);
    }

    private void GetNextQuestion()
    {
        if (questionsLeft.Count > 0)
        {
            // The upper bound of Next is exclusive. Removing by value works because each index
            // appears only once.
            currentQuestion = questionsLeft[random.Next(0, questionsLeft.Count)];
            questionsLeft.Remove(currentQuestion);
        }
    }

    private void BubbleTime()
    {
        // An open question that times out counts as a strike, just like a wrong answer.
        if (currentQuestion != -1 && Time.time - questionStartTime >= timeToAnswer)
        {
            strikes++;
            HideBubble();
        }
    }
    /// <summary>
    /// Re-arming the countdown here means the next question can only arrive after the current one
    /// closes.
    /// </summary>
    private void HideBubble()
    {
        otherStudentBubbleObject.SetActive(false);
        currentQuestion = -1;
        otherStudent.StartCountdown();
    }

    private void ShowBubble()
    {
        // The displayed number is 1-based, matching the numbering on the test sheet.
        otherStudentBubbleText.text = (currentQuestion + 1).ToString();
        otherStudentBubbleObject.SetActive(true);
        questionStartTime = Time.time;
    }
}
