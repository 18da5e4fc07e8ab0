/*
 * Base for the body organs: after OnConversationStarted, Update adds elapsed time to breakTimer
 * and drains the fill image. When breakTime is reached, it breaks the item, lights its bulb and
 * raises OnItemDestroyed for BodyManager to count. Fix clears a broken state and raises
 * OnItemFixed; subclasses decide how damage and repairs move breakTimer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    public delegate void DestroyItem();
    public static event DestroyItem OnItemDestroyed;
    public delegate void FixItem();
    public static event FixItem OnItemFixed;

    public bool isBroken;
    public int breakTime;
    protected Image fillImage;
    protected float breakTimer;
    protected bool canFix;
    public GameObject lightBulb;

    protected Animator anim;

    protected bool conversationStarted;

    protected void Start()
    {
        fillImage = transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>();
        anim = transform.GetChild(0).GetComponent<Animator>();

        DialogueManager.OnConversationStarted += StartConversation;
    }

    protected void Update()
    {
        if (!isBroken && conversationStarted)
        {
            breakTimer += Time.deltaTime;
            // Example: breakTime 20 with breakTimer 5 gives a fill of 0.75.
            fillImage.fillAmount = 1 - breakTimer / breakTime;

            if (breakTimer >= breakTime)
            {
                breakTimer = 0;
                isBroken = true;
                OnItemDestroyed();
                lightBulb.SetActive(true);
            }
        }
    }

    public virtual void Break(float damage)
    {
        //Second Organ override that
        isBroken = true;
    }

    public virtual void Fix()
    {
        if (isBroken)
        {
            isBroken = false;
            lightBulb.SetActive(false);
            // Raised only when a break is repaired, so BodyManager's count drops once per break.
            OnItemFixed();
        }
    }

    public void StartConversation()
    {
        conversationStarted = true;
    }
}
