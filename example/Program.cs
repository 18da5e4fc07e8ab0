// The example host: it does the engine's part for the scripts in src/ on the stand-in in stubs/.
// It builds the game's three scenes in code and plays the commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Game time per simulated frame: every command that advances time runs whole frames of 0.1 s,
    /// so "wait 2" plays 20 frames and "jump" or "click" exactly one.
    /// </summary>
    const float frame = 0.1f;
    // What the player can touch in the body scene, by command name.
    static readonly Dictionary<string, GameObject> touchable = new Dictionary<string, GameObject>();

    /// <summary>
    /// Reads one command per line until input ends or the game quits; each command runs to
    /// completion, frames included, before the next line is read.
    /// </summary>
    public static void Main()
    {
        bool quit = false;
        // Application.Quit raises quitting, which sets this captured flag, so the loop stops right
        // after the command that quit.
        Application.quitting += () => quit = true;
        Open();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    /// <summary>
    /// The builders must be in the table before the load, because loading an index calls its
    /// builder from it. Registering again only overwrites, so a second Open restarts from a fresh
    /// menu, because a single-mode load ends every live object first.
    /// </summary>
    public static void Open()
    {
        Engine.scenes[0] = Menu;
        Engine.scenes[1] = Body;
        Engine.scenes[2] = Dialogue;
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Splitting drops empty entries, so a blank line gives no words and does nothing. A missing
    /// argument, a bad number or an unknown name is caught below and reported as an unknown
    /// command: "answer" alone fails at words[1], "move x 0" fails to parse, and "touch door" has
    /// no touchable entry.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null: break;
                // Find prints the message and returns null when no MenuManager is live, and ?.
                // then skips the call.
                case "start": Find<MenuManager>("nothing to click")?.StartGame(); break;
                case "exit": Find<MenuManager>("nothing to click")?.ExitGame(); break;
                case "click": Press(KeyCode.Mouse0); break;
                case "esc": Press(KeyCode.Escape); break;
                case "answer": Answer(int.Parse(words[1])); break;
                // Frame clears buttonsPressed at its end, so a jump press is seen by exactly one
                // frame.
                case "jump":
                    Input.buttonsPressed.Add("Jump");
                    Engine.Frame(frame);
                    break;
                // The first frame sees both the press and the hold, and the later frames see only
                // the hold: "hold 0.5" gives five held frames, with the press only in the first. A
                // length that rounds to no frames runs none, and the press is left for the next
                // frame.
                case "hold":
                    float seconds = Number(words[1]);
                    Input.buttonsPressed.Add("Jump");
                    Input.buttonsHeld.Add("Jump");
                    Wait(seconds);
                    Input.buttonsHeld.Remove("Jump");
                    break;
                case "move":
                    // Axes are set without running a frame and keep their values until the next
                    // move: "move 1 0" then "wait 1" pushes right for ten frames.
                    Input.axes["Horizontal"] = Number(words[1]);
                    Input.axes["Vertical"] = Number(words[2]);
                    break;
                // The player is always the first of the pair; Touch ignores a pair already
                // touching and Part one that is not, so repeats fire no second enter or exit.
                case "touch": Engine.Touch(touchable["player"], touchable[words[1]]); break;
                case "leave": Engine.Part(touchable["player"], touchable[words[1]]); break;
                case "wait": Wait(Number(words[1])); break;
                case "look": Look(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException)
        {
            Console.WriteLine("unknown command: " + line);
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Press(KeyCode key)
    {
        Input.keysPressed.Add(key);
        Engine.Frame(frame);
    }

    /// <summary>
    /// Runs Math.Round(seconds / 0.1) frames, so "wait 4.9" plays 49 frames and a negative length
    /// plays none.
    /// </summary>
    static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / frame); i++)
        {
            Engine.Frame(frame);
        }
    }

    static T Find<T>(string missing) where T : Object
    {
        T found = Object.FindObjectOfType<T>();
        if (found == null)
        {
            Console.WriteLine(missing);
        }
        return found;
    }

    // As the engine's Button does when clicked, only while it is shown.
    static void Answer(int number)
    {
        // Answers are 1-based, so "answer 1" clicks answerButtons[0]. A number outside 1 to 3
        // throws IndexOutOfRangeException, which Command reports as an unknown command; with the
        // panel hidden or no dialogue scene, the number is never used.
        DialogueManager dialogue = Object.FindObjectOfType<DialogueManager>();
        if (dialogue != null && dialogue.playerPanel.gameObject.activeSelf)
        {
            // The Button here carries no click handler, so the host calls HandleClick directly on
            // the AnswerButton that shares the button's object.
            dialogue.answerButtons[number - 1].GetComponent<AnswerButton>().HandleClick();
        }
        else
        {
            Console.WriteLine("nothing to click");
        }
    }

    static void Look()
    {
        // When there is no body scene, this prints "no body here" and loops over an empty array,
        // so only the player line can follow.
        BodyManager body = Find<BodyManager>("no body here");
        foreach (Item organ in body?.items ?? new Item[0])
        {
            // These indices rely on the layout Organ builds; a change there must be matched here
            // and in the tests' Bar, Slider and Butterflies.
            Transform bar = organ.transform.GetChild(1).GetChild(0);
            string level = organ is ThirdOrgan
                ? $"slider {bar.GetComponent<Slider>().value:0.###}"
                : $"bar {bar.GetChild(0).GetComponent<Image>().fillAmount:0.###}";
            string butterflies = organ is FirstOrgan
                ? $", butterflies {organ.transform.GetChild(2).GetComponent<ParticleSystem>().emission.rateOverTime}"
                : "";
            Console.WriteLine($"{organ.gameObject.name}: {level}, broken {organ.isBroken}, light {organ.lightBulb.activeSelf}, " +
                $"speed {organ.transform.GetChild(0).GetComponent<Animator>().speed}{butterflies}");
        }
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            Vector2 velocity = player.GetComponent<Rigidbody2D>().velocity;
            Animator anim = player.transform.GetChild(0).GetComponent<Animator>();
            Console.WriteLine($"player: velocity ({velocity.x:0.###}, {velocity.y:0.###}), facing " +
                $"{(player.transform.eulerAngles.y == 180 ? "left" : "right")}, Move {anim.GetInteger("Move")}, Action {anim.GetBool("Action")}");
        }
    }

    /// <summary>
    /// Made objects join the scene only when the builder returns and Engine.Load marks them loaded,
    /// so SetActive during building, as in Hidden, prints nothing.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            made.transform.SetParent(parent);
        }
        return made;
    }

    static GameObject Hidden(string name)
    {
        GameObject made = Make(name);
        made.SetActive(false);
        return made;
    }

    static void Menu()
    {
        Make("menu").AddComponent<MenuManager>().tutorialUI = Hidden("tutorialUI").transform;
    }

    static void Body()
    {
        // Commands, Look and the tests address the objects of the body scene by name through
        // touchable and by index through the order of items.
        BodyManager body = Make("body").AddComponent<BodyManager>();
        body.smokeParticle = Make("smokeParticle").AddComponent<ParticleSystem>();
        body.speaker = Make("speaker").AddComponent<AudioSource>();
        body.clip = new AudioClip();
        body.gameOverTimer = 10;

        FirstOrgan first = Organ<FirstOrgan>("first", 30);
        first.fixTime = 1;
        first.fixAmount = 10;
        // Made after Organ, so this becomes child 2 of the first organ, the index that Look and
        // the tests read.
        Make("butterflies", first.transform).AddComponent<ParticleSystem>();
        SecondOrgan second = Organ<SecondOrgan>("second", 20);
        second.fixAmount = 5;
        ThirdOrgan third = Organ<ThirdOrgan>("third", 0);
        third.advanceRate = 0.05f;
        Make("lever", third.transform);
        body.items = new Item[] { first, second, third };

        GameObject player = Make("player", null, "Player");
        player.AddComponent<Rigidbody2D>().gravityScale = 10;
        player.AddComponent<Collider2D>();
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.speed = 5;
        controller.acceleration = 50;
        Make("animator", player.transform).AddComponent<Animator>();
        GameObject ladder = Make("ladder", null, "Ladder");
        ladder.AddComponent<Collider2D>();
        GameObject hint = Make("tutorialTrigger");
        hint.AddComponent<Collider2D>();
        hint.AddComponent<TutorialTrigger>().tutorial = Hidden("tutorial").transform;

        // Cleared so each body build replaces the previous one's objects; the entries stay after
        // other scenes load, until the next body scene is built.
        touchable.Clear();
        touchable["player"] = player;
        touchable["first"] = first.gameObject;
        touchable["second"] = second.gameObject;
        touchable["third"] = third.gameObject;
        touchable["ladder"] = ladder;
        touchable["hint"] = hint;
    }

    // Children by index: 0 the animator; 1 the bar, with the fill Image at 1 → 0 → 0, or the Slider at 1 → 0.
    static T Organ<T>(string name, int breakTime) where T : Item, new()
    {
        // Every organ is tagged "Organ" and has a Collider2D, which Engine.Trigger passes to the
        // player's scripts when the two touch.
        GameObject organ = Make(name, null, "Organ");
        organ.AddComponent<Collider2D>();
        T item = organ.AddComponent<T>();
        item.breakTime = breakTime;
        // The light bulb is a separate root object, not a child, so it does not shift the child
        // indices.
        item.lightBulb = Hidden(name + " lightBulb");
        Make("animator", organ.transform).AddComponent<Animator>();
        Transform bar = Make("bar", organ.transform).transform;
        // The slider runs from 0 to 2 and starts at 1, the middle; Slider clamps any value outside
        // that range.
        if (item is ThirdOrgan)
        {
            Slider slider = Make("slider", bar).AddComponent<Slider>();
            slider.maxValue = 2;
            slider.value = 1;
        }
        else
        {
            Make("fill", Make("frame", bar).transform).AddComponent<Image>();
        }
        return item;
    }

    static void Dialogue()
    {
        DialogueManager dialogue = Make("dialogue").AddComponent<DialogueManager>();
        dialogue.partnerPanel = Hidden("partnerPanel").transform;
        dialogue.playerPanel = Make("playerPanel").transform;
        dialogue.playerTextPanel = Make("playerTextPanel").transform;
        dialogue.partnerText = Make("partnerText", dialogue.partnerPanel).AddComponent<TextMeshProUGUI>();
        dialogue.playerText = Make("playerText", dialogue.playerTextPanel).AddComponent<TextMeshProUGUI>();
        dialogue.answerButtons = new Button[3];
        // Button i is named answerButton{i+1} and holds its answer text as child 0; its
        // AnswerButton and Button share one object, which Answer and the tests' AnswerText depend
        // on.
        for (int i = 0; i < 3; i++)
        {
            GameObject button = Make("answerButton" + (i + 1), dialogue.playerPanel);
            Make("answer" + (i + 1), button.transform).AddComponent<TextMeshProUGUI>();
            button.AddComponent<AnswerButton>();
            dialogue.answerButtons[i] = button.AddComponent<Button>();
        }
        dialogue.gameOverUI = Hidden("gameOverUI").transform;

        dialogue.introDialogues = new[]
        {
            "Sorry I'm late.", "The bus was full.", "Nice place, isn't it?", "I've never been here.",
            "The menu is huge.", "I'll take the soup.", "So... here we are.", "Yes. Here we are.",
            "I'm a bit nervous.", "Me too, honestly.", "Shall we talk?", "Let's talk.", "Tell me about you.",
        };
        dialogue.goodEnding = new[] { "This was lovely.", "It really was.", "See you soon?" };
        dialogue.badEnding = new[] { "I should go.", "Already?", "Goodbye." };
        dialogue.fallimentareEnding = new[] { "Did I say something wrong?", "Everything.", "Oh." };
        dialogue.deadEnding = new[] { "My heart...", "Everything goes dark." };
        dialogue.goodSubjects = new List<SubjectTemplate>
        {
            Subject(SubjectType.good, "Do you like the sea?", "I love it.", "Too wet.", "What sea?", "Me too!", "Oh.", "Huh?"),
            Subject(SubjectType.good, "Any pets?", "A cat.", "Pets are dirty.", "I ate it.", "Cute!", "Rude.", "What?!"),
        };
        dialogue.badSubjects = new List<SubjectTemplate>
        {
            Subject(SubjectType.bad, "You seem bored.", "Not at all!", "A little.", "Zzz.", "Good.", "Great.", "Wow."),
            Subject(SubjectType.bad, "Is that a stain?", "Just soup.", "Mind yours.", "Blood.", "Ah.", "Hey!", "Eek."),
        };
        dialogue.fallimentareSubjects = new List<SubjectTemplate>
        {
            Subject(SubjectType.fallimentare, "Are you okay?", "Yes, sorry.", "Leave me.", "No.", "Phew.", "Fine!", "Oh no."),
            Subject(SubjectType.fallimentare, "Why are you shaking?", "It's cold.", "I'm not.", "Organs.", "Ah.", "Sure.", "What?"),
        };
        dialogue.damages = new float[] { 1, 3, 5 };
        // The tests find an unanswered subject still open 14.7 s after the intro but replaced by
        // 17 s.
        dialogue.subjectTime = 15;
    }

    // Three answers, then their reactions, each in type order: good, bad, fallimentare.
    static SubjectTemplate Subject(SubjectType type, string main, params string[] lines)
    {
        return new SubjectTemplate
        {
            subjectType = type,
            mainSubject = main,
            answers = Enumerable.Range(0, 3).Select(i => new AnswerTemplate { answerType = (SubjectType)i, answerText = lines[i] }).ToArray(),
            reactions = Enumerable.Range(0, 3).Select(i => new ReactionTemplate { reactionType = (SubjectType)i, reactionText = lines[i + 3] }).ToArray(),
        };
    }
}
