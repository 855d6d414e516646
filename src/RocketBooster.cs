using UnityEngine;

public class RocketBooster : MonoBehaviour
{
    private float power;

    void Start()
    {
        ParametersBlock[] param = GetComponent<ConnectionPoint>().parametersBlocks;
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i].parameterName == ParametersBlock.NameParameter.power)
                power = param[i].valueParameter;
        }
    }

    void FixedUpdate()
    {
        VehicleControll vehicle = transform.parent ? transform.parent.GetComponent<VehicleControll>() : null;
        // Толкаем машину вдоль своей оси +X
        if (vehicle && vehicle.rocketBooster)
            vehicle.GetComponent<Rigidbody>().AddForce(transform.right * power, ForceMode.Acceleration);
    }
}
