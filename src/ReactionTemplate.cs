/*
 * Editor-created asset holding one reaction text and its answer type.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Reaction", menuName = "Subjects/Reaction")]
public class ReactionTemplate : ScriptableObject
{
    public SubjectType reactionType;
    [TextArea]
    public string reactionText;
}
