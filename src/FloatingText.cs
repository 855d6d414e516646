/*
 * Shows a damage number set through SetText and destroys itself after the length of the Animator's
 * current clip on layer 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    private Animator myAnim;
    public Text textDamage;

    void Start()
    {
        myAnim = GetComponent<Animator>();

        AnimatorClipInfo[] clipInfo = myAnim.GetCurrentAnimatorClipInfo(0);
        Destroy(gameObject, clipInfo[0].clip.length);
    }

    public void SetText(string text)
    {
        textDamage.text = text;
    }
}
