/*
 * A clickable answer in the dialogue: Setup copies the type and label from an AnswerTemplate, and
 * a click hands that type to DialogueManager.AnswerButtonClicked.
 */
using UnityEngine;
using TMPro;

public class AnswerButton : MonoBehaviour
{
    public SubjectType answerType;
    TextMeshProUGUI answerText;
    DialogueManager manager;

    void Awake()
    {
        manager = FindObjectOfType<DialogueManager>();
        answerText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    public void Setup(AnswerTemplate template)
    {
        answerType = template.answerType;
        answerText.text = template.answerText;
    }

    public void HandleClick()
    {
        manager.AnswerButtonClicked(answerType);
    }
}
