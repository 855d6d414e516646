/*
 * After a random delay of one to two seconds, registers this object's transform with TargetsHelper
 * as a target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddPlayerAim : MonoBehaviour
{
    private void Start()
    {
        float time = Random.Range(1f, 2f);
        StartCoroutine(ObjRegistration(time));
    }

    IEnumerator ObjRegistration(float time)
    {
        yield return new WaitForSeconds(time);
        TargetsHelper.RegisterTarget(this.transform);
    }
}
