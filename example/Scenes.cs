using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// What the Unity scenes hold, built in code: just the objects and fields that the scripts read.
public static class Scenes
{
    static bool registered;

    static readonly (string name, TypeBlock.BlockType type)[] parts =
    {
        ("Block", TypeBlock.BlockType.Block), ("Wheel", TypeBlock.BlockType.Wheel),
        ("Gun", TypeBlock.BlockType.Weapon), ("GrenadeLauncher", TypeBlock.BlockType.Weapon),
        ("RocketGun", TypeBlock.BlockType.Weapon), ("Battery", TypeBlock.BlockType.Batary),
        ("Booster", TypeBlock.BlockType.Utilities),
    };

    public static void Register()
    {
        if (registered) return;
        registered = true;
        SceneManager.AddBuilder("garage", Garage);
        SceneManager.AddBuilder("map", () => Match(false, false));
        SceneManager.AddBuilder("derby", () => Match(true, false));
        SceneManager.AddBuilder("mirror", () => Match(false, true));
    }

    // A top-level object; the scene's scripts wake once the builder is done, as after a Unity scene load.
    static GameObject Root(string name, bool ui = false)
    {
        return ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
    }

    static GameObject Obj(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject UI(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    static Text Txt(string name, GameObject parent, string text = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, GameObject parent)
    {
        return UI(name, parent).AddComponent<Image>();
    }

    static AudioClip Clip(string name)
    {
        return Resources.Load<AudioClip>("Sounds/" + name);
    }

    static VirtualJoystick Joystick(GameObject canvas)
    {
        GameObject go = UI("RotationJoystick", canvas);
        Image ring = go.AddComponent<Image>();
        Image knob = Img("JoystickKnob", go);
        VirtualJoystick joystick = go.AddComponent<VirtualJoystick>();
        joystick.ImageRadiusMovePoint = ring;
        joystick.ImageMovePoint = knob;
        joystick.Rotation = true;
        return joystick;
    }

    // Child 0 and its child 0 are the two pivots of CameraOrbit; the camera sits under the second.
    static void CameraRig(GameObject root, VirtualJoystick joystick)
    {
        GameObject pivotCam = Obj("PivotCam", Obj("Pivot", root));
        pivotCam.transform.localRotation = Quaternion.Euler(20, 0, 0);
        GameObject cam = Obj("Main Camera", pivotCam);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.localPosition = new Vector3(0, 0, -6);
        root.AddComponent<CameraOrbit>().RotationJoystick = joystick;
    }

    static VehicleControll Vehicle(string name, string com, Vector3 pos, float yaw)
    {
        GameObject go = Root(name);
        go.transform.position = pos;
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.drag = 2;
        body.angularDrag = 2;
        AudioSource engine = go.AddComponent<AudioSource>();
        engine.clip = Clip("engine");
        VehicleControll vc = go.AddComponent<VehicleControll>();
        vc.audioEngine = engine;
        vc.CoM = Obj(com, go).transform;
        Transform cabin = Object.Instantiate(Resources.Load("Blocks/Cabina", typeof(Transform))) as Transform;
        cabin.name = "Cabina";
        cabin.SetParent(go.transform, false);
        cabin.localPosition = Vector3.zero;
        cabin.localRotation = Quaternion.identity;
        vc.listBlock.Add(cabin);
        return vc;
    }

    static void Garage()
    {
        GameObject data = Root("SaveLoad");
        data.AddComponent<SaveLoadData>();
        ScreenshotHelder shots = data.AddComponent<ScreenshotHelder>();
        VehicleControll vehicle = Vehicle("Vehicle", "CoM", Vector3.zero, 0);
        GameObject garage = Root("Garage");
        GameObject canvas = Root("Canvas", true);
        CameraRig(garage, Joystick(canvas));
        garage.AddComponent<AudioSource>();
        garage.AddComponent<BuildVehicle>();
        MenuUI m = garage.AddComponent<MenuUI>();
        m.vehicleControll = vehicle;

        m.PanelBlockList = UI("PanelBlockList", canvas);
        m.PanelBlockList.AddComponent<HorizontalLayoutGroup>().spacing = 10;
        foreach (var part in parts)
        {
            GameObject button = UI("Btn" + part.name, m.PanelBlockList);
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            Img("Icon" + part.name, button);
            Txt("Count" + part.name, button);
            ButtonBlock b = button.AddComponent<ButtonBlock>();
            b.typeBlock = new TypeBlock { blockType = part.type };
            b.spriteBlock = Resources.Load<Sprite>("Icons/" + part.name);
            b.nameBlock = part.name;
        }

        m.ButtonBuyBlok = UI("ButtonBuyBlok", canvas);
        m.PanelBuyBlock = UI("PanelBuyBlock", canvas, false);
        m.textNameBlock = Txt("textNameBlock", m.PanelBuyBlock);
        m.iconBlock = Img("IconBlock", m.PanelBuyBlock);
        m.Parameters = UI("Parameters", m.PanelBuyBlock);
        for (int i = 0; i < 4; i++)
        {
            GameObject row = UI("Param" + i, m.Parameters);
            Txt("ParamName" + i, row);
            Txt("ParamValue" + i, row);
        }
        m.textBuy = Txt("textBuy", m.PanelBuyBlock);
        m.ButtonSale = UI("ButtonSale", m.PanelBuyBlock);
        m.textSale = Txt("textSale", m.ButtonSale);
        m.PanelConfirmSale = UI("PanelConfirmSale", m.PanelBuyBlock, false);
        m.PanelRotationBlock = UI("PanelRotationBlock", canvas, false);

        m.textNumberBlock = Txt("textNumberBlock", canvas);
        m.textMass = Txt("textMass", canvas);
        m.textArmor = Txt("textArmor", canvas);
        m.textSpeed = Txt("textSpeed", canvas);
        m.textAttack = Txt("textAttack", canvas);
        m.textEnergy = Txt("textEnergy", canvas);
        m.textMoney = Txt("textMoney", canvas);
        m.animMaxBlock = UI("AnimMaxBlock", canvas).AddComponent<Animator>();
        m.animTextMoney = UI("AnimTextMoney", canvas).AddComponent<Animator>();
        m.PanelAddSpaceBlock = UI("PanelAddSpaceBlock", canvas, false);
        m.textPriceAddSpace = Txt("textPriceAddSpace", m.PanelAddSpaceBlock);

        m.ButtonGarage = UI("ButtonGarage", canvas);
        m.PanelGarage = UI("PanelGarage", canvas, false);
        string[] prices = { "1500$", "4000$", "10000$" };
        m.textGarageButton = new Text[3];
        shots.imageGarage = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            m.textGarageButton[i] = Txt("textGarage" + i, m.PanelGarage, prices[i]);
            shots.imageGarage[i] = Img("ImageGarage" + i, m.PanelGarage);
        }

        m.ButtonPlay = UI("ButtonPlay", canvas);
        m.PanelLoad = UI("PanelLoad", canvas, false);
        m.PanelSelectTypeGame = UI("PanelSelectTypeGame", canvas, false);
        m.PanelOptions = UI("PanelOptions", canvas, false);
        m.PanelPurchases = UI("PanelPurchases", canvas, false);
        m.PanelRewardEveryDay = UI("PanelRewardEveryDay", canvas, false);
        m.PanelRateUs = UI("PanelRateUs", canvas, false);

        m.sndError = Clip("error");
        m.snd_change_point = Clip("change_point");
        m.snd_inst_block = Clip("inst_block");
        m.snd_cash_sound = Clip("cash");
        m.sndNoMoney = Clip("no_money");
        m.sndAddMoney = Clip("add_money");

        GameObject privacy = UI("PanelPrivacyPolicy", canvas, false);
        GDPRPolicy gdpr = Root("GDPR").AddComponent<GDPRPolicy>();
        gdpr.PanelPrivacyPolicy = privacy;
        gdpr.FormGDPR = UI("FormGDPR", privacy);
        gdpr.FormAds = UI("FormAds", privacy);
        gdpr.ButtonBack = UI("ButtonBack", privacy);

        Root("FPS").AddComponent<FPSDisplay>().textFPS = Txt("textFPS", canvas);
    }

    static void Match(bool derby, bool mirror)
    {
        Root("SaveLoad").AddComponent<SaveLoadData>();
        Root("TargetsHelper").AddComponent<TargetsHelper>();
        BoxCollider ground = Root("Ground").AddComponent<BoxCollider>();
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(500, 1, 500);

        GameObject match = Root("Match");
        GameObject canvas = Root("Canvas", true);
        CameraRig(match, Joystick(canvas));
        UIelement ui = match.AddComponent<UIelement>();
        ui.AimImage = Img("AimImage", canvas);
        ui.ButtonVehicleResp = UI("ButtonVehicleResp", canvas);
        ui.buttonBreak = Button("ButtonBreak", canvas);
        ui.buttonGas = Button("ButtonGas", canvas);
        ui.buttonRight = Button("ButtonRight", canvas);
        ui.buttonLeft = Button("ButtonLeft", canvas);
        ui.buttonNitro = Button("ButtonNitro", canvas);
        ui.buttonNitro.gameObject.SetActive(false);
        ui.textSpeed = Txt("textSpeed", canvas);
        ui.textRecovery = Txt("textRecovery", canvas);
        ui.PanelFly = UI("PanelFly", canvas, false);
        ui.textFly = Txt("textFly", ui.PanelFly);
        ui.textRecordFly = Txt("textRecordFly", ui.PanelFly);

        VehicleControll player = Vehicle("Player", "PlayerCoM", new Vector3(0, 1, 0), 0);
        player.gameObject.AddComponent<AddPlayerAim>();
        GameObject combiner = Obj("MeshCombiner", player.gameObject);
        combiner.AddComponent<MeshFilter>();
        player.meshCombiner = combiner.AddComponent<MeshCombiner>();
        player.meshCombiner.vehicleControll = player;

        Computer(1, new Vector3(0, 1, 60), derby, mirror);
        Computer(2, new Vector3(6, 1, 70), derby, mirror);
    }

    static ButtonInput Button(string name, GameObject canvas)
    {
        GameObject go = UI(name, canvas);
        go.AddComponent<EventTrigger>();
        return go.AddComponent<ButtonInput>();
    }

    static void Computer(int n, Vector3 pos, bool derby, bool mirror)
    {
        VehicleControll vc = Vehicle("AI" + n, "AI" + n + "CoM", pos, 180);
        vc.VehicleAI = true;
        vc.nameAI = "AI" + n;
        vc.minDistanceAttack = 0;
        vc.shootingAtAI = !derby;
        vc.copyVehiclePlayer = mirror;
        vc.gameObject.AddComponent<AddPlayerAim>();
        vc.playerCanvas = UI("HPBar" + n, vc.gameObject, false);
        vc.ImageHPfill = Img("HPFill" + n, vc.playerCanvas);
    }
}
