using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour
{
    public GameObject PanelBlockList, PanelRotationBlock, PanelLoad, PanelBuyBlock, PanelAddSpaceBlock, PanelGarage,
        PanelSelectTypeGame, PanelOptions, PanelPurchases, PanelRewardEveryDay, PanelRateUs, PanelConfirmSale,
        ButtonSale, ButtonBuyBlok, ButtonPlay, ButtonGarage, Parameters;
    public Text textNameBlock, textBuy, textSale, textNumberBlock, textMass, textArmor, textSpeed, textAttack,
        textEnergy, textPriceAddSpace, textMoney;
    public Text[] textGarageButton;
    public Image iconBlock;
    public AudioClip sndError, snd_change_point, snd_inst_block, snd_cash_sound, sndNoMoney, sndAddMoney;
    public Animator animMaxBlock, animTextMoney;
    public VehicleControll vehicleControll;

    void Awake()
    {
        // Первый запуск: 10 мест под блоки и стартовые деньги
        if (!PlayerPrefs.HasKey("spaceBlock"))
        {
            PlayerPrefs.SetInt("spaceBlock", 10);
            PlayerPrefs.SetInt("money", 1000);
        }
        SetMoney(0);
    }

    public int GetMoney()
    {
        return PlayerPrefs.GetInt("money");
    }

    public void SetMoney(int add)
    {
        int money = GetMoney() + add;
        PlayerPrefs.SetInt("money", money);
        textMoney.text = money + "$";
    }
}
