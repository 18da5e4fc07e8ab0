/*
 * Editor-created asset holding one answer's text and the subject type it leads to.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Answer", menuName = "Subjects/Answer")]
public class AnswerTemplate : ScriptableObject
{
    public SubjectType answerType;
    [TextArea]
    public string answerText;
}
