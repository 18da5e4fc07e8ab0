/*
 * Shows the tutorial object while a Player-tagged collider is inside this trigger and hides it
 * when the collider leaves.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public Transform tutorial;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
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
