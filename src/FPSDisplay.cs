/*
 * Shows frame time and frame rate, both taken from a running average of Time.deltaTime, in textFPS
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    public Text textFPS;

    void Update()
    {
        // Each frame moves the average 10% of the way toward the new delta, which smooths out
        // single-frame spikes.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        textFPS.text = text;
    }
}
