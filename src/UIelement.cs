using UnityEngine;
using UnityEngine.UI;

public class UIelement : MonoBehaviour
{
    public struct DamageData
    {
        public int damage;
        public bool damageAI;
    }

    public Image AimImage;
    public GameObject ButtonVehicleResp;
    public ButtonInput buttonBreak, buttonGas, buttonRight, buttonLeft, buttonNitro;
    [HideInInspector]
    public VehicleControll vehicleControll;
    public Text textSpeed, textFly, textRecordFly, textRecovery;
    public GameObject PanelFly;
}
