/*
 * A body item repaired by holding Jump while the player stands in its trigger: every fixTime
 * seconds held removes fixAmount of wear from breakTimer and clears a broken state. Answer damage
 * adds wear rather than breaking it at once, and the butterfly emission rate shows the state: 6
 * when broken, 3 from half of breakTime, otherwise 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstOrgan : Item
{
    public float fixTime;
    public float fixAmount;
    float fixTimer;
    ParticleSystem butterflies;

    void Start()
    {
        // Unity calls only this Start, so the base setup must be invoked explicitly; Update does
        // the same.
        base.Start();

        butterflies = transform.GetChild(2).GetComponent<ParticleSystem>();
    }

    void Update()
    {
        base.Update();

        if (Input.GetButton("Jump") && canFix)
        {
            Fix();
        }

        ParticleSystem.EmissionModule emission = butterflies.emission;
        if (isBroken)
        {
            emission.rateOverTime = 6;
        }
        else if (breakTimer >= breakTime / 2f)
        {
            emission.rateOverTime = 3;
        }
        else
        {
            emission.rateOverTime = 1;
        }
        
    }

    public override void Fix()
    {
        // fixTimer is not cleared when Jump is released, so separate holds add up.
        fixTimer += Time.deltaTime;
        
        if (fixTimer >= fixTime)
        {
            fixTimer = 0;

            breakTimer -= fixAmount;
            if (breakTimer < 0) breakTimer = 0;

            base.Fix();
        }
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
