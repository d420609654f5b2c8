/*
 * Gives a dropped item a UI image and a Moth or Debris category, and lets other code push it
 * through its Rigidbody2D.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroppedItem : MonoBehaviour
{
    public enum Type { Moth, Debris }

    public Image image;
    public RectTransform rectTransform;
    public Type type;

    [HideInInspector]
    public float spawnTime;
    Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Uses the body cached in Awake, so calling this before Awake has run fails.
    /// </summary>
    public void applyForce(Vector3 force)
    {
        rb.AddForce(force);
    }
}
