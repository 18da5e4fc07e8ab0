/*
 * Counts the body items that are currently broken and signals death when any stays broken too
 * long. Start subscribes to dialogue damage and to item destroy and fix events; each destroy
 * raises itemBroken and starts sound and smoke, and each fix lowers it and stops them at zero.
 * While itemBroken is above zero, Update adds up time and raises OnDeath once it reaches
 * gameOverTimer seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BodyManager : MonoBehaviour
{
    public Item[] items;
    public int itemBroken;
    public int gameOverTimer;
    float gameOverTime;
    public ParticleSystem smokeParticle;
    public delegate void Dead();
    public static event Dead OnDeath;

    public AudioSource speaker;
    public AudioClip clip;

    void Start()
    {
        DialogueManager.OnItemBroke += BreakItem;

        ThirdOrgan.OnThirdItemDestroyed += DestroyItem;

        Item.OnItemDestroyed += DestroyItem;
        Item.OnItemFixed += FixItem;

        speaker.clip = clip;
    }

    void OnDestroy()
    {
        // The events outlive the scene, so an ended BodyManager leaves them before it is gone.
        DialogueManager.OnItemBroke -= BreakItem;

        ThirdOrgan.OnThirdItemDestroyed -= DestroyItem;

        Item.OnItemDestroyed -= DestroyItem;
        Item.OnItemFixed -= FixItem;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(2);
        }

        if (itemBroken > 0)
        {
            // The timer resets only when the count returns to zero, so fixing one of two broken
            // items keeps it running.
            gameOverTime += Time.deltaTime;
            if (gameOverTime >= gameOverTimer)
            {
                OnDeath();
            }
        }
    }

    public void BreakItem(int i, float damage)
    {
        // DialogueManager sends an index from 0 to 2, so items needs at least three entries.
        items[i].Break(damage);
    }

    public void DestroyItem()
    {
        if (clip != null)
        {
            speaker.Play();
        }

        itemBroken++;
        if (smokeParticle != null)
        {
            smokeParticle.Play();
        }
    }

    public void FixItem()
    {
        itemBroken--;
        if (itemBroken == 0)
        {
            speaker.Stop();
            if (smokeParticle != null)
            {
                smokeParticle.Stop();
            }
            gameOverTime = 0;
        }
    }
}
