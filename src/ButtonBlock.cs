/*
 * Shows a block-selection button. Its icon comes from spriteBlock and its count from PlayerPrefs.
 * Pressing it hands the block's name and sprite to the BuildVehicle component on the main camera's
 * root. Start fills the first child's image, then writes the count into the second child's text.
 * CheckNumberBlock can be called again later to refresh the count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class ButtonBlock : MonoBehaviour, IPointerDownHandler
{
    public TypeBlock typeBlock;
    public Sprite spriteBlock;
    public string nameBlock = string.Empty;

    private int numberBlock;

    private void Start()
    {
        transform.GetChild(0).GetComponent<Image>().sprite = spriteBlock;
        transform.GetChild(0).GetComponent<Image>().SetNativeSize();
        transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 1);

        CheckNumberBlock();
    }

    public virtual void OnPointerDown(PointerEventData ped) {
        if (nameBlock != string.Empty)
        {
            Camera.main.transform.root.GetComponent<BuildVehicle>().ChangeNameBlock(this, nameBlock, spriteBlock);
        }
    }

    public void CheckNumberBlock() {
        // GetInt returns 0 when no key named nameBlock exists, so a block with no saved entry
        // shows 0.
        numberBlock = PlayerPrefs.GetInt(nameBlock);
        // A negative stored count is reset to 0 in prefs, and 0 is shown.
        if (numberBlock < 0)
        {
            numberBlock = 0;
            PlayerPrefs.SetInt(nameBlock, 0);
        }
        transform.GetChild(1).GetComponent<Text>().text = numberBlock.ToString();
    }
}
