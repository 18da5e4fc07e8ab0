/*
 * Drives the game end to end through Program.Command and checks both what it prints and the state
 * of the scene objects. The constructor sends standard output and error to two StringWriters,
 * seeds Random with 0 and opens the menu scene, so each test starts from scene 0 with the same
 * random draws. Play records how much output already exists, runs its commands, fails if anything
 * reached the error writer (where the engine reports exceptions thrown by scripts), and returns
 * only the new text. The property helpers reach organ parts through the child indices that
 * Program.Organ lays out.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The scripts use static events and the engine's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, played through the example host's scenes and commands.
/// </summary>
public class GameTests
{
    readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        Console.SetError(errors);
        Open();
    }

    static void Open()
    {
        // With this seed the first answer damages the third organ, and so does the first timeout.
        UnityEngine.Random.InitState(0);
        // Axes live in static Input and outlast a test, so a leftover "move" would push the player
        // in the next one.
        Input.axes.Clear();
        Program.Open();
    }

    // Plays the commands and returns what they printed; no script may throw.
    string Play(params string[] commands)
    {
        // Output accumulates over the whole test, so only the text after this offset belongs to
        // these commands.
        int from = output.ToString().Length;
        foreach (string command in commands)
        {
            Program.Command(command);
        }
        // The error writer is never cleared, so after one error every later Play in the same test
        // fails too.
        Assert.Equal("", errors.ToString());
        return output.ToString().Substring(from);
    }

    static DialogueManager Dialogue => Object.FindObjectOfType<DialogueManager>();
    static BodyManager Body => Object.FindObjectOfType<BodyManager>();
    static Item Organ(int i) => Body.items[i];
    static Animator Animator(Component part) => part.transform.GetChild(0).GetComponent<Animator>();
    /// <summary>
    /// Valid only for the first two organs: the third's bar holds a Slider with no children, so
    /// GetChild(0) on it throws.
    /// </summary>
    static float Bar(int i) => Organ(i).transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount;
    static float Slider => Organ(2).transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Slider>().value;
    static float Butterflies => Organ(0).transform.GetChild(2).GetComponent<ParticleSystem>().emission.rateOverTime;
    static string AnswerText(int i) => Dialogue.answerButtons[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;

    void Intro()
    {
        Play("start", "wait 5");
        for (int i = 0; i < 12; i++)
        {
            Play("click");
        }
    }

    [Fact]
    public void StartGameShowsTheTutorialThenLoadsBothScenes()
    {
        Assert.Equal("tutorialUI shown\n", Play("start"));
        Assert.Equal("", Play("wait 4.9"));
        // 4.9 s is 49 frames, and the scenes load on the 50th.
        Assert.StartsWith("scene 1 loaded\nscene 2 loaded\n", Play("wait 0.1"));
        Assert.NotNull(Body);
        Assert.Equal(Dialogue.introDialogues[0], Dialogue.playerText.text);
    }

    [Fact]
    public void ExitGameQuits()
    {
        Assert.Equal("quit\n", Play("exit"));
    }

    [Fact]
    public void IntroClicksThroughItsLinesThenOpensAGoodSubject()
    {
        Play("start", "wait 5");
        for (int i = 1; i < 12; i++)
        {
            Play("click");
            bool partner = i == 7 || i == 9 || i == 11;
            Assert.Equal(partner, Dialogue.partnerPanel.gameObject.activeSelf);
            Assert.Equal(Dialogue.introDialogues[i], (partner ? Dialogue.partnerText : Dialogue.playerText).text);
        }
        Assert.StartsWith($"partnerText: {Dialogue.introDialogues[12]}\npartnerText: ", Play("click"));
        Assert.Single(Dialogue.goodSubjects);
        Assert.True(Dialogue.playerPanel.gameObject.activeSelf);
        Assert.NotEqual("", AnswerText(2));
        Play("wait 1");
        Assert.True(Bar(1) < 1);
    }

    [Fact]
    public void AnswerShowsItsReactionDamagesAnOrganAndBringsASubjectOfItsType()
    {
        Intro();
        string subject = Dialogue.partnerText.text;
        Play("answer 1");
        Assert.False(Dialogue.playerPanel.gameObject.activeSelf);
        Assert.NotEqual(subject, Dialogue.partnerText.text);
        // The third organ's slider moves half the good damage along its drift.
        Assert.Equal(0.5f, Slider, 3);
        // The next subject arrives on the 20th frame after the answer: it is not there after 1.9
        // s, but it is after 2.0 s.
        Play("wait 1.9");
        Assert.Single(Dialogue.goodSubjects);
        Play("wait 0.1");
        Assert.Empty(Dialogue.goodSubjects);
        Assert.True(Dialogue.playerPanel.gameObject.activeSelf);
        // The first answer closes the new subject's panel, so the second one finds nothing to
        // click.
        Assert.EndsWith("\nnothing to click\n", Play("answer 1", "answer 1"));
    }

    [Fact]
    public void UnansweredSubjectCountsAsBad()
    {
        Intro();
        // With subjectTime 15 the unanswered subject is still open at 14.7 s; by 17 s a bad
        // subject has replaced it, which leaves one subject in each list.
        Play("wait 14.7");
        Assert.True(Dialogue.playerPanel.gameObject.activeSelf);
        Play("wait 2.3");
        Assert.Single(Dialogue.badSubjects);
        Assert.Single(Dialogue.goodSubjects);
    }

    [Fact]
    public void EndingsPlayOnClicksThenLoadTheirScene()
    {
        // The good ending opens with the partner, the fallimentare one with the player.
        void Ending(string answer, int answers, Func<DialogueManager, string[]> lines, bool partnerFirst, int scene)
        {
            Open();
            Intro();
            for (int i = 0; i < answers; i++)
            {
                Play("answer " + answer, "wait 2.1");
            }
            string[] ending = lines(Dialogue);
            string shown = "";
            for (int i = 0; i < ending.Length; i++)
            {
                shown = Play("click");
                // The == operators group left to right, so with partnerFirst true the even lines
                // (0, 2) must be the partner's and the odd ones the player's; with it false, the
                // reverse holds.
                Assert.Contains($"{(i % 2 == 0 == partnerFirst ? "partner" : "player")}Text: {ending[i]}\n", shown);
            }
            Assert.Contains($"scene {scene} loaded", shown);
        }
        Ending("1", 2, d => d.goodEnding, true, 2);
        // After the good ending's scene 2 load, no BodyManager is live any more.
        Assert.Null(Body);
        Ending("3", 3, d => d.fallimentareEnding, false, 0);
        Assert.NotNull(Object.FindObjectOfType<MenuManager>());
    }

    [Fact]
    public void OrgansWearThenBreak()
    {
        Intro();
        Play("wait 5");
        // 5 s is a quarter of the second organ's breakTime of 20, and its bar reads 0.75.
        Assert.Equal(0.75f, Bar(1), 2);
        Assert.False(Body.smokeParticle.isPlaying);
        Play("wait 15.1");
        Assert.True(Organ(1).isBroken);
        Assert.True(Organ(1).lightBulb.activeSelf);
        Assert.True(Body.smokeParticle.isPlaying);
        Assert.True(Body.speaker.isPlaying);
    }

    [Fact]
    public void FirstOrganIsFixedByHoldingJump()
    {
        Intro();
        Play("wait 1");
        Assert.Equal(1, Butterflies);
        Play("wait 15");
        Assert.Equal(3, Butterflies);
        Play("wait 15");
        Assert.True(Organ(0).isBroken);
        Assert.Equal(6, Butterflies);
        // Holding jump for 0.5 s against the first organ's fixTime of 1 leaves it broken; the
        // second half second mends it.
        Play("touch first", "hold 0.5");
        Assert.True(Organ(0).isBroken);
        Play("hold 0.5");
        Assert.False(Organ(0).isBroken);
        Assert.False(Organ(0).lightBulb.activeSelf);
        Assert.Equal(1, Butterflies);
    }

    [Fact]
    public void SecondOrganIsFixedByEachJumpPress()
    {
        Intro();
        Play("touch second", "wait 11");
        Assert.Equal(2, Animator(Organ(1)).speed);
        Play("jump");
        Assert.Equal(1, Animator(Organ(1)).speed);
        Play("wait 20");
        Assert.True(Organ(1).isBroken);
        Assert.Equal(0, Animator(Organ(1)).speed);
        Play("jump");
        Assert.False(Organ(1).isBroken);
        Assert.Equal(2, Animator(Organ(1)).speed);
    }

    [Fact]
    public void ThirdOrganDriftsTheLeversWayAndAPressFlipsIt()
    {
        Intro();
        // With advanceRate 0.05, 4 s take the slider from 1 to 1 − 4 × 0.05 = 0.8.
        Play("touch third", "wait 4");
        Assert.Equal(0.8f, Slider, 3);
        Play("jump", "wait 3.9");
        Assert.Equal(1f, Slider, 3);
        Play("jump", "wait 10");
        Assert.True(Organ(2).isBroken);
        Assert.Equal(0, Slider);
        Play("jump");
        Assert.False(Organ(2).isBroken);
        Assert.False(Organ(2).lightBulb.activeSelf);
    }

    [Fact]
    public void BrokenOrgansLeftTooLongBringTheDeadEndingThenTheMenu()
    {
        Intro();
        // 31 s after the intro, the broken organs start the dead ending, which opens with the
        // player's "..." line.
        Assert.Contains("playerText: ...", Play("wait 31"));
        Assert.Equal($"playerText: {Dialogue.deadEnding[0]}\n", Play("click"));
        Assert.Contains("gameOverUI shown", Play("click"));
        // Nothing prints for the click and the 4.8 s after the game-over screen; the menu loads
        // within the 0.2 s that follow.
        Assert.Equal("", Play("click", "wait 4.8"));
        Assert.Contains("scene 0 loaded", Play("wait 0.2"));
        // The ended scenes' managers must not hear the next game's organs and death.
        Intro();
        Assert.Contains("playerText: ...", Play("wait 31"));
    }

    [Fact]
    public void MendingEveryOrganInTimeStopsTheClockSmokeAndSound()
    {
        Intro();
        Play("touch second", "touch third", "wait 15.1");
        Assert.True(Organ(2).isBroken);
        Play("wait 4", "jump");
        Assert.Equal(0, Body.itemBroken);
        Assert.False(Body.smokeParticle.isPlaying);
        Assert.False(Body.speaker.isPlaying);
        // The second organ breaks again 6 s later; 4 s kept on the clock would kill before 33 s.
        Assert.DoesNotContain("playerText: ...", Play("wait 14"));
    }

    [Fact]
    public void EscapeInTheBodySceneLoadsTheDialogueScene()
    {
        Play("start", "wait 5");
        Assert.Contains("scene 2 loaded", Play("esc"));
        Assert.Null(Body);
        Assert.Equal(Dialogue.introDialogues[0], Dialogue.playerText.text);
    }

    [Fact]
    public void PlayerRunsClimbsAndActs()
    {
        Play("start", "wait 5");
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        // Horizontal speed settles at 5, the speed set in Program.Body, and the animator's Move
        // reads 1 while running.
        Play("move 1 0", "wait 0.2");
        Assert.Equal(5, body.velocity.x);
        Assert.Equal(1, Animator(player).GetInteger("Move"));
        Play("move -1 0", "wait 0.2");
        Assert.Equal(0, body.velocity.x);
        Assert.Equal(180, player.transform.eulerAngles.y);
        Play("touch ladder", "move 0 1", "wait 0.2");
        Assert.Equal(5, body.velocity.y);
        Assert.Equal(2, Animator(player).GetInteger("Move"));
        Assert.True(body.isKinematic);
        Play("leave ladder");
        Assert.Equal(10, body.gravityScale);
        Play("move 0 0", "touch first", "hold 0.2");
        Assert.True(Animator(player).GetBool("Action"));
        // Action stays true while jump is held against an organ and turns false one frame after
        // release.
        Play("wait 0.1");
        Assert.False(Animator(player).GetBool("Action"));
    }

    [Fact]
    public void TutorialHintShowsWhileThePlayerTouchesIt()
    {
        Play("start", "wait 5");
        Assert.Equal("tutorial shown\n", Play("touch hint"));
        Assert.Equal("tutorial hidden\n", Play("leave hint"));
    }
}
