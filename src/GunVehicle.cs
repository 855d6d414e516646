using UnityEngine;

public class GunVehicle : MonoBehaviour
{
    public bool Rocket;
    public GameObject grenade;
    public GameObject floatingText;
    [HideInInspector]
    public Transform tempTarget;

    private VehicleControll vehicle;
    private int damage;
    private float fire_rate;
    private float consumption;
    private float timerFire;

    void Start()
    {
        if (transform.parent != null)
            vehicle = transform.parent.GetComponent<VehicleControll>();
        ParametersBlock[] param = GetComponent<ConnectionPoint>().parametersBlocks;
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i].parameterName == ParametersBlock.NameParameter.damage)
                damage = (int)param[i].valueParameter;
            if (param[i].parameterName == ParametersBlock.NameParameter.fire_rate)
                fire_rate = param[i].valueParameter;
            if (param[i].parameterName == ParametersBlock.NameParameter.consumption)
                consumption = param[i].valueParameter;
        }
    }

    void Update()
    {
        if (tempTarget == null || vehicle.GetNotEnergy() || Time.time < timerFire)
            return;
        timerFire = Time.time + 1 / fire_rate;
        vehicle.gunEnergy -= consumption;

        // Гранатомет: граната долетает до цели примерно за 1 с
        if (grenade != null)
        {
            Vector3 pos = transform.position + Vector3.up;
            GameObject gr = Instantiate(grenade, pos, Quaternion.identity);
            Grenage grenage = gr.GetComponent<Grenage>();
            grenage.AI = vehicle.VehicleAI;
            grenage.gunVehicle = this;
            grenage.damageGrenage = damage;
            gr.GetComponent<Rigidbody>().velocity = tempTarget.position - pos;
            return;
        }

        // Остальные: ближайший блок чужой машины на луче к цели
        Vector3 dir = tempTarget.position - transform.position;
        RaycastHit[] hits = Physics.RaycastAll(transform.position, dir.normalized, dir.magnitude, 1 << 9);
        int near = -1;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].transform.root != vehicle.transform && (near < 0 || hits[i].distance < hits[near].distance))
                near = i;
        }
        if (near < 0)
            return;
        UIelement.DamageData data;
        data.damage = damage;
        data.damageAI = vehicle.VehicleAI;
        hits[near].transform.SendMessage("ApplyDamage", data);
        PopUpText(damage, hits[near].point);
    }

    public void PopUpText(int damage, Vector3 pos)
    {
        GameObject text = Instantiate(floatingText, pos, Quaternion.identity);
        text.GetComponent<FloatingText>().SetText(damage.ToString());
    }
}
