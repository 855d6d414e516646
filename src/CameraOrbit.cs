/*
 * Orbits and zooms the main camera around playerTarget through two nested pivots: the first turns
 * on Y, the second tilts on X, and the camera slides along local Z to sit currentDistance behind.
 * LateUpdate reads the rotation joystick, then CameraZoom updates the distance from a two-finger
 * pinch or the scroll wheel. CameraRotation then applies the angles, eases the camera and moves
 * the rig onto the target. After throttle or gas is pressed, and while the joystick is idle, the
 * yaw follows the target's heading.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour
{
	[SerializeField]
	private float currentDistance;
    public float minDistance = 2f;
    public float maxDistance = 10f;
    public float mouseSensitivity = 150f;
    public float LimitRotTopZ = 30f;
    public float LimitRotDownZ = -30f;
    public VirtualJoystick RotationJoystick;

    private Transform[] camPivot = new Transform[2];
    private float mouseX, mouseY;
    private float touchesPrevPosDifference, touchesCurPosDifference;
    private bool trackingCam;
    private Vector2 firstTouchPrevPos, secondTouchPrevPos;
    private float camAngleX, camAngleZ;

    [HideInInspector]
    public Transform playerTarget;
    private Transform cam;
    private Transform myTransform;
    private ButtonInput inputGas;

    private void Start()
    {
        myTransform = transform;
        myTransform.rotation = Quaternion.Euler(0f, 0f, 0f);

        // Starts halfway to maxDistance; with the default 10 that is 5, and the first zoom call
        // clamps it into [minDistance, maxDistance].
        currentDistance = maxDistance / 2;

        camPivot[0] = myTransform.GetChild(0);
        camPivot[1] = myTransform.GetChild(0).GetChild(0);
        cam = Camera.main.transform;

        if (cam.root.GetComponent<UIelement>())
        {
            inputGas = cam.root.GetComponent<UIelement>().buttonGas;
        }
    }

    void LateUpdate()
    {
        if (!playerTarget)
            return;

        mouseX = RotationJoystick.InputDirection.x * mouseSensitivity * Time.deltaTime;
        mouseY = RotationJoystick.InputDirection.z * mouseSensitivity * Time.deltaTime;

        CameraZoom();      
        CameraRotation();     
    }

    private void CameraZoom() { 
        if (Input.touchCount == 2)
        {
            Touch firstTouch = Input.GetTouch(0);
            Touch secondTouch = Input.GetTouch(1);

            firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
            secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;

            // Compares finger spacing before and after this frame's movement. Fingers moving apart
            // shrink the distance (zoom in) and moving together grow it, by 1% of the fingers'
            // relative motion in pixels; 40 px of relative motion changes the distance by 0.4.
            touchesPrevPosDifference = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
            touchesCurPosDifference = (firstTouch.position - secondTouch.position).magnitude;

            if (touchesPrevPosDifference > touchesCurPosDifference)
                currentDistance += ((firstTouch.deltaPosition - secondTouch.deltaPosition).magnitude)*0.01f;
            if (touchesPrevPosDifference < touchesCurPosDifference)
                 currentDistance -= ((firstTouch.deltaPosition - secondTouch.deltaPosition).magnitude) * 0.01f;

            currentDistance = Mathf.Clamp(currentDistance, minDistance, maxDistance);
        }
        else
        {
            // Scrolling up gives a positive axis and pulls the camera closer; an axis value of 0.1
            // moves it 0.5 units.
            currentDistance -= Input.GetAxis("Mouse ScrollWheel") * 5;
            currentDistance = Mathf.Clamp(currentDistance, minDistance, maxDistance);                      
        }    
    }

    private void CameraRotation()
    {
        PlayerMove();
        camAngleZ = Mathf.Clamp(camAngleZ, LimitRotDownZ, LimitRotTopZ);
        camPivot[1].localEulerAngles = new Vector3(camAngleZ, 0f, 0f);

        // A lerp factor of 5 * deltaTime covers about 8% of the remaining gap per frame at 60 fps,
        // so zoom changes ease in instead of jumping.
        GoSmooth(0, -currentDistance, 5f);
        myTransform.position = playerTarget.position;
    }

    private void PlayerMove()
    {
        // Once set, trackingCam stays true after throttle is released and is cleared only when the
        // joystick is moved.
        if (Input.GetAxis("Vertical") > 0f || (inputGas != null && inputGas.InputButton != 0))
        {
            trackingCam = true;
        }
        if (RotationJoystick.InputDirection.magnitude > 0f)
        {
            camAngleX += mouseX;
            camAngleZ += -mouseY;
            camPivot[0].localEulerAngles = new Vector3(0f, camAngleX, 0f);
            trackingCam = false;
        }
        else if (trackingCam)
        {
            Vector3 targetRot = playerTarget.eulerAngles;
            camAngleX = Mathf.LerpAngle(camAngleX, targetRot.y, Time.deltaTime * 5f);
            camPivot[0].localEulerAngles = new Vector3(0f, camAngleX, 0f);
        }
    }

    private void GoSmooth(float x, float z, float t)
    {
        cam.localPosition = Vector3.Lerp(cam.localPosition, new Vector3(x, 0, z), t * Time.deltaTime);
    }
}
