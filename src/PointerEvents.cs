/*
 * Forwards EventSystem pointer callbacks on this object (pointer down, potential drag start, drag,
 * drag end and click) to C# events, passing the PointerEventData through unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEvents : MonoBehaviour, IPointerDownHandler, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Camera eventCamera;

    public event OnPointerActon OnInitDragEvt;
    public event OnPointerActon OnDragEvt;
    public event OnPointerActon OnEndDragEvt;
    public event OnPointerActon OnClickEvt;
    public event OnPointerActon OnPointerDownEvt;

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Each handler checks for subscribers first, since invoking an event that has none would
        // throw a NullReferenceException.
        if(OnInitDragEvt != null)
        OnInitDragEvt(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragEvt != null)
            OnDragEvt(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnEndDragEvt != null)
            OnEndDragEvt(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClickEvt != null)
            OnClickEvt(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnPointerDownEvt != null)
            OnPointerDownEvt(eventData);
    }

    /// <summary>
    /// Signature shared by all five events.
    /// </summary>
    public delegate void OnPointerActon(PointerEventData eventData);
        
    void Awake()
    {
       
    }

    void OnDestroy()
    {
    }
}
