using UnityEngine;

/// <summary>
/// Shows a hint only while the player is inside this trigger.
/// </summary>
public class TutorialTrigger : MonoBehaviour
{
    Transform tutorial;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            // Nothing in this class assigns tutorial, so a reference must exist before the player
            // enters.
            tutorial.gameObject.SetActive(true);
        }
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            tutorial.gameObject.SetActive(false);
        }
    }
}
