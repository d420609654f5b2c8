/*
 * Moves the attached object by each drag's pointer delta in both axes, so the user can pan it
 * freely.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MothImageScrollable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    bool dragging = false;

    public void OnDrag(PointerEventData eventData)
    {
        transform.position += new Vector3(eventData.delta.x, eventData.delta.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
    }
}
