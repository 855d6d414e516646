/*
 * Destroys its object timer_dest seconds after Start, or, when dest is false, deactivates it
 * timer_dest seconds after each time it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dest_obj : MonoBehaviour
{
    public float timer_dest = 1f;
    public bool dest = true;

    private void Start()
    {
        if (dest)
            Destroy(gameObject, timer_dest);
    }

    private void OnEnable()
    {
        if (!dest)
            StartCoroutine(on_disable_obj());
    }

    IEnumerator on_disable_obj()
    {
        yield return new WaitForSeconds(timer_dest);
        gameObject.SetActive(false);
    }

}
