/*
 * Keeps a wheel inert under its box collider until WheelStart turns on the physical collider
 * object and joins this rigidbody to the given body. From then on, each frame the visible mesh
 * copies the collider's z position and negated z rotation, while keeping its starting x and y.
 */
using UnityEngine;

public class WheelVehicle : MonoBehaviour
{
    [Header("Мощность (50 до 100)")]
    public int powerWheel;
    public GameObject colliderWheel;
    public GameObject meshWheel;
    public FixedJoint fixedJoint;
    private Vector3 startWheelPos;
    private void Start()
    {
        startWheelPos = meshWheel.transform.localPosition;
    }
    void Update()
    {
        if (colliderWheel.activeSelf)
        {
            Vector3 rotCollider = colliderWheel.transform.localEulerAngles;
            Vector3 rotMesh = meshWheel.transform.localEulerAngles;
            meshWheel.transform.localEulerAngles = new Vector3(rotMesh.x, rotMesh.y, -rotCollider.z);
            Vector3 posCollider = colliderWheel.transform.localPosition;
            meshWheel.transform.localPosition = new Vector3(startWheelPos.x, startWheelPos.y, posCollider.z);
        }
    }

    public void WheelStart(Rigidbody rig)
    {
        GetComponent<BoxCollider>().enabled = false;
        colliderWheel.SetActive(true);
        GetComponent<Rigidbody>().isKinematic = false;
        fixedJoint.connectedBody = rig;
    }
}
