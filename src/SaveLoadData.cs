using UnityEngine;

public class SaveLoadData : MonoBehaviour
{
    public static SaveLoadData SaveLoadScr;

    void Awake()
    {
        SaveLoadScr = this;
    }

    // Ключ текущего места в гараже
    string Key()
    {
        return "saveVehicle" + PlayerPrefs.GetInt("changePlace");
    }

    public void SaveData(SaveArrVehicle saveArr)
    {
        PlayerPrefs.SetString(Key(), JsonUtility.ToJson(saveArr));
    }

    public SaveArrVehicle LoadData()
    {
        if (!PlayerPrefs.HasKey(Key())) return null;
        return JsonUtility.FromJson<SaveArrVehicle>(PlayerPrefs.GetString(Key()));
    }
}
