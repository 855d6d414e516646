/*
 * Turns pointer input into a flat direction, InputDirection, whose y is always zero. In stick
 * mode, presses and drags map the pointer's spot in the radius image to a direction of length at
 * most one, and move the knob image to match. In rotation mode, each drag turns the pointer's
 * motion since the last event into a direction, and Update eases that direction back to zero. A
 * press has to come first, because it caches the value OnDrag needs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public Image ImageRadiusMovePoint;
    public Image ImageMovePoint;
    public bool Rotation;
    private float RadiusMovePoint;
    private float diagonal;

    public Vector3 InputDirection;

    private Vector2 PrevPositionTouch;

    private Vector2 PositionTouch;

    private int touchNumber;

    private bool blockRot;

    private void Start()
    {
        InputDirection = Vector3.zero;
    }
    void Update()
    {
        if (Rotation)
        {
            if (InputDirection.x != 0 || InputDirection.z != 0)
            {
                // Each component moves toward zero by at most Time.deltaTime per frame, so a value
                // of 0.5 fades out over half a second.
                InputDirection = new Vector3(Mathf.MoveTowards(InputDirection.x, 0, Time.deltaTime), 0,
                    Mathf.MoveTowards(InputDirection.z, 0, Time.deltaTime));
            }
        }
    }

    private void OnEnable()
    {
        touchNumber = 0;
        blockRot = false;
    }
    public virtual void OnPointerDown(PointerEventData ped)
    {
        if (!Rotation)
        {
            // The radius image's width is cached on every press, and OnDrag uses it to scale both
            // axes.
            RadiusMovePoint = ImageRadiusMovePoint.rectTransform.sizeDelta.x;
            OnDrag(ped);
        }
        else
        {
            // This stores the start point, so the first rotation drag measures its movement from
            // the press.
            PrevPositionTouch = ped.position;
        }

        // Rotation drags stay blocked from the moment a second finger touches until every counted
        // pointer has lifted, or a press comes with fewer than two fingers on the screen.
        touchNumber = Input.touchCount;
        if (touchNumber >= 2)
        {
            blockRot = true;
        }
        else
        {
            blockRot = false;
        }
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        if (!Rotation)
        {
            Vector2 pos = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(ImageRadiusMovePoint.rectTransform, ped.position,
                    ped.enterEventCamera,
                    out pos))
            {
                pos.x = pos.x / RadiusMovePoint;
                pos.y = pos.y / RadiusMovePoint;
                // This maps the scaled position onto -1..1. With pivot 0 and width 200, a local x
                // of 150 gives 0.75 and then 0.5. With pivot 1 the local range is negative, so a
                // local x of -50 gives -0.25, and adding 1 gives 0.5.
                float x = (ImageRadiusMovePoint.rectTransform.pivot.x == 1) ? pos.x * 2 + 1 : pos.x * 2 - 1;
                float y = (ImageRadiusMovePoint.rectTransform.pivot.y == 1) ? pos.y * 2 + 1 : pos.y * 2 - 1;
                InputDirection = new Vector3(x, 0, y);
                InputDirection = (InputDirection.magnitude > 1) ? InputDirection.normalized : InputDirection;
                // At full deflection the knob sits width/2.5 from the center, for example 80 units
                // when the width is 200.
                ImageMovePoint.rectTransform.anchoredPosition = new Vector3(InputDirection.x * (RadiusMovePoint / 2.5f),
                    InputDirection.z * (RadiusMovePoint / 2.5f));
            }
        }
        else
        {
            if (!blockRot)
            {
                PositionTouch = ped.position;
                // The result is not clamped: a 40-pixel move right gives x of 2, and a 30-pixel
                // move up gives z of 1.
                InputDirection = new Vector3((PrevPositionTouch.x - PositionTouch.x) / -20, 0,
                    (PrevPositionTouch.y - PositionTouch.y) / -30);
                PrevPositionTouch = PositionTouch;
            }
        }
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        InputDirection = Vector3.zero;
        if (!Rotation)
        {
            ImageMovePoint.rectTransform.anchoredPosition = Vector3.zero;
        }

        touchNumber -= 1;
        if (touchNumber == 0)
        {
            blockRot = false;
        }
    }
}
