using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TargetsHelper : MonoBehaviour
{
    private static TargetsHelper instance;
    private static List<Transform> targets = new List<Transform>();
    private static int totalDamage;
    private static int destroyedVehicles;

    void Awake()
    {
        // Новая сцена начинается с пустого списка
        instance = this;
        targets.Clear();
        totalDamage = 0;
        destroyedVehicles = 0;
    }

    public static void RegisterTarget(Transform target)
    {
        targets.Add(target);
    }

    public static List<Transform> GetTarget()
    {
        return targets;
    }

    // Урон по машинам AI; kind 1 и destroyed 1 - машина уничтожена
    public static void SetDamageStatick(int kind, int damage, int destroyed)
    {
        totalDamage += damage;
        if (kind == 1 && destroyed == 1)
            destroyedVehicles++;
    }

    public static void PlayerDestroy()
    {
        int reward = totalDamage + 100 * destroyedVehicles;
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + reward);
        print("Reward: " + reward + "$");
        instance.Invoke("LoadGarage", 3);
    }

    private void LoadGarage()
    {
        SceneManager.LoadScene("garage");
    }
}
