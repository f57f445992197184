// The start: it does the engine's part and no more. Build() lays out the classroom scene from the
// game's scripts, with their fields set as the scene would set them; Main runs its frames on the
// stand-in engine, holding the player's buttons as the timeline on standard input says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public static class Classroom
{
    /// <summary>
    /// NewScene drops every earlier behaviour, so a scene built before stops getting frames; fields
    /// are set before any frame, so each Start, first run by Engine.RunFrame, already sees them.
    /// </summary>
    public static RoundController Build()
    {
        Engine.NewScene();
        var paper = new GameObject().AddComponent<Renderer>();
        // The Look test expects the camera's view to run from (-4.25, -5.5) to (4.25, 5.5), half
        // this 8.5 by 11 size either way.
        paper.bounds.size = new Vector3(8.5f, 11f, 0f);
        var headObject = new GameObject();
        headObject.AddComponent<Camera>();
        var head = headObject.AddComponent<HeadMovementController>();
        head.target = paper;

        var player = new GameObject().AddComponent<PlayerController>();
        player.playerId = 0;
        player.morseCodeDevice = new GameObject().AddComponent<MorseDeviceController>();
        player.head = head;
        // With an offset of 6 up, a scroll of 1 sets the cheat sheet 6 units above where its Start
        // found it, and 0 puts it back.
        player.cheatSheet = Shift(new Vector3(0f, 6f, 0f));
        player.morseBubble = Hidden();
        player.rawMorseText = new GameObject().AddComponent<Text>();
        player.morseResult = new GameObject().AddComponent<Text>();

        var round = new GameObject().AddComponent<RoundController>();
        round.player = player;
        round.test = new GameObject().AddComponent<TestController>();
        round.test.testText = new GameObject().AddComponent<Text>();
        round.otherStudent = new GameObject().AddComponent<RandomChanceController>();
        round.otherStudentBubbleObject = Hidden();
        round.otherStudentBubbleText = new GameObject().AddComponent<Text>();
        // The teacher starts at the origin and moves along x by 10 times its scroll, so the x of 3
        // the Cheat test expects after one second means a scroll of 0.3.
        round.teacher = Shift(new Vector3(10f, 0f, 0f));
        round.winScreen = Hidden();
        round.loseScreen = Hidden();
        return round;
    }

    private static ShiftController Shift(Vector3 offset)
    {
        var shift = new GameObject().AddComponent<ShiftController>();
        shift.offset = offset;
        return shift;
    }

    private static GameObject Hidden()
    {
        var hidden = new GameObject();
        hidden.SetActive(false);
        return hidden;
    }

    public static void Main(string[] args)
    {
        var round = Build();
        if (args.Length > 0)
        {
            // The optional first argument must be a TestType member name as written, since
            // Enum.Parse here is case-sensitive and throws on any other; it is set before the
            // first frame runs.
            round.test.testType = (TestController.TestType)Enum.Parse(typeof(TestController.TestType), args[0]);
        }
        var player = round.player;
        // Holds the last text printed for each display, so a display is printed only when it
        // changes.
        var shown = new Dictionary<string, string>();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each line reads "seconds action...": "1.5 Click" holds Click for 90 frames, "2"
            // holds nothing for 120; blank lines are skipped, and seconds take a dot whatever the
            // locale.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Play(player.playerId, float.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).ToArray(), () =>
            {
                Show(shown, "test paper", "\n" + round.test.testText.text);
                Show(shown, "other student", Bubble(round.otherStudentBubbleObject, "asks question " + round.otherStudentBubbleText.text));
                Show(shown, "morse bubble", Bubble(player.morseBubble, "shown") + " \"" + player.rawMorseText.text + "\" \"" + player.morseResult.text + "\""
                    + (player.morseResult.color.Equals(Color.green) ? " in green" : ""));
                Show(shown, "win screen", Bubble(round.winScreen, "shown"));
                Show(shown, "lose screen", Bubble(round.loseScreen, "shown"));
            });
            Console.WriteLine(Now() + "teacher at " + round.teacher.transform.position + ", cheat sheet at " + player.cheatSheet.transform.position
                + ", head at " + player.head.transform.position);
        }
    }

    // Holds exactly these actions on the player's buttons and runs frames for that many seconds.
    public static void Play(int playerId, float seconds, string[] held, Action afterFrame)
    {
        ReInput.players.GetPlayer(playerId).Hold(held);
        // The frame count is seconds over Time.deltaTime, rounded: at 1/60 s, 0.15 gives 9 frames
        // and 0.02 gives 1; under half a frame gives none, though the held actions still change.
        for (var frame = 0; frame < Math.Round(seconds / Time.deltaTime); frame++)
        {
            Engine.RunFrame();
            if (afterFrame != null) afterFrame.Invoke();
        }
    }

    private static string Bubble(GameObject bubble, string content)
    {
        return bubble.activeSelf ? content : "hidden";
    }

    private static void Show(Dictionary<string, string> shown, string name, string value)
    {
        string before;
        // The first value for a name is always printed; later ones only when unlike the one last
        // printed.
        if (!shown.TryGetValue(name, out before) || before != value)
        {
            shown[name] = value;
            Console.WriteLine(Now() + name + ": " + value);
        }
    }

    private static string Now()
    {
        // 90 frames give "1.50s ".
        return Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s ";
    }
}
