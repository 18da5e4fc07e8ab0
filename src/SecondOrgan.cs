/*
 * A body item repaired one Jump press at a time while the player is in its trigger. Each press
 * removes fixAmount of wear, answer damage adds wear, and animation speed shows the state: stopped
 * when broken, double from half of breakTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondOrgan : Item
{
    public float fixAmount;
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();

        if (Input.GetButtonDown("Jump") && canFix)
        {
            Fix();
        }

        if (isBroken)
        {
            anim.speed = 0;
        }
        else if (breakTimer >= breakTime / 2f)
        {
            anim.speed = 2;
        }
        else
        {
            anim.speed = 1;
        }
    }

    public override void Fix()
    {
        if (!isBroken)
        {
            breakTimer -= fixAmount;
        }
        else
        {
            // Example: breakTime 10 and fixAmount 3 restart a repaired item at 7, three seconds
            // from breaking again.
            breakTimer = breakTime - fixAmount;
        }
        if (breakTimer < 0) breakTimer = 0;

        base.Fix();
    }

    public override void Break(float damage)
    {
        breakTimer += damage;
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
