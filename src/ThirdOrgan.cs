/*
 * A body item driven by a slider instead of breakTimer. Once the conversation starts, the value
 * moves down at advanceRate per second, or up while leverUp, and each Jump press in the trigger
 * flips the lever and the direction. Reaching 0 or 2 breaks it once and raises
 * OnThirdItemDestroyed, which BodyManager counts; within 0.5 of either limit the animation
 * doubles. Damage pushes the value half its amount further in the current direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThirdOrgan : Item
{
    Slider slider;
    Transform lever;
    public float advanceRate;
    public bool leverUp;

    public delegate void DestroyThirdItem();
    public static event DestroyThirdItem OnThirdItemDestroyed;

    /// <summary>
    /// Replaces the base Start: it sets anim and subscribes itself, and fillImage is never looked
    /// up. Update also skips the base, so breakTimer wear never applies.
    /// </summary>
    void Start()
    {
        slider = transform.GetChild(1).transform.GetChild(0).GetComponent<Slider>();
        lever = transform.GetChild(2);

        anim = transform.GetChild(0).GetComponent<Animator>();

        DialogueManager.OnConversationStarted += StartConversation;
    }

    void Update()
    {
        if (Input.GetButtonDown("Jump") && canFix)
        {
            // Fix runs before the move below, so after a flip at a limit the value starts moving
            // back in the same frame.
            Fix();
        }

        if (conversationStarted)
        {
            if (!leverUp)
            {
                // Example: advanceRate 0.1 takes the value from 1 to 0 in ten seconds.
                slider.value -= advanceRate * Time.deltaTime;
            }
            else
            {
                slider.value += advanceRate * Time.deltaTime;
            }

            if (slider.value <= 0 || slider.value >= 2)
            {
                if (!isBroken)
                {
                    isBroken = true;
                    OnThirdItemDestroyed();
                    lightBulb.SetActive(true);
                }
                anim.speed = 0;
            }
            else if (slider.value <= 0.5f || slider.value >= 1.5f)
            {
                anim.speed = 2;
            }
            else
            {
                anim.speed = 1;
            }
        }
    }

    public override void Fix()
    {
        if (!leverUp)
        {
            lever.localEulerAngles = new Vector3(0, 0, -35);
            leverUp = true;
        }
        else
        {
            lever.localEulerAngles = new Vector3(0, 0, 35);
            leverUp = false;
        }
        base.Fix();
    }

    public override void Break(float damage)
    {
        if (!leverUp)
        {
            slider.value -= damage / 2;
        }
        else
        {
            slider.value += damage / 2;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            canFix = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Player"))
        {
            canFix = false;
        }
    }
}
