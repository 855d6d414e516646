/*
 * Turns pointer presses on this object's EventTrigger into a 1 or 0 in InputButton, which other
 * scripts read each frame, as CameraOrbit does for the gas button. Start registers both listeners
 * on GetComponent's result, so an EventTrigger must already be on the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonInput : MonoBehaviour
{
    [HideInInspector]
    public float InputButton;

    private void Start()
    {
        EventTrigger trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(data => { OnPointerDown((PointerEventData)data); });

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener(data => { OnPointerUp((PointerEventData)data); });

        trigger.triggers.Add(entry);
        trigger.triggers.Add(entry2);
    }

    private void OnPointerDown(PointerEventData data)
    {
        InputButton = 1;
    }

    private void OnPointerUp(PointerEventData data)
    {
        InputButton = 0;
    }
}
