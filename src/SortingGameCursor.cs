/*
 * Pushes falling items away from the cursor. LateUpdate keeps the cursor's latest movement between
 * samples. When the cursor touches something in 2D, that movement is scaled and raised to a
 * minimum strength. It is then applied to the hit DroppedItem, and SortingGame is asked to play a
 * hit sound sized to the movement.
 */
using UnityEngine;

public class SortingGameCursor : MonoBehaviour
{
    public SortingGame sortingGame;

    [Tooltip("Scales cursor velocity when pushing objects")]
    public float collisionForceScale;
    public float minCollisionForceScale;

    Vector3 velocity = Vector3.zero;
    Vector3 velocityScale = new Vector3(1, 0.5f, 0);

    Vector3 lastPos;
    
    void Start()
    {
        lastPos = transform.position;
    }

    void LateUpdate()
    {
        //Only takes a sample once the cursor has moved a noticeable distance
        if (Vector3.Distance(transform.position, lastPos) > 0.01f)
        {
            // This is a displacement between samples, not a per-second speed. It keeps its last
            // value while the cursor rests, so a later collision still uses the most recent move.
            velocity = transform.position - lastPos;
            lastPos = transform.position;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        var collisionMagnitude = velocity.magnitude;
        if (velocity.magnitude > 0)
        {
            var direction = velocity * collisionForceScale;
            if (direction.magnitude < minCollisionForceScale)
            {
                direction = direction.normalized * minCollisionForceScale;
            }

            DroppedItem item = collision.gameObject.GetComponent<DroppedItem>();
            item.applyForce(direction);
            // A movement of 0.1 gives (0.3)^1.5 ≈ 0.16. Movements below about 0.072 clamp to 0.1,
            // and from about 0.334 up they clamp to 1.
            var soundScale = Mathf.Clamp(Mathf.Pow(collisionMagnitude * 3, 1.5f), 0.1f, 1f);
            sortingGame.cursorHit(item, soundScale);
        }
    }
}
