using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GarageTests : GameTest
{
    public GarageTests() => Run("mouse 640 30", "wait 0.1");

    static VehicleControll Vc => Get<VehicleControll>("Vehicle");
    static int Pref(string key) => PlayerPrefs.GetInt(key);
    static Transform Held => (Transform)typeof(BuildVehicle).GetField("createBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<BuildVehicle>("Garage"));
    static string Mat(Transform t) => t.GetComponent<MeshRenderer>().material.name;
    string Choose(string part) => Run("mouse 640 30", "down Btn" + part, "up");
    string Drag(string part, int y = 380) => Run("call PanelBuyBlock SetActive false", "mouse 640 30", "down Btn" + part, "mouse 640 600", "wait 0.1", "mouse 640 " + y, "wait 0.2", "up");
    string Place(string part, int y = 380) => Drag(part, y) + Run("call Garage RotationCreateBlock 0", "wait 1");

    // A new garage whose slot 0 holds the given parts facing front, in a row along x from at.
    void Garage(Vector3 at, params string[] parts)
    {
        var s = new SaveArrVehicle { totalBlock = parts.Length + 1 };
        for (int i = 0; i < parts.Length; i++)
        {
            s.nameBlock.Add(parts[i]); s.posX.Add(at.x + 2 * i); s.posY.Add(at.y); s.posZ.Add(at.z);
            s.rotX.Add(0); s.rotY.Add(-0.71f); s.rotZ.Add(0); s.rotW.Add(0.71f);
        }
        PlayerPrefs.SetString("saveVehicle0", JsonUtility.ToJson(s));
        Load("garage");
        Run("wait 0.6");
    }

    // Part tabs.
    [Fact]
    public void TabShowsOnlyItsType()
    {
        Run("call PanelBuyBlock SetActive true");
        string o = Run("call Garage ButtonChangeTypeBlock 2");
        Assert.Contains("BtnGun shown", o);
        Assert.Contains("BtnBlock hidden", o);
        Assert.Contains("PanelBuyBlock hidden", o);
        Transform list = Find("PanelBlockList").transform;
        var shown = Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name);
        Assert.Equal(new[] { "BtnGun", "BtnGrenadeLauncher", "BtnRocketGun" }, shown);
        Assert.Equal(320, Get<RectTransform>("PanelBlockList").sizeDelta.x);
    }

    // Choosing a part; a drag started at y = 100, above the 10% band.
    [Fact]
    public void ChoosingShowsInfoAndBuyPanel()
    {
        string o = Run("call Garage ButtonChangeTypeBlock 2") + Choose("Gun");
        Assert.Contains("PanelBuyBlock shown", o);
        Assert.Equal(("Gun", "150 $", "Sale for 75$"), (Text("textNameBlock"), Text("textBuy"), Text("textSale")));
        Assert.Equal(("damage", "10", "consumption", "2"), (Text("ParamName1"), Text("ParamValue1"), Text("ParamName3"), Text("ParamValue3")));
        Assert.False(Find("ButtonSale").activeSelf);
        Run("mouse 640 30", "down BtnGun", "mouse 640 380", "wait 0.1", "up");
        Assert.Null(Held);
        PlayerPrefs.SetInt("Block", 1);
        o = Choose("Block");
        Assert.Contains("Param1 hidden", o);
        Assert.True(Find("ButtonSale").activeSelf);
        Run("call PanelBuyBlock SetActive false", "mouse 640 30", "down BtnBlock", "up");
        Assert.False(Find("PanelBuyBlock").activeSelf);
        Run("down BtnBlock", "mouse 640 100", "wait 0.04");
        Assert.Equal("TranspGreen", Mat(Held));
        Run("up");
    }

    // Buying and the not-enough-money error.
    [Fact]
    public void BuyingAndNoMoney()
    {
        Choose("Block");
        string o = Run("call Garage BuyBlock true");
        Assert.Contains("sound cash", o);
        Assert.Contains("CountBlock: 1", o);
        Assert.Contains("textMoney: 950$", o);
        Assert.Contains("ButtonSale shown", o);
        PlayerPrefs.SetInt("money", 40);
        o = Run("call Garage BuyBlock true");
        Assert.Contains("Недостаточно денег!", o);
        Assert.Contains("sound no_money", o);
        Assert.Contains("animation textMoney", o);
        Assert.Equal((40, 1), (Pref("money"), Pref("Block")));
    }

    // Selling.
    [Fact]
    public void SellingHalfPriceUntilEmpty()
    {
        Choose("Block");
        Run("call Garage BuyBlock true", "call Garage BuyBlock true");
        string o = Run("call Garage RemoveBlock true");
        Assert.Contains("Продан за 25$", o);
        Assert.Contains("sound add_money", o);
        Assert.Equal((925, 1, "1"), (Pref("money"), Pref("Block"), Text("CountBlock")));
        o = Run("call Garage RemoveBlock true");
        Assert.Contains("ButtonSale hidden", o);
        Assert.Contains("CountBlock: 0", o);
        o = Run("call Garage RemoveBlock true");
        Assert.DoesNotContain("Продан", o);
        Assert.Equal((950, 0), (Pref("money"), Pref("Block")));
    }

    // Dragging onto the nearest free point, rotating, confirming.
    [Fact]
    public void DragRotateConfirm()
    {
        PlayerPrefs.SetInt("Gun", 1);
        PlayerPrefs.SetInt("Block", 1);
        string o = Drag("Gun");
        Transform gun = Held;
        Assert.Contains("sound change_point", o);
        Assert.Contains("PanelRotationBlock shown", o);
        Assert.True(gun.position == new Vector3(0, 0, -0.5f));
        Quaternion q = gun.rotation;
        Run("call Garage RotationCreateBlock 1");
        Assert.True(Vector3.Distance(gun.up, q * Vector3.back) < 0.01f && gun.right == q * Vector3.right && gun.position == new Vector3(0, 0, -0.5f));
        Run("call Garage RotationCreateBlock 2");
        Assert.True(Vector3.Distance(gun.up, q * Vector3.up) < 0.01f);
        o = Run("call Garage RotationCreateBlock 0", "wait 1");
        Assert.Contains("sound inst_block", o);
        Assert.Contains("PanelRotationBlock hidden", o);
        Assert.Equal((0, "Metal", true), (Pref("Gun"), Mat(gun), gun.GetComponent<BoxCollider>().enabled));
        Assert.Same(Vc.transform, gun.parent);
        Assert.Contains("\"Gun\"", PlayerPrefs.GetString("saveVehicle0"));
        Place("Block", 400);
        Assert.Equal(new[] { "Cabina", "Gun", "Block" }, Vc.listBlock.Select(t => t.name));
        Assert.True(Vc.listBlock[2].position == new Vector3(0, 0.5f, 0));
    }

    // Collision refusal, dropping in empty space, deleting the held part.
    [Fact]
    public void RefusedDroppedAndDeletedParts()
    {
        PlayerPrefs.SetInt("Block", 2);
        Garage(new Vector3(0.8f, 0, -0.5f), "Block");
        Drag("Block");
        Assert.Equal("TranspRed", Mat(Held));
        string o = Run("call Garage RotationCreateBlock 0");
        Assert.Contains("Нельзя строить!", o);
        Assert.Contains("sound error", o);
        Assert.Equal(2, Vc.listBlock.Count);
        Run("call Garage RotationCreateBlock 3", "wait 0.6");
        Drag("Block", 600);
        Run("wait 0.6");
        Assert.True(Held == null);
        Assert.Equal((2, 2, 2), (Vc.listBlock.Count, Pref("Block"), Object.FindObjectsOfType<ConnectionPoint>().Length));
    }

    // Picking up a placed part to move or delete it.
    [Fact]
    public void PickUpMoveAndDelete()
    {
        PlayerPrefs.SetInt("Block", 1);
        Garage(new Vector3(0, -1.25f, -1.5f), "Block");
        Transform low = Vc.listBlock[1];
        Place("Block");
        Transform front = Vc.listBlock[2];
        Run("mouse 640 100", "down", "up", "call PanelGarage SetActive true", "mouse 640 380", "down", "up", "call PanelGarage SetActive false");
        Assert.Null(Held);
        Run("down", "up");
        Assert.Same(front, Held);
        Assert.Equal("TranspGreen", Mat(front));
        Run("call Garage RotationCreateBlock 0", "wait 0.6");
        Assert.Equal((3, 0), (Vc.listBlock.Count, Pref("Block")));
        Run("mouse 640 120", "down", "up");
        Assert.Same(low, Held);
        Run("call Garage RotationCreateBlock 3", "wait 1");
        Assert.Equal((2, 1), (Vc.listBlock.Count, Pref("Block")));
        Assert.Single(JsonUtility.FromJson<SaveArrVehicle>(PlayerPrefs.GetString("saveVehicle0")).nameBlock);
    }

    // The part limit and buying more space.
    [Fact]
    public void PartLimitAndMoreSpace()
    {
        PlayerPrefs.SetInt("Block", 1);
        PlayerPrefs.SetInt("spaceBlock", 1);
        string o = Drag("Block");
        Assert.Contains("Достигнут лимит деталей!", o);
        Assert.Contains("animation maxBlock", o);
        Assert.Null(Held);
        PlayerPrefs.SetInt("spaceBlock", 10);
        o = Run("call Garage PanelAddSpase 0");
        Assert.Contains("PanelAddSpaceBlock shown", o);
        Assert.Contains("textPriceAddSpace: 100$", o);
        o = Run("call Garage PanelAddSpase 1");
        Assert.Contains("textPriceAddSpace: 200$", o);
        Assert.Contains("textNumberBlock: 1/11", o);
        Assert.Equal((900, 11), (Pref("money"), Pref("spaceBlock")));
        PlayerPrefs.SetInt("money", 150);
        o = Run("call Garage PanelAddSpase 1");
        Assert.Contains("sound no_money", o);
        Assert.Equal((150, 11), (Pref("money"), Pref("spaceBlock")));
    }

    // The vehicle's stats and the counter colours.
    [Fact]
    public void StatsAndCounterColours()
    {
        Garage(new Vector3(3, 0, -0.5f), "Gun", "RocketGun", "Wheel", "Booster", "Battery");
        Assert.Equal(new[] { "6/10", "83", "115", "95", "40", "110" }, new[] { "textNumberBlock", "textMass", "textArmor", "textSpeed", "textAttack", "textEnergy" }.Select(Text));
        foreach (var (space, colour) in new[] { (9, Color.white), (8, Color.yellow), (7, Color.yellow), (6, Color.red) })
        {
            PlayerPrefs.SetInt("spaceBlock", space);
            Run("call Garage RefreshNumberBlock", "wait 0.04");
            Assert.Equal(colour, Get<UnityEngine.UI.Text>("textNumberBlock").color);
        }
    }

    // Saving and loading the vehicle with the garage screenshot.
    [Fact]
    public void SaveLoadWithScreenshot()
    {
        string png = Application.persistentDataPath + "/garage_0.png";
        File.Delete(png);
        PlayerPrefs.SetInt("Block", 2);
        Place("Block");
        Assert.False(File.Exists(png));
        PlayerPrefs.SetInt("money", 2000);
        Run("call Garage BuyPlaceInGarage 0");
        Place("Block");
        Assert.True(File.Exists(png));
        Assert.Equal(215, Get<UnityEngine.UI.Image>("ImageGarage0").sprite.texture.height);
        Load("garage");
        Run("wait 0.5");
        Transform first = Vc.listBlock[1];
        Assert.True(first.position == new Vector3(0, 0, -0.5f) && Vc.listBlock[2].position == new Vector3(0, 0, -1.5f));
        PlayerPrefs.SetInt("Block", 1);
        Run("mouse 640 30", "down BtnBlock", "mouse 640 600", "call Garage SaveLoadClearVehicle 0", "wait 0.5");
        Assert.True(first != null);
        Run("up", "call Garage SaveLoadClearVehicle 0", "wait 0.5");
        Assert.True(first == null && Vc.listBlock.Count == 3);
        // A destroyed part still listed is left out of the save, and the rest load back.
        Object.Destroy(Vc.listBlock[1].gameObject);
        Run("wait 0.02");
        Vc.SaveVehicle();
        Run("call Garage SaveLoadClearVehicle 0", "wait 0.5");
        Assert.Equal(2, Vc.listBlock.Count);
    }

    // Buying and switching garage slots.
    [Fact]
    public void GarageSlots()
    {
        PlayerPrefs.SetInt("money", 8000);
        PlayerPrefs.SetInt("Block", 1);
        string o = Run("call Garage BuyPlaceInGarage 0");
        Assert.Contains("textGarage0: Vehicle load", o);
        Assert.Contains("sound cash", o);
        Place("Block");
        o = Run("call Garage BuyPlaceInGarage 1", "call Garage BuyPlaceInGarage 1", "wait 0.5");
        Assert.Contains("textGarage1: Vehicle load", o);
        Assert.Equal((2500, 1, 1), (Pref("money"), Pref("changePlace"), Vc.listBlock.Count));
        o = Run("call Garage BuyPlaceInGarage 2");
        Assert.Contains("Недостаточно денег!", o);
        Assert.Equal(("10000$", 2500), (Text("textGarage2"), Pref("money")));
        Run("call Garage BuyPlaceInGarage 0", "wait 0.5");
        Assert.Equal((0, "Block"), (Pref("changePlace"), Vc.listBlock[1].name));
    }

    // The connectivity check before a match and choosing map, derby or mirror.
    [Fact]
    public void ConnectivityCheckAndMatchChoice()
    {
        string o = Run("call Garage LoadScenes 0", "wait 1");
        Assert.DoesNotContain("PanelSelectTypeGame shown", o);
        PlayerPrefs.SetInt("Block", 1);
        Place("Block");
        o = Run("call Garage LoadScenes 0");
        Assert.Contains("PanelLoad shown", o);
        o = Run("wait 1");
        Assert.Contains("PanelSelectTypeGame shown", o);
        Assert.Contains("ButtonPlay hidden", o);
        Assert.Contains("PanelLoad hidden", o);
        Garage(new Vector3(0.8f, 0, -0.5f), "Block");
        o = Run("call Garage LoadScenes 0", "wait 1");
        Assert.Contains("Блоки не соеденены!", o);
        Assert.Equal("TranspRed", Mat(Vc.listBlock[1]));
        Assert.DoesNotContain("PanelSelectTypeGame shown", o);
        foreach (var (id, scene) in new[] { (1, "map"), (2, "derby"), (3, "mirror") })
        {
            Load("garage");
            Run("wait 0.1", "call Garage LoadScenes " + id);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
    }

    // A part whose stored count was negative.
    [Fact]
    public void NegativeStoredCountShowsZero()
    {
        PlayerPrefs.SetInt("Block", -3);
        Load("garage");
        Run("wait 0.1");
        Assert.Equal(("0", 0), (Text("CountBlock"), Pref("Block")));
    }
}
