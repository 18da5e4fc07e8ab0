/*
 * Runs the conversation in phases that Update picks by flag: a click-through intro, then subjects
 * drawn at random from three pools, then a type-specific ending or the death lines. Each answer's
 * type, stored in situation, chooses the reaction text, the damage sent through OnItemBroke to a
 * random body item and, two seconds later, the pool the next subject comes from. When that pool is
 * empty, gameEnded plays the matching ending. OnConversationStarted tells the items to begin
 * wearing, and BodyManager.OnDeath switches to the death sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class DialogueManager : MonoBehaviour
{
    [Header("UI")]
    public Transform partnerPanel;
    public Transform playerPanel;
    public Transform playerTextPanel;
    public TextMeshProUGUI partnerText;
    public TextMeshProUGUI playerText;
    public Button[] answerButtons;
    public Transform gameOverUI;

    [Header("Intro Dialogues")]
    [TextArea]
    public string[] introDialogues;
    bool introFinished;
    int actualIntro;

    [Header("EndDialogues")]
    [TextArea]
    public string[] goodEnding;
    [TextArea]
    public string[] badEnding;
    [TextArea]
    public string[] fallimentareEnding;
    [TextArea]
    public string[] deadEnding;
    string[] actualEnding;
    bool gameEnded;
    bool gameOver;
    /// <summary>
    /// Set by whichever ending sequence runs first, so its opening '...' is shown once.
    /// </summary>
    bool gameOverStarted;
    /// <summary>
    /// Next line of the ending being played; EndConversation and GameOver share it and nothing
    /// resets it.
    /// </summary>
    int actualEndIndex;

    [Header("Subjects")]
    public List<SubjectTemplate> goodSubjects;
    public List<SubjectTemplate> badSubjects;
    public List<SubjectTemplate> fallimentareSubjects;

    [Header("Damage Values")]
    public float[] damages;
    /// <summary>
    /// Seconds allowed per subject before Update answers bad automatically.
    /// </summary>
    public float subjectTime;
    SubjectTemplate actualSubject;
    /// <summary>
    /// Type of the last answer as an int; it picks the reaction, the damage, the next pool and the
    /// ending.
    /// </summary>
    int situation;
    float subjectTimer;

    public delegate void ConversationStarted();
    public static event ConversationStarted OnConversationStarted;

    public delegate void BreakItem(int i, float damage);
    /// <summary>
    /// Carries a body item index and a damage amount; BodyManager passes them to that item's Break.
    /// </summary>
    public static event BreakItem OnItemBroke;

    void Start()
    {
        playerText.text = introDialogues[actualIntro];
        actualIntro++;

        playerPanel.gameObject.SetActive(false);

        BodyManager.OnDeath += PlayerDead;
    }

    void OnDestroy()
    {
        BodyManager.OnDeath -= PlayerDead;
    }

    void Update()
    {
        if (!introFinished)
        {
            CicleIntro();
        }
        if (gameOver)
        {
            GameOver();
        }
        if (gameEnded)
        {
            EndConversation((SubjectType)situation);
        }
        
        // The timer also runs through the two-second wait after an answer, which is why NewSubject
        // resets it again; a timeout counts as a bad answer.
        if (actualSubject != null && !gameOver && !gameEnded)
        {
            subjectTimer += Time.deltaTime;
            if (subjectTimer >= subjectTime)
            {
                AnswerButtonClicked(SubjectType.bad);
            }
        }
    }

    /// <summary>
    /// Draws a random subject of the given type and removes it from its pool, so no subject
    /// repeats. When the pool is empty it hides the panels and sets gameEnded, and Update then
    /// plays the ending for this type.
    /// </summary>
    public void GetSubject(SubjectType type)
    {
        switch (type)
        {
            case SubjectType.good:
                {
                    // Int Range excludes Count, and for an empty list it returns 0, which goes
                    // unused because the check below breaks first. Example: with three subjects, i
                    // is 0, 1 or 2 and two remain afterwards.
                    int i = Random.Range(0, goodSubjects.Count);
                    if (goodSubjects.Count == 0)
                    {
                        gameEnded = true;
                        playerPanel.gameObject.SetActive(false);
                        playerTextPanel.gameObject.SetActive(false);
                        partnerPanel.gameObject.SetActive(false);

                        break;
                    }
                    actualSubject = goodSubjects[i];
                    goodSubjects.RemoveAt(i);
                    partnerText.text = actualSubject.mainSubject;
                    SetAnswerButtons(actualSubject);
                    break;
                }

            case SubjectType.bad:
                {
                    int i = Random.Range(0, badSubjects.Count);
                    if (badSubjects.Count == 0)
                    {
                        gameEnded = true;
                        playerPanel.gameObject.SetActive(false);
                        playerTextPanel.gameObject.SetActive(false);
                        partnerPanel.gameObject.SetActive(false);

                        break;
                    }
                    actualSubject = badSubjects[i];
                    badSubjects.RemoveAt(i);
                    partnerText.text = actualSubject.mainSubject;
                    SetAnswerButtons(actualSubject);
                    break;
                }

            case SubjectType.fallimentare:
                {
                    int i = Random.Range(0, fallimentareSubjects.Count);
                    if (fallimentareSubjects.Count == 0)
                    {
                        gameEnded = true;
                        playerPanel.gameObject.SetActive(false);
                        playerTextPanel.gameObject.SetActive(false);
                        partnerPanel.gameObject.SetActive(false);

                        break;
                    }
                    actualSubject = fallimentareSubjects[i];
                    fallimentareSubjects.RemoveAt(i);
                    partnerText.text = actualSubject.mainSubject;
                    SetAnswerButtons(actualSubject);
                    break;
                }
        }
    }

    /// <summary>
    /// Button i gets actualSubject.answers[i], so every subject needs at least as many answers as
    /// there are buttons; GetSubject passes that same subject as template.
    /// </summary>
    public void SetAnswerButtons(SubjectTemplate template)
    {
        playerPanel.gameObject.SetActive(true);
        for (int i = 0; i < answerButtons.Length; i++)
        {
            answerButtons[i].GetComponent<AnswerButton>().Setup(actualSubject.answers[i]);
        }
    }

    /// <summary>
    /// Runs for a click and for a timeout. Example: a bad answer sets situation to 1, shows
    /// reactions[1], sends damages[1] to a random item and, two seconds later, draws from
    /// badSubjects.
    /// </summary>
    public void AnswerButtonClicked(SubjectType type)
    {
        subjectTimer = 0;

        situation = (int)type;
        playerPanel.gameObject.SetActive(false);
        // reactions is read by position, not by reactionType, so each subject lists them as good,
        // bad, fallimentare.
        partnerText.text = actualSubject.reactions[situation].reactionText;

        StartCoroutine(NewSubject());
        // Int Random.Range excludes 3, so any of items 0, 1 and 2 can take answer damage; damages
        // must have one entry per type. The dialogue scene alone, after Escape, has no body to damage.
        OnItemBroke?.Invoke(Random.Range(0, 3), damages[situation]);
    }

    IEnumerator NewSubject()
    {
        // The wait leaves the reaction on screen before the next subject replaces partnerText.
        yield return new WaitForSeconds(2);
        // The next subject gets its full subjectTime.
        subjectTimer = 0;

        GetSubject((SubjectType)situation);
    }

    /// <summary>
    /// Each left click shows the line at actualIntro, on the partner panel for indices 7, 9, 11 and
    /// 12 and on the player panel otherwise, then advances; after the last line the first subject
    /// is drawn and OnConversationStarted starts the items' wear.
    /// </summary>
    void CicleIntro()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (actualIntro == 7 ||
                actualIntro == 9 ||
                actualIntro == 11 ||
                actualIntro == 12
               )
            {
                playerTextPanel.gameObject.SetActive(false);
                partnerPanel.gameObject.SetActive(true);
                partnerText.text = introDialogues[actualIntro];
            }
            else
            {
                playerTextPanel.gameObject.SetActive(true);
                partnerPanel.gameObject.SetActive(false);
                playerText.text = introDialogues[actualIntro];
            }

            actualIntro++;
            if (actualIntro == introDialogues.Length)
            {
                introFinished = true;
                // The conversation always opens with a good subject.
                GetSubject(SubjectType.good); //Here start the Conversation
                OnConversationStarted();
            }
        }
    }

    /// <summary>
    /// Plays the ending for the last answer's type, one line per click after an opening '...' from
    /// the partner. Good and bad endings put even indices on the partner panel and odd ones on the
    /// player panel, fallimentare the reverse; after the last line, good and bad load scene 2 and
    /// fallimentare loads scene 0.
    /// </summary>
    void EndConversation(SubjectType type)
    {
        if (!gameOverStarted)
        {
            partnerPanel.gameObject.SetActive(true);
            playerTextPanel.gameObject.SetActive(false);
            partnerText.text = "...";
            gameOverStarted = true;
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            switch (type)
            {
                case SubjectType.good:
                    {
                        // Example: a four-line good ending shows partner, player, partner, player,
                        // then loads the scene on the fourth click.
                        if (actualEndIndex == 0 || actualEndIndex % 2 == 0)
                        {
                            playerTextPanel.gameObject.SetActive(false);
                            partnerPanel.gameObject.SetActive(true);
                            partnerText.text = goodEnding[actualEndIndex];
                        }
                        else
                        {
                            playerTextPanel.gameObject.SetActive(true);
                            partnerPanel.gameObject.SetActive(false);
                            playerText.text = goodEnding[actualEndIndex];
                        }

                        actualEndIndex++;

                        if (actualEndIndex == goodEnding.Length)
                        {
                            SceneManager.LoadScene(2);
                        }

                        break;
                    }

                case SubjectType.bad:
                    {
                        if (actualEndIndex == 0 || actualEndIndex % 2 == 0)
                        {
                            playerTextPanel.gameObject.SetActive(false);
                            partnerPanel.gameObject.SetActive(true);
                            partnerText.text = badEnding[actualEndIndex];
                        }
                        else
                        {
                            playerTextPanel.gameObject.SetActive(true);
                            partnerPanel.gameObject.SetActive(false);
                            playerText.text = badEnding[actualEndIndex];
                        }

                        actualEndIndex++;

                        if (actualEndIndex == badEnding.Length)
                        {
                            SceneManager.LoadScene(2);
                        }

                        break;
                    }

                case SubjectType.fallimentare:
                    {
                        if (actualEndIndex == 0 || actualEndIndex % 2 == 0)
                        {
                            playerTextPanel.gameObject.SetActive(true);
                            partnerPanel.gameObject.SetActive(false);
                            playerText.text = fallimentareEnding[actualEndIndex];
                        }
                        else
                        {
                            playerTextPanel.gameObject.SetActive(false);
                            partnerPanel.gameObject.SetActive(true);
                            partnerText.text = fallimentareEnding[actualEndIndex];
                        }

                        actualEndIndex++;

                        if (actualEndIndex == fallimentareEnding.Length)
                        {
                            SceneManager.LoadScene(0);
                        }

                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Unlike EndConversation, every dead-ending line goes to the player text panel.
    /// </summary>
    void GameOver()
    {
        if (!gameOverStarted)
        {
            playerTextPanel.gameObject.SetActive(true);
            playerText.text = "...";
            gameOverStarted = true;
        }

        if (Input.GetKeyDown(KeyCode.Mouse0) && actualEndIndex < deadEnding.Length)
        {
            // Each click shows the next dead-ending line; clicks after the last one do nothing.
            playerText.text = deadEnding[actualEndIndex];

            actualEndIndex++;
            // The bound in the check above lets this hold only once, so BackToMenu starts a single
            // time.
            if (actualEndIndex == deadEnding.Length)
            {
                StartCoroutine(BackToMenu());
            }
        }
    }

    /// <summary>
    /// BodyManager raises OnDeath every frame after its timer runs out until all items are fixed;
    /// repeated calls just set the same state again.
    /// </summary>
    void PlayerDead()
    {
        playerPanel.gameObject.SetActive(false);
        partnerPanel.gameObject.SetActive(false);
        gameOver = true;
    }

    /// <summary>
    /// Shows the game-over UI, waits five seconds, then loads scene 0.
    /// </summary>
    IEnumerator BackToMenu()
    {
        gameOverUI.gameObject.SetActive(true);
        yield return new WaitForSeconds(5);

        SceneManager.LoadScene(0);
    }
}
