/*
 * An explosive that goes off when layer-0 ground is within 1 unit below it, or four seconds after
 * Awake, whichever comes first. On exploding it pushes rigidbodies within 15 units and sends
 * distance-reduced ApplyDamage to layer-9 blocks or their parent ConnectionPoint. It shows damage
 * popups through gunVehicle, then hides its mesh, shows the explosion and removes itself two
 * seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grenage : MonoBehaviour
{
    private bool dest;

    [HideInInspector]
    public bool AI;

    private float radiusForce = 15;

    public GameObject[] grenadeMesh;
    public GameObject explosion;

    public AudioClip clip_explode; 
    private AudioSource my_audio;

    [HideInInspector]
    public GunVehicle gunVehicle;

    [HideInInspector]
    public int damageGrenage = 10;

    private void Awake()
    {
        my_audio = GetComponent<AudioSource>();

        // Invoke calls this class's parameterless Destroy by name, not Object.Destroy.
        Invoke("Destroy", 4);
    }

    private void Start()
    {
        my_audio = GetComponent<AudioSource>();              
    }

    void Update()
    {
        RaycastHit hit;       
        // The dest check stops the ground test from triggering again after the explosion; Destroy
        // itself also returns early when dest is set.
        if (!dest && Physics.Raycast(transform.position, Vector3.down, out hit, 1, 1 << 0))
        {
            transform.position = hit.point;
            Destroy();
        }
    }

    void SendDamage()
    {
        Collider[] hitcolliders = Physics.OverlapSphere(transform.position, radiusForce);
        if (hitcolliders.Length > 0)
        {
            float force = 0;
            HashSet<Rigidbody> pushedBodies = new HashSet<Rigidbody>();

            foreach (Collider col in hitcolliders)
            {
                // The check uses the collider's own attachedRigidbody, but the force goes to the
                // root's Rigidbody; HashSet.Add returns false for a root that has already been
                // pushed.
                if (col.attachedRigidbody != null && pushedBodies.Add(col.transform.root.GetComponent<Rigidbody>()))
                {
                    // The force goes once to the root's Rigidbody, however many of its colliders are
                    // in range, scaled to a quarter of its mass so
                    // heavy vehicles get pushed as much as light ones.
                    Rigidbody RB = col.transform.root.GetComponent<Rigidbody>();
                    force = RB.mass / 4f;
                    RB.AddExplosionForce(force, transform.position, radiusForce, 1f * force, ForceMode.Impulse);
                }
                if (col.gameObject.layer == 9)
                {
                    float dist = Vector3.Distance(transform.position, col.transform.position);
                    // Damage falls off with distance: each part takes the grenade's damage less its
                    // own distance, so 10 with hits at 3 and 4 units deals 7 and 6.
                    int damage = damageGrenage - (int)dist;
                    if (col.GetComponent<ConnectionPoint>())
                    {
                        // Parts 10 or more units away get zero or less and take nothing; the int
                        // cast truncates, so 2.9 units counts as 2.
                        if (damage > 0)
                        {
                            UIelement.DamageData tempData;
                            tempData.damage = damage;
                            tempData.damageAI = AI;
                            col.transform.SendMessage("ApplyDamage", tempData);
                            gunVehicle.PopUpText(damage, col.transform.position);
                        }                      
                    }
                    else
                    {
                        // A layer-9 collider without a ConnectionPoint is treated as a child of a
                        // block, so its parent takes the damage.
                        if (col.transform.parent.GetComponent<ConnectionPoint>())
                        {
                            if (damage > 0)
                            {
                                UIelement.DamageData tempData;
                                tempData.damage = damage;
                                tempData.damageAI = AI;
                                col.transform.parent.SendMessage("ApplyDamage", tempData);
                                gunVehicle.PopUpText(damage, col.transform.position);
                            }
                        }
                    }                  
                }
            }
        }
    }    
    
    void Destroy()
    {
        if (dest)
            return;

        // Damage is dealt before the mesh is hidden and the body made kinematic; the object then
        // lingers two seconds while the explosion effect and sound play.
        SendDamage();

        dest = true;
        for (int i = 0; i < grenadeMesh.Length; i++)
        {
            grenadeMesh[i].SetActive(false);
        }
        explosion.SetActive(true);
        GetComponent<Rigidbody>().isKinematic = true;
        my_audio.PlayOneShot(clip_explode);
        
        Destroy(gameObject, 2);
    }
}
