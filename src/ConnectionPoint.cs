/*
 * A vehicle part that keeps its own HP and breaks off into a loose physics body when the HP runs
 * out. It also checks whether its placement overlaps other geometry or strays from an allowed
 * rotation. Damage arrives by name through SendMessage("ApplyDamage"), and a break tells the
 * parent VehicleControll to recheck all blocks. CheckConnect walks to neighbouring blocks by short
 * raycasts from each pointConnection. ChangeMaterial tints every renderer red for three seconds,
 * then restores the materials saved in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionPoint : MonoBehaviour
{
    public TypeBlock typeBlock;

    public string nameBlock;

    public int priceBlock;
    public int blockMass;
    private int blockHP;

    public ParametersBlock[] parametersBlocks;

    public MeshRenderer[] meshRenderer;

    public Transform[] pointConnection;

    [HideInInspector]
    public bool checkLinkBlock;
    [HideInInspector]
    public bool damageFromAI;

    [Header("Размеры ray box")]
    public Vector3 sizeDraw;
    public Transform correctPos;

    [Header("Окграничить вращение")]
    public bool limitRot;
    public Vector3 limRot = new Vector3(999f, 999f, 999f);

    private VehicleControll vehicleControll;

    List<Material[]> listMeterials = new List<Material[]>();

    void Start()
    {
        for (int i = 0; i < meshRenderer.Length; i++)
        {
            listMeterials.Add(meshRenderer[i].materials);
        }

        // HP is read from the first parameter, so parametersBlocks needs at least one entry.
        blockHP = (int)parametersBlocks[0].valueParameter;

        checkLinkBlock = false;
        if (transform.parent != null)
        {
            vehicleControll = transform.parent.GetComponent<VehicleControll>();
        }
    }

    /// <summary>
    /// Only the hit that takes HP to 0 or below breaks the block; later hits find blockHP &lt;= 0
    /// and are ignored. TargetsHelper is told only when this vehicle is AI-driven and the damage
    /// came from a non-AI source, with a last argument of 1 on the breaking hit and 0 otherwise.
    /// </summary>
    private void ApplyDamage(UIelement.DamageData tempData) {
        if (blockHP > 0)
        {
            blockHP -= tempData.damage;
            if (blockHP <= 0)
            {
                CreateRigidbody();
                if (vehicleControll.VehicleAI && !tempData.damageAI)
                {
                    TargetsHelper.SetDamageStatick(0, tempData.damage, 1);
                }
                damageFromAI = tempData.damageAI;
            }
            else {
                if (vehicleControll.VehicleAI && !tempData.damageAI)
                {
                    TargetsHelper.SetDamageStatick(0, tempData.damage, 0);
                }
            }                
        }
    }

    /// <summary>
    /// Detaches the block: it is unparented and moved to layer 0, so the layer-9 raycasts in
    /// CheckConnect no longer find it. It becomes dynamic with an upward impulse of 75, loses its
    /// joint, wheel and gun components, and is destroyed after 10 seconds.
    /// </summary>
    private void CreateRigidbody() {
        GetComponent<MeshRenderer>().enabled = true;
        transform.SetParent(null);
        gameObject.layer = 0;
        if (!GetComponent<Rigidbody>())
        {
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            rb.mass = 10f;
        }
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().AddForce(Vector3.up * 75f, ForceMode.Impulse);
        if (GetComponent<FixedJoint>())
        {
            Destroy(GetComponent<FixedJoint>());
        }
        if (GetComponent<WheelVehicle>())
        {
            Destroy(GetComponent<WheelVehicle>());
        }
        if (GetComponent<GunVehicle>())
        {
            Destroy(GetComponent<GunVehicle>());
        }
        Destroy(gameObject, 10f);

        vehicleControll.CheckAllBlock();
    }

    public void SetBlocHP(int newValue) {
        blockHP = newValue;
        // Only exactly 0 breaks the block here; a negative value is stored without breaking it.
        if (blockHP == 0)
        {
            CreateRigidbody();
        }
    }

    public int GetBlockHP() {
        return blockHP;
    }

    /// <summary>
    /// Returns true if the box at correctPos overlaps any collider. With limitRot, each axis whose
    /// limit is not 999 must lie within 5 degrees of the current Euler angle; a limit of 90 with an
    /// angle of 97 fails.
    /// </summary>
    public bool CollisionBlock() {
        bool isCollider = false;

        Collider[] hitColliders = Physics.OverlapBox(correctPos.position, sizeDraw, transform.rotation);
        if (hitColliders.Length > 0)
        {
            isCollider = true;
        }
        if (limitRot) {
            if (limRot.x != 999)
            {
                if (Mathf.Abs(limRot.x - transform.eulerAngles.x) > 5)
                {
                    isCollider = true;
                }
            }
            if (limRot.y != 999)
            {
                if (Mathf.Abs(limRot.y - transform.eulerAngles.y) > 5)
                {
                    isCollider = true;
                }
            }
            if (limRot.z != 999)
            {
                if (Mathf.Abs(limRot.z - transform.eulerAngles.z) > 5)
                {
                    isCollider = true;
                }
            }
        }

        return isCollider;
    }

    /// <summary>
    /// checkLinkBlock marks a block as visited, so the recursion stops at blocks already reached
    /// and cannot loop; within this class the flag is reset to false only in Start. Broken blocks
    /// are not walked through.
    /// </summary>
    public void CheckConnect() {
        if (checkLinkBlock)
            return;
        if (blockHP <= 0)
            return;
        checkLinkBlock = true;

        if (pointConnection.Length > 0)
        {
            Vector3 fwd;
            RaycastHit hit;
            for (int i = 0; i < pointConnection.Length; i++)
            {
                // Each point casts 0.15 units along its local -X on layer 9 only; a hit named
                // "Cabina" is not recursed into.
                fwd = pointConnection[i].TransformDirection(-Vector3.right);
                if (Physics.Raycast(pointConnection[i].position, fwd, out hit, 0.15f, 1 << 9))
                {
                    Collider col = hit.collider;
                    if (col.transform.name != "Cabina")
                    {
                        if (col.transform.GetComponent<ConnectionPoint>())
                        {
                            col.transform.GetComponent<ConnectionPoint>().CheckConnect();
                        }
                    }
                }
            }
        }
    }

    public void ChangeMaterial() {
        Material transpRed = Resources.Load("Materials/TranspRed", typeof(Material)) as Material;
        for (int i = 0; i < meshRenderer.Length; i++)
        {
            Material[] mats = meshRenderer[i].materials;
            for (int m = 0; m < mats.Length; m++)
            {
                mats[m] = transpRed;
            }
            meshRenderer[i].materials = mats;
        }

        StartCoroutine(DefMaterial());
    }

    /// <summary>
    /// Restores the arrays saved in Start by index, so meshRenderer must keep the same order and
    /// length.
    /// </summary>
    IEnumerator DefMaterial() {
        yield return new WaitForSeconds(3f);
        for (int i = 0; i < meshRenderer.Length; i++)
        {
            meshRenderer[i].materials = listMeterials[i];
        }
    }
}
