/*
 * Conversation data: a subject holds its prompt, answers and reactions, and SubjectType's order
 * (good 0, bad 1, fallimentare 2) indexes damages and reactions.
 */
using UnityEngine;

public enum SubjectType
{
    good, bad, fallimentare
}

[CreateAssetMenu(fileName = "Template", menuName = "Subjects/Template")]
public class SubjectTemplate : ScriptableObject
{
    public SubjectType subjectType;
    [TextArea]
    public string mainSubject;
    public AnswerTemplate[] answers;

    public ReactionTemplate[] reactions;
}

public class Subject
{
    public SubjectTemplate subject;
}
