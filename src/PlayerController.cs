/*
 * Moves the player's 2D body: Update reads the axes to set desiredVelocity and the animation, and
 * FixedUpdate eases the rigidbody's velocity toward it by at most acceleration per second. Near a
 * ladder, vertical input switches to climbing with gravity off and the body kinematic, and leaving
 * the ladder trigger restores gravity scale 10. Trigger callbacks set the nearLadder and nearOrgan
 * flags that Update reads.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float speed;
    public float acceleration;
    Rigidbody2D body;
    Vector2 velocity, desiredVelocity;
    Animator anim;
    bool nearLadder, nearOrgan;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();

        anim = transform.GetChild(0).GetComponent<Animator>();
    }

    void Update()
    {
        float xInput = Input.GetAxis("Horizontal");
        float yInput = Input.GetAxis("Vertical");

        if (nearLadder && yInput != 0)
        {
            anim.SetInteger("Move", 2);
            anim.speed = 1;

            body.gravityScale = 0;
            body.isKinematic = true;
            desiredVelocity = Vector2.up * yInput * speed;
            // Returning here skips the horizontal branch and the Action update, so climbing
            // ignores sideways input.
            return;
        }
        else
        {
            desiredVelocity = Vector2.right * xInput * speed;

            if (xInput != 0)
            {
                anim.SetInteger("Move", 1);

                if (xInput > 0)
                {
                    transform.eulerAngles = new Vector2(0, 0);
                }
                else
                {
                    transform.eulerAngles = new Vector2(0, 180);
                }
            }
            else 
            { 
                // Zero gravity means the body is still on a ladder with no vertical input, so the
                // climb animation is paused rather than switched to idle.
                if (body.gravityScale != 0)
                {
                    anim.speed = 1;
                    anim.SetInteger("Move", 0);
                }
                else
                {
                    anim.speed = 0;
                }
            }
        }

        if (nearOrgan && Input.GetButton("Jump"))
        {
            anim.SetBool("Action", true);
        }
        else
        {
            anim.SetBool("Action", false);
        }
    }

    void FixedUpdate()
    {
        velocity = body.velocity;
        // In FixedUpdate, deltaTime is the fixed step; for example, acceleration 50 with a 0.02 s
        // step changes each axis by at most 1 per step.
        float maxSpeedChange = acceleration * Time.deltaTime;
        velocity.x = Mathf.MoveTowards(velocity.x, desiredVelocity.x, maxSpeedChange);
        velocity.y = Mathf.MoveTowards(velocity.y, desiredVelocity.y, maxSpeedChange);

        body.velocity = velocity;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Ladder"))
        {
            nearLadder = true;
        }
        else if (collision.transform.CompareTag("Organ"))
        {
            nearOrgan = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Ladder"))
        {
            body.gravityScale = 10;
            body.isKinematic = false;
            nearLadder = false;
        }
        else if (collision.transform.CompareTag("Organ"))
        {
            nearOrgan = false;
        }
    }
}
