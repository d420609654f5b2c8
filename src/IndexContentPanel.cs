/*
 * Lets the user drag the moth index panel up and down. On a click that is not part of a drag, it
 * finds the child IndexCard under the pointer and calls its OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IndexContentPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    RectTransform transform;
    bool dragging = false;
    Vector3[] _corners = new Vector3[4];

    void Start()
    {
        transform = GetComponent<RectTransform>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position += new Vector3(0.0f, eventData.delta.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (dragging)
        {
            return;
        }

        foreach (Transform child in transform)
        {
            IndexCard card = child.GetComponent<IndexCard>();
            if (!card)
            {
                continue;
            }

            // World corners come in the order bottom-left, top-left, top-right, bottom-right, so
            // the test checks that the pointer lies strictly inside the card; the first card that
            // matches wins.
            card.GetComponent<RectTransform>().GetWorldCorners(_corners);
            
            if (eventData.position.x > _corners[0].x &&
                eventData.position.x < _corners[2].x &&
                eventData.position.y > _corners[0].y &&
                eventData.position.y < _corners[1].y)
            {
                card.OnClick();
                break;
            }
        }
    }
}
