/*
 * Runs the garage vehicle editor: the player picks a part from a filtered button list, drags it
 * onto a free connection point of the vehicle, rotates it, then places, deletes or sells it, with
 * owned part counts, money and garage slots kept in PlayerPrefs. Update routes mouse input. With
 * no part held, it starts drags or picks an already placed part for editing; with a part held, it
 * snaps that part to the nearest free point under the cursor. RotationCreateBlock commits or
 * destroys the held part, re-tints it red or green after a collision test, and triggers the stock
 * bookkeeping and a delayed save. The fields createBlock, createNameBlock, nameBlockBuy,
 * buttonBlock and priceBlock are shared by these paths, and checkBlock and editingBlock hold off
 * input until a short coroutine re-enables it. Before a map loads, a link check starting from the
 * first listed part marks unlinked parts, and the vehicle is saved only when every part is linked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Holds a part's category. The tab index passed to ButtonChangeTypeBlock is cast to this enum, so
/// index 0 is Block, 1 is Wheel, and so on.
/// </summary>
[System.Serializable]
public class TypeBlock
{
    public enum BlockType { Block, Wheel, Weapon, Utilities, Batary, Cabina }
    public BlockType blockType;
}

/// <summary>
/// One named stat of a part. ChangeNameBlock shows each entry's enum name and value, and
/// ShowConfVehicle sums strength, power, damage, fire_rate and energy; recovery and consumption are
/// only displayed.
/// </summary>
[System.Serializable]
public class ParametersBlock
{
    public enum NameParameter { strength, power, energy, recovery, damage, fire_rate, consumption }
    public NameParameter parameterName;
    public float valueParameter;
}

/// <summary>
/// Expects MenuUI and an AudioSource on the same GameObject, both fetched in Start; MenuUI supplies
/// the panels, sounds, texts and VehicleControll used throughout.
/// </summary>
public class BuildVehicle : MonoBehaviour
{
    /// <summary>
    /// Resource name of the part that may be dragged out; empty means nothing is ready to drag, and
    /// ChangeNameBlock leaves it empty for parts with no owned units.
    /// </summary>
    string createNameBlock = string.Empty;
    /// <summary>
    /// PlayerPrefs key (the part's name) whose owned count is changed by buying, selling, placing
    /// and deleting; it is also set when a placed part is picked for editing.
    /// </summary>
    string nameBlockBuy = string.Empty;
    /// <summary>
    /// Pose of the nearest free connection point found by SearchPointForBlock; it is reset to zero
    /// when the cursor ray misses, so the next snap is seen as a change.
    /// </summary>
    Vector3 posPointConnect;
    Quaternion rotPointConnect;
    /// <summary>
    /// Part capacity. It is reread from the PlayerPrefs key spaceBlock before use, so the initial
    /// 10 only lasts until the first read.
    /// </summary>
    int maxBlockNumber = 10;
    /// <summary>
    /// Result of ConnectionPoint.CollisionBlock after each RotationCreateBlock call; while true,
    /// confirming the placement is refused.
    /// </summary>
    bool cantBuilding;
    /// <summary>
    /// Gates picking placed parts in ChangeBlockDelete; it is cleared while a part is held and set
    /// again by CheckBlockTrue after a 0.5 s delay.
    /// </summary>
    bool checkBlock;
    /// <summary>
    /// True while an already placed part is being moved. It stops SearchPointForBlock from
    /// re-snapping the part and stops RotationCreateBlock from adding it to listBlock a second
    /// time.
    /// </summary>
    bool editingBlock;
    /// <summary>
    /// List button of the part last chosen in ChangeNameBlock, refreshed after buys, sales and
    /// placements; it is set to null after a placement until another part is chosen.
    /// </summary>
    ButtonBlock buttonBlock;
    /// <summary>
    /// Price of the last chosen part. Sales pay half of it with integer division, so a price of 75
    /// sells for 37.
    /// </summary>
    int priceBlock;
    /// <summary>
    /// Part count last shown by CountBlockUI; setting it to 0 forces the next Update to redraw the
    /// counter and stats.
    /// </summary>
    int currentBlockNumber;
    /// <summary>
    /// Instance ID of the hovered part whose free points are cached in trPoint; it is 0 after the
    /// ray misses.
    /// </summary>
    int instanceId;
    /// <summary>
    /// The held part: either a new instance being dragged or a placed part picked for editing. It
    /// is null when nothing is held, and that decides which branch Update takes.
    /// </summary>
    Transform createBlock;
    GameObject PanelBlockList;
    GameObject PanelRotationBlock;
    GameObject PanelLoad;
    MenuUI menuUI;
    VehicleControll vehicleControll;
    Material blockTranspGreen;
    Material blockTranspRed;
    Camera mainCam;

    AudioSource myAudio;


    /// <summary>
    /// Original material arrays of the held part's renderers, indexed like
    /// ConnectionPoint.meshRenderer, so that ChangeMaterial(null) can restore them after the
    /// transparent tint.
    /// </summary>
    List<Material[]> listMeterials = new List<Material[]>();
    /// <summary>
    /// ButtonBlock of every child of PanelBlockList, added in Start in child order.
    /// </summary>
    List<ButtonBlock> listButtonBlock = new List<ButtonBlock>();
    /// <summary>
    /// Free connection points of the hovered part, rebuilt whenever the hovered part changes.
    /// </summary>
    public List<Transform> trPoint = new List<Transform>();
    // Use this for initialization
    void Start()
    {
        mainCam = Camera.main;
        myAudio = GetComponent<AudioSource>();
        menuUI = GetComponent<MenuUI>();
        PanelBlockList = menuUI.PanelBlockList;
        PanelRotationBlock = menuUI.PanelRotationBlock;
        PanelLoad = menuUI.PanelLoad;
        vehicleControll = menuUI.vehicleControll;
        // Tints for the held part: green when it fits, red when it overlaps something.
        blockTranspGreen = Resources.Load("Materials/TranspGreen", typeof(Material)) as Material;
        blockTranspRed = Resources.Load("Materials/TranspRed", typeof(Material)) as Material;
        for (int i = 0; i < PanelBlockList.transform.childCount; i++)
        {
            listButtonBlock.Add(PanelBlockList.transform.GetChild(i).GetComponent<ButtonBlock>());
        }
        // Opens tab 0 (Block) and hides the buy panel.
        ButtonChangeTypeBlock(0);
        // With 99, which is past the three garage slots, the purchase branch is skipped, so unless
        // garagePlaceBuy_99 is set this only closes the rotation panel and refreshes the garage
        // button labels.
        BuyPlaceInGarage(99);
        checkBlock = true;
    }
    void Update()
    {
        // Called every frame, but it redraws only when the part count has changed.
        CountBlockUI();
        if (createBlock == null)
        {
            // Releasing the mouse without holding a part, or having the buy panel open, drops the
            // drag request; && binds tighter than ||, so an open panel is enough on its own.
            if (createNameBlock != string.Empty && Input.GetMouseButtonUp(0) || menuUI.PanelBuyBlock.activeSelf)
            {
                createNameBlock = string.Empty;
            }

            if (createNameBlock != string.Empty && Input.GetMouseButton(0))
            {
                // Dragging starts a part only above a band at the bottom 10% of the screen's
                // height.
                if (Input.mousePosition.y > Screen.height * 0.1f)
                {
                    // Capacity is reread here because PanelAddSpase can raise it.
                    maxBlockNumber = PlayerPrefs.GetInt("spaceBlock");

                    // Example: with spaceBlock 10 and 10 parts placed, the drag is refused, the
                    // error sound and animation play, and the request is cleared.
                    if (currentBlockNumber >= maxBlockNumber)
                    {
                        print("Достигнут лимит деталей!");
                        myAudio.PlayOneShot(menuUI.sndError);
                        menuUI.animMaxBlock.Play("maxBlock");
                        createNameBlock = string.Empty;
                        return;
                    }


                    CreateBlock();
                }


            }
            // A placed part can be picked only when nothing is held.
            ChangeBlockDelete();
        }
        else
        {
            // While the rotation panel is open, the held part stays where it was dropped.
            if (!PanelRotationBlock.activeSelf)
            {
                SearchPointForBlock();
            }

        }
    }

    /// <summary>
    /// Moves the held part each frame. Over a layer 9 collider it snaps to the closest free
    /// connection point; elsewhere it floats 5 units along the cursor ray. Releasing the mouse
    /// either opens the rotation panel or, away from the vehicle, discards the new part.
    /// </summary>
    void SearchPointForBlock()
    {
        if (editingBlock || menuUI.PanelBuyBlock.activeSelf) return;
        RaycastHit hit;
        Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, 50, layerMask: 1 << 9))
        {
            var collHit = hit.collider;
            if (collHit.transform.GetComponent<ConnectionPoint>())
            {
                // On the first frame over a new part, only its free points are collected; snapping
                // happens on the following frames over the same part.
                if (instanceId != collHit.transform.GetInstanceID())
                {
                    trPoint.Clear();
                    instanceId = collHit.transform.GetInstanceID();
                    ConnectionPoint conP = collHit.transform.GetComponent<ConnectionPoint>();
                    if (conP.pointConnection.Length == 0) return;
                    for (int i = 0; i < conP.pointConnection.Length; i++)
                    {
                        // A point counts as free when a 0.15 unit ray along its local -X axis hits
                        // nothing on layer 9.
                        Vector3 dir = conP.pointConnection[i].TransformDirection(Vector3.right * -1);
                        if (!Physics.Raycast(conP.pointConnection[i].position, dir, out hit, 0.15f, layerMask: 1 << 9))
                        {
                            trPoint.Add(conP.pointConnection[i]);
                        }
                    }
                }
                else
                {
                    // Picks the point nearest the hit; for example, points 0.2 and 0.05 units from
                    // the hit select the second.
                    float minDist = 99f;
                    for (int i = 0; i < trPoint.Count; i++)
                    {
                        float dist = Vector3.Distance(hit.point, trPoint[i].position);

                        if (dist < minDist)
                        {
                            minDist = dist;
                            posPointConnect = trPoint[i].position;
                            rotPointConnect = trPoint[i].rotation;
                        }
                    }
                    // Moves the part and plays the click sound only when the target point changes,
                    // so the sound does not repeat every frame.
                    if (createBlock.position != posPointConnect)
                    {
                        createBlock.position = posPointConnect;
                        createBlock.rotation = rotPointConnect;
                        myAudio.PlayOneShot(menuUI.snd_change_point);
                    }
                }

            }
            // Releasing over the vehicle keeps the part and opens the rotation panel;
            // RotationCreateBlock(99) matches no button, so it only runs the collision tint and
            // the centre-of-mass update.
            if (Input.GetMouseButtonUp(0))
            {
                PanelRotationBlock.SetActive(true);
                menuUI.ButtonBuyBlok.SetActive(false);
                RotationCreateBlock(99);
                // Blocks picking other placed parts until this one is placed or deleted.
                checkBlock = false;

            }
        }
        else
        {
            // Resetting these makes the next hover over a part rebuild its free-point list and
            // snap again.
            instanceId = 0;
            posPointConnect = Vector3.zero;
            Vector3 pos = ray.GetPoint(5);
            createBlock.position = pos;
            if (Input.GetMouseButtonUp(0))
            {

                // A new part dropped away from the vehicle is destroyed; no owned count is touched
                // on this path.
                Destroy(createBlock.gameObject);
                StartCoroutine(CheckBlockTrue());
                vehicleControll.CheckNullBlock();
                createNameBlock = string.Empty;
                nameBlockBuy = string.Empty;
            }
        }
    }

    /// <summary>
    /// Calls CheckNullBlock, waits 0.4 s, saves the vehicle and redraws the stats; if garage slot 0
    /// is owned, it also takes a 250x215 screenshot and loads it back as a texture.
    /// </summary>
    IEnumerator SaveAllBlock()
    {
        vehicleControll.CheckNullBlock();
        yield return new WaitForSeconds(0.4f);
        vehicleControll.SaveVehicle();
        ShowConfVehicle();
        if (PlayerPrefs.GetInt("garagePlaceBuy_0") == 1)
        {
            ScreenshotHelder.TakeScreenshotStatic(250, 215);

            ScreenshotHelder.LoadTextureStatic();
        }
    }

    /// <summary>
    /// Instantiates Resources prefab Blocks/&lt;createNameBlock&gt; as the held part, disables its
    /// collider so cursor raycasts do not hit it, saves its materials and tints it green.
    /// </summary>
    void CreateBlock()
    {
        if (createBlock != null || createNameBlock == string.Empty) return;

        createBlock = Instantiate(Resources.Load("Blocks/" + createNameBlock, typeof(Transform))) as Transform;
        if (createBlock.GetComponent<Collider>())
        {
            createBlock.GetComponent<Collider>().enabled = false;
        }
        // Instantiate appends a (Clone) suffix; resetting the name keeps it equal to the resource
        // name, which ChangeBlockDelete later uses as the PlayerPrefs key.
        createBlock.name = createNameBlock;
        listMeterials.Clear();
        MeshRenderer[] render = createBlock.GetComponent<ConnectionPoint>().meshRenderer;
        for (int i = 0; i < render.Length; i++)
        {
            listMeterials.Add(render[i].materials);
        }

        ChangeMaterial(blockTranspGreen);

    }

    /// <summary>
    /// With a material, fills every slot of every renderer of the held part with it. With null,
    /// restores the arrays in listMeterials by index, so those must have been captured from the
    /// same part beforehand.
    /// </summary>
    void ChangeMaterial(Material transparent)
    {
        if (createBlock == null) return;
        MeshRenderer[] render = createBlock.GetComponent<ConnectionPoint>().meshRenderer;

        if (transparent != null)
        {
            for (int i = 0; i < render.Length; i++)
            {
                // Renderer.materials returns a copy, so the array is edited and then assigned
                // back.
                Material[] mats = render[i].materials;
                for (int j = 0; j < mats.Length; j++)
                {
                    mats[j] = transparent;
                }
                render[i].materials = mats;
            }
        }
        else
        {
            for (int i = 0; i < render.Length; i++)
            {
                render[i].materials = listMeterials[i];
            }
        }
    }

    /// <summary>
    /// Picking a placed part is allowed only when checkBlock is set, the cursor is above the bottom
    /// 15% of the screen, and none of the listed panels is open.
    /// </summary>
    bool CheckCondition()
    {
        if (!checkBlock ||
            menuUI.PanelBuyBlock.activeSelf ||
            menuUI.PanelAddSpaceBlock.activeSelf ||
            Input.mousePosition.y < Screen.height * 0.15f ||
            menuUI.PanelGarage.activeSelf ||
            menuUI.PanelSelectTypeGame.activeSelf ||
            menuUI.PanelOptions.activeSelf ||
            menuUI.PanelPurchases.activeSelf ||
            menuUI.PanelRewardEveryDay.activeSelf ||
            menuUI.PanelRateUs.activeSelf)
            return false;

        return true;
    }

    /// <summary>
    /// On mouse down over a placed part, takes it as the held part in editing mode: collider off,
    /// materials saved and tinted, rotation panel open.
    /// </summary>
    void ChangeBlockDelete()
    {
        if (!CheckCondition()) return;

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 50, layerMask: 1 << 9))
            {
                var collHit = hit.collider;

                // A collider named Cabina is never picked, so that part cannot be moved or deleted
                // here.
                if (collHit.name != "Cabina" && collHit.transform.GetComponent<ConnectionPoint>())
                {
                    createBlock = collHit.transform;
                    // Deleting this part later through RotationCreateBlock(3) adds one back to the
                    // owned count under this key.
                    nameBlockBuy = collHit.transform.name;
                    if (createBlock.GetComponent<Collider>())
                    {
                        createBlock.GetComponent<Collider>().enabled = false;
                    }

                    listMeterials.Clear();
                    MeshRenderer[] render = createBlock.GetComponent<ConnectionPoint>().meshRenderer;
                    for (int i = 0; i < render.Length; i++)
                    {
                        listMeterials.Add(render[i].materials);
                    }

                    ChangeMaterial(blockTranspGreen);
                    editingBlock = true;
                    PanelRotationBlock.SetActive(true);
                    menuUI.ButtonBuyBlok.SetActive(false);
                    RotationCreateBlock(99);
                    checkBlock = false;
                }
            }
        }
    }

    /// <summary>
    /// Starts a link check from listBlock[0]: each part hit by a 0.15 unit ray out of one of its
    /// connection points gets CheckConnect, and CheckAllBlock reads the results a second later.
    /// </summary>
    void CheckBlockConnectWithCabina(bool loadMap)
    {
        ConnectionPoint conP = vehicleControll.listBlock[0].GetComponent<ConnectionPoint>();

        for (int i = 0; i < conP.pointConnection.Length; i++)
        {
            Vector3 dir = conP.pointConnection[i].TransformDirection(Vector3.right * -1);
            RaycastHit hit;
            if (Physics.Raycast(conP.pointConnection[i].position, dir, out hit, 0.15f, layerMask: 1 << 9))
            {
                var collisionHit = hit.collider;
                if (collisionHit.transform.GetComponent<ConnectionPoint>())
                {
                    collisionHit.transform.GetComponent<ConnectionPoint>().CheckConnect();
                }
            }
        }
        StartCoroutine(CheckAllBlock(loadMap));
    }

    /// <summary>
    /// After 1 s, each part from index 1 onward whose checkLinkBlock is still false is recoloured
    /// and counted as unlinked; every flag is reset to false for the next check.
    /// </summary>
    IEnumerator CheckAllBlock(bool loadMap)
    {
        yield return new WaitForSeconds(1);
        bool notLink = false;
        for (int i = 1; i < vehicleControll.listBlock.Count; i++)
        {
            if (vehicleControll.listBlock[i].GetComponent<ConnectionPoint>())
            {
                ConnectionPoint conP = vehicleControll.listBlock[i].GetComponent<ConnectionPoint>();

                if (!conP.checkLinkBlock)
                {
                    conP.ChangeMaterial();
                    notLink = true;
                }
                conP.checkLinkBlock = false;
            }
        }

        // Only a fully linked vehicle is saved; with loadMap set and at least one part past index
        // 0, the game-mode panel opens.
        if (!notLink)
        {
            vehicleControll.SaveVehicle();

            if (loadMap && vehicleControll.listBlock.Count > 1)
            {
                menuUI.PanelSelectTypeGame.SetActive(true);
                menuUI.ButtonPlay.SetActive(false);
            }
        }
        else
        {
            print("Блоки не соеденены!");
            myAudio.PlayOneShot(menuUI.sndError);
        }
        // Closes the loading panel opened by LoadScenes, whatever the result.
        PanelLoad.SetActive(false);
    }

    //Выбор вкладки блоков
    public void ButtonChangeTypeBlock(int idButton)
    {
        myAudio.PlayOneShot(menuUI.snd_change_point);
        // Shows only the buttons whose type equals the tab index cast to BlockType; for example, 1
        // shows the Wheel buttons.
        for (int i = 0; i < listButtonBlock.Count; i++)
        {
            if (listButtonBlock[i].typeBlock.blockType != (TypeBlock.BlockType)idButton)
            {
                listButtonBlock[i].gameObject.SetActive(false);
            }
            else
            {
                listButtonBlock[i].gameObject.SetActive(true);
            }
        }

        // Resizes the panel width to fit the buttons that are now visible.
        RecalculateRectTransform(PanelBlockList.GetComponent<RectTransform>());
        menuUI.PanelBuyBlock.SetActive(false);
    }
    //Перерисовка панелей
    void RecalculateRectTransform(RectTransform rectTransform)
    {
        // Width is the sum of the visible children's widths plus one spacing each, minus one
        // trailing spacing; for example, two 100-wide buttons with spacing 10 give 210.
        float xSize = 0;
        HorizontalLayoutGroup layautGroup = rectTransform.GetComponent<HorizontalLayoutGroup>();
        for (int i = 0; i < rectTransform.childCount; i++)
        {
            if (rectTransform.GetChild(i).gameObject.activeSelf)
            {
                xSize += rectTransform.GetChild(i).GetComponent<RectTransform>().sizeDelta.x + layautGroup.spacing;
            }

        }
        xSize -= layautGroup.spacing;
        rectTransform.sizeDelta = new Vector2(xSize, rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// Called by a list button. It stores the part and its button, loads the prefab from Resources
    /// to fill the info panel, and sets createNameBlock only when at least one unit is owned, so
    /// that Update can start a drag.
    /// </summary>
    public void ChangeNameBlock(ButtonBlock scrB, string nameBlock, Sprite iconBlock)
    {
        // Ignored while a part is held.
        if (createBlock != null || nameBlock == string.Empty) return;
        myAudio.PlayOneShot(menuUI.snd_change_point);
        int isBuyBlock = PlayerPrefs.GetInt(nameBlock);
        nameBlockBuy = nameBlock;
        buttonBlock = scrB;
        // The buy panel opens when no units are owned and stays open if it was already open; the
        // Sale button shows only for owned parts.
        menuUI.PanelBuyBlock.SetActive(isBuyBlock <= 0 || menuUI.PanelBuyBlock.activeSelf);
        menuUI.ButtonSale.SetActive(isBuyBlock > 0);
        menuUI.ButtonBuyBlok.SetActive(true);
        menuUI.PanelConfirmSale.SetActive(false);

        GameObject tr = Resources.Load("Blocks/" + nameBlock) as GameObject;
        ConnectionPoint coP = tr.GetComponent<ConnectionPoint>();
        menuUI.textNameBlock.text = coP.nameBlock;
        menuUI.iconBlock.sprite = iconBlock;
        menuUI.iconBlock.SetNativeSize();

        // Hides every stat row, then fills one row per parameter, with the enum name in child 0
        // and the value in child 1; the panel needs at least as many rows as the part has
        // parameters.
        for (int i = 0; i < menuUI.Parameters.transform.childCount; i++)
        {
            menuUI.Parameters.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < coP.parametersBlocks.Length; i++)
        {
            menuUI.Parameters.transform.GetChild(i).gameObject.SetActive(true);
            menuUI.Parameters.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = coP.parametersBlocks[i].parameterName.ToString();
            menuUI.Parameters.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = coP.parametersBlocks[i].valueParameter.ToString();
        }

        menuUI.textBuy.text = coP.priceBlock.ToString() + " $";
        // The sale price is half with integer division, matching RemoveBlock(true).
        menuUI.textSale.text = "Sale for " + coP.priceBlock / 2 + "$";
        priceBlock = coP.priceBlock;
        // No owned units means the name is cleared, so Update cannot start a drag.
        if (isBuyBlock <= 0)
        {
            nameBlock = string.Empty;
        }
        createNameBlock = nameBlock;
    }
    //Вращение блока
    public void RotationCreateBlock(int idButton)
    {
        // Button handler for the held part. 0 places it, 1 and 2 turn it 90 degrees about its
        // local X axis in opposite directions, 3 deletes it, and any other value only refreshes
        // the collision tint and centre of mass.
        myAudio.PlayOneShot(menuUI.snd_change_point);
        if (idButton == 0)
        {
            if (createBlock == null)
            {
                return;
            }

            // Placement is refused while the last collision test found an overlap.
            if (cantBuilding)
            {
                print("Нельзя строить!");
                myAudio.PlayOneShot(menuUI.sndError);
                return;
            }
            // A part picked for editing is already in listBlock.
            if (!editingBlock)
            {
                vehicleControll.listBlock.Add(createBlock);
            }

            if (createBlock.GetComponent<Collider>())
            {
                createBlock.GetComponent<Collider>().enabled = true;
            }

            // The part is parented to the vehicle and gets its original materials back; clearing
            // createBlock sends Update back to the branch for no held part.
            createBlock.SetParent(vehicleControll.transform);
            ChangeMaterial(null);
            createBlock = null;
            PanelRotationBlock.SetActive(false);
            myAudio.PlayOneShot(menuUI.snd_inst_block);
            StartCoroutine(CheckBlockTrue());
            if (buttonBlock != null)
            {
                buttonBlock.CheckNumberBlock();
            }

            // Takes one unit from stock and saves only when the part came from the list
            // (createNameBlock set); for an edited part it just redraws stats. It must run before
            // createNameBlock is cleared below, because it branches on it.
            RemoveBlock(false);
            buttonBlock = null;
            createNameBlock = string.Empty;
            nameBlockBuy = string.Empty;

        }
        if (idButton == 1)
        {
            if (createBlock != null)
            {
                // Rocket guns turn about their mesh bounds centre instead of their pivot.
                if (createBlock.GetComponent<GunVehicle>() && createBlock.GetComponent<GunVehicle>().Rocket)
                {
                    Vector3 p = createBlock.GetComponent<MeshRenderer>().bounds.center;
                    createBlock.RotateAround(p, createBlock.right, -90);
                }
                else
                {
                    createBlock.RotateAround(createBlock.position, createBlock.right, -90);
                }

            }
        }
        if (idButton == 2)
        {
            if (createBlock != null)
            {
                if (createBlock.GetComponent<GunVehicle>() && createBlock.GetComponent<GunVehicle>().Rocket)
                {
                    Vector3 p = createBlock.GetComponent<MeshRenderer>().bounds.center;
                    createBlock.RotateAround(p, createBlock.right, 90);
                }
                else
                {
                    createBlock.RotateAround(createBlock.position, createBlock.right, 90);
                }
            }
        }
        if (idButton == 3)
        {
            if (createBlock != null)
            {
                // Deleting destroys the held part. BuyBlock(false) then adds one to the owned
                // count only for a part picked for editing (createNameBlock empty), since a
                // dragged part was not yet taken from stock; it must run before createNameBlock is
                // cleared.
                Destroy(createBlock.gameObject);
                ChangeMaterial(null);
                createBlock = null;
                PanelRotationBlock.SetActive(false);
                StartCoroutine(CheckBlockTrue());
                vehicleControll.CheckNullBlock();
                if (vehicleControll != null)
                {
                    vehicleControll.CenterOfMass();
                }

                BuyBlock(false);
                createNameBlock = string.Empty;
                nameBlockBuy = string.Empty;
                myAudio.PlayOneShot(menuUI.snd_inst_block);
            }
        }

        // After every button, a part still held is tested for overlap again and tinted red or
        // green.
        if (createBlock != null)
        {
            cantBuilding = createBlock.GetComponent<ConnectionPoint>().CollisionBlock();
            ChangeMaterial(cantBuilding ? blockTranspRed : blockTranspGreen);
        }
        if (vehicleControll != null)
        {
            vehicleControll.CenterOfMass();
        }
    }
    /// <summary>
    /// Half a second after a part is released, re-enables picking and ends editing mode.
    /// </summary>
    IEnumerator CheckBlockTrue()
    {
        yield return new WaitForSeconds(0.5f);
        checkBlock = true;
        editingBlock = false;
    }

    /// <summary>
    /// With true, buys one unit of nameBlockBuy for priceBlock if there is enough money, raising
    /// its owned count. With false, and only when createNameBlock is empty, adds one back to stock
    /// and saves; deleting a placed part takes this path.
    /// </summary>
    public void BuyBlock(bool buy)
    {
        myAudio.PlayOneShot(menuUI.snd_change_point);

        if (buy)
        {
            if (menuUI.GetMoney() >= priceBlock)
            {
                menuUI.SetMoney(-priceBlock);
                int numberBlock = PlayerPrefs.GetInt(nameBlockBuy);
                numberBlock++;
                PlayerPrefs.SetInt(nameBlockBuy, numberBlock);
                buttonBlock.CheckNumberBlock();
                menuUI.ButtonSale.SetActive(true);
                myAudio.PlayOneShot(menuUI.snd_cash_sound);
            }
            else
            {
                print("Недостаточно денег!");
                myAudio.PlayOneShot(menuUI.sndNoMoney);
                menuUI.animTextMoney.Play("textMoney");
            }
        }
        else
        {
            if (createNameBlock == string.Empty)
            {
                int numberBlock = PlayerPrefs.GetInt(nameBlockBuy);
                numberBlock++;
                PlayerPrefs.SetInt(nameBlockBuy, numberBlock);

                // Every list button is refreshed, not only buttonBlock.
                for (int i = 0; i < menuUI.PanelBlockList.transform.childCount; i++)
                {
                    menuUI.PanelBlockList.transform.GetChild(i).GetComponent<ButtonBlock>().CheckNumberBlock();
                }
                StartCoroutine(SaveAllBlock());
            }
        }

    }

    /// <summary>
    /// With true, sells one owned unit of nameBlockBuy for half of priceBlock, and does nothing
    /// when none are owned. With false, it does the placement bookkeeping described in
    /// RotationCreateBlock.
    /// </summary>
    public void RemoveBlock(bool sell)
    {
        myAudio.PlayOneShot(menuUI.snd_change_point);
        if (sell)
        {
            int numberBlock = PlayerPrefs.GetInt(nameBlockBuy);
            // Example: price 75 with 2 owned pays 37 and leaves 1; when the count reaches 0, the
            // Sale button hides.
            if (numberBlock <= 0) return;

            menuUI.SetMoney(priceBlock / 2);
            print("Продан за " + priceBlock / 2 + "$");
            myAudio.PlayOneShot(menuUI.sndAddMoney);
            numberBlock--;
            PlayerPrefs.SetInt(nameBlockBuy, numberBlock);
            if (buttonBlock != null)
            {
                buttonBlock.CheckNumberBlock();
            }
            if (numberBlock <= 0)
            {
                menuUI.ButtonSale.SetActive(false);
            }
            menuUI.PanelConfirmSale.SetActive(false);
            ShowConfVehicle();
        }
        else
        {
            if (createNameBlock != string.Empty)
            {
                int numberBlock = PlayerPrefs.GetInt(nameBlockBuy);
                numberBlock--;
                PlayerPrefs.SetInt(nameBlockBuy, numberBlock);
                if (buttonBlock != null)
                {
                    buttonBlock.CheckNumberBlock();
                }

                StartCoroutine(SaveAllBlock());
            }
            else
            {
                ShowConfVehicle();
            }
        }
    }

    /// <summary>
    /// Redraws the count/capacity text only when the count changes: white normally, yellow with one
    /// or two free places, red when full; for example, 8/10 shows yellow.
    /// </summary>
    void CountBlockUI()
    {
        if (vehicleControll == null) return;
        if (currentBlockNumber != vehicleControll.listBlock.Count)
        {
            currentBlockNumber = vehicleControll.listBlock.Count;
            maxBlockNumber = PlayerPrefs.GetInt("spaceBlock");
            int ost = maxBlockNumber - currentBlockNumber;
            Color color = Color.white;
            if (ost == 2 || ost == 1)
            {
                color = Color.yellow;
            }
            if (ost == 0)
            {
                color = Color.red;
            }
            menuUI.textNumberBlock.color = color;
            menuUI.textNumberBlock.text = currentBlockNumber + "/" + maxBlockNumber;
            ShowConfVehicle();
        }
    }

    public void RefreshNumberBlock()
    {
        currentBlockNumber = 0;
    }

    /// <summary>
    /// Sums over the non-null parts: mass, strength as armor, power as speed, energy, and attack as
    /// each part's fire_rate times its damage. Armor is shown divided by 4 and truncated, so 10
    /// shows as 2.
    /// </summary>
    void ShowConfVehicle()
    {
        float armor = 0;
        float speed = 0;
        float attack = 0;
        float damage = 0;
        float fire_rate = 0;
        float energy = 0;
        float mass = 0;
        for (int i = 0; i < vehicleControll.listBlock.Count; i++)
        {
            if (vehicleControll.listBlock[i] != null)
            {
                float dm = 0;
                float fr = 0;
                ConnectionPoint connectPoint = vehicleControll.listBlock[i].GetComponent<ConnectionPoint>();
                mass += connectPoint.blockMass;
                for (int a = 0; a < connectPoint.parametersBlocks.Length; a++)
                {
                    if (connectPoint.parametersBlocks[a].parameterName == ParametersBlock.NameParameter.strength)
                    {
                        armor += connectPoint.parametersBlocks[a].valueParameter;
                    }
                    if (connectPoint.parametersBlocks[a].parameterName == ParametersBlock.NameParameter.power)
                    {
                        speed += connectPoint.parametersBlocks[a].valueParameter;
                    }
                    if (connectPoint.parametersBlocks[a].parameterName == ParametersBlock.NameParameter.damage)
                    {
                        damage += connectPoint.parametersBlocks[a].valueParameter;
                        // If a part lists damage or fire_rate more than once, the last value is
                        // the one used for attack.
                        dm = connectPoint.parametersBlocks[a].valueParameter;
                    }
                    if (connectPoint.parametersBlocks[a].parameterName == ParametersBlock.NameParameter.fire_rate)
                    {
                        fire_rate += connectPoint.parametersBlocks[a].valueParameter;
                        fr = connectPoint.parametersBlocks[a].valueParameter;
                    }
                    if (connectPoint.parametersBlocks[a].parameterName == ParametersBlock.NameParameter.energy)
                    {
                        energy += connectPoint.parametersBlocks[a].valueParameter;
                    }
                }
                // Example: damage 10 with fire_rate 2 adds 20 to attack; a part with damage but no
                // fire_rate adds 0.
                attack += fr * dm;
            }
        }
        menuUI.textMass.text = mass.ToString();
        menuUI.textArmor.text = ((int)(armor / 4)).ToString();
        menuUI.textSpeed.text = speed.ToString();
        menuUI.textAttack.text = attack.ToString();
        menuUI.textEnergy.text = energy.ToString();


    }

    /// <summary>
    /// 0 opens the capacity panel with the price of one more place, (capacity - 9) * 100, so at 10
    /// places the 11th costs 100. 1 buys it, saves the new capacity and reopens the panel to show
    /// the next price.
    /// </summary>
    public void PanelAddSpase(int idButton)
    {
        myAudio.PlayOneShot(menuUI.snd_change_point);

        if (idButton == 0)
        {
            menuUI.PanelAddSpaceBlock.SetActive(true);
            maxBlockNumber = PlayerPrefs.GetInt("spaceBlock");
            menuUI.textPriceAddSpace.text = (maxBlockNumber - 9) * 100 + "$";
        }
        if (idButton == 1)
        {
            // Uses the maxBlockNumber read when the panel opened or last refreshed by
            // CountBlockUI.
            int priceSpace = (maxBlockNumber - 9) * 100;
            if (menuUI.GetMoney() >= priceSpace)
            {
                menuUI.SetMoney(-priceSpace);
                maxBlockNumber++;
                PlayerPrefs.SetInt("spaceBlock", maxBlockNumber);
                // Zeroing the cached count makes CountBlockUI redraw the counter with the new
                // capacity.
                currentBlockNumber = 0;
                PanelAddSpase(0);
            }
            else
            {
                print("Недостаточно денег!");
                myAudio.PlayOneShot(menuUI.sndNoMoney);
                menuUI.animTextMoney.Play("textMoney");
            }

        }
    }

    public void SaveLoadClearVehicle(int idButton)
    {
        // Ignored while a part is held or ready to drag; only id 0 does anything, reloading the
        // saved vehicle.
        if (createBlock != null || createNameBlock != string.Empty)
        {
            return;
        }
        if (idButton == 0)
        {
            vehicleControll.LoadVehicle(false);
        }
    }

    public void LoadScenes(int idButton)
    {
        myAudio.PlayOneShot(menuUI.snd_change_point);
        PanelLoad.SetActive(true);
        // 0 runs the link check, which closes the loading panel and may open the game-mode panel;
        // 1, 2 and 3 load the scenes map, derby and mirror directly.
        if (idButton == 0)
        {
            CheckBlockConnectWithCabina(true);
        }

        if (idButton == 1)
        {
            SceneManager.LoadScene("map");
        }
        if (idButton == 2)
        {
            SceneManager.LoadScene("derby");
        }
        if (idButton == 3)
        {
            SceneManager.LoadScene("mirror");
        }

    }


    public void BuyPlaceInGarage(int idButton)
    {
        // Clicking the active slot when it is owned does nothing.
        if (PlayerPrefs.GetInt("garagePlaceBuy_" + idButton) == 1 && idButton == PlayerPrefs.GetInt("changePlace")) return;
        menuUI.PanelRotationBlock.SetActive(false);
        // Slot prices: 0 costs 1500, 1 costs 4000 and 2 costs 10000. An unowned slot is bought if
        // there is enough money; an owned one becomes the active slot (changePlace) and its
        // vehicle is loaded.
        int[] moneyForPlace = new int[3] { 1500, 4000, 10000 };
        if (idButton <= 2)
        {
            myAudio.PlayOneShot(menuUI.snd_change_point);
            if (PlayerPrefs.GetInt("garagePlaceBuy_" + idButton) == 0)
            {
                if (menuUI.GetMoney() >= moneyForPlace[idButton])
                {
                    menuUI.SetMoney(-moneyForPlace[idButton]);
                    PlayerPrefs.SetInt("garagePlaceBuy_" + idButton, 1);
                    myAudio.PlayOneShot(menuUI.snd_cash_sound);
                }
                else
                {
                    print("Недостаточно денег!");
                    myAudio.PlayOneShot(menuUI.sndNoMoney);
                    menuUI.animTextMoney.Play("textMoney");
                }
            }
            else
            {
                PlayerPrefs.SetInt("changePlace", idButton);
                vehicleControll.LoadVehicle(false);
            }
        }
        // Owned slots' buttons are relabelled; labels of unowned slots are left as they are.
        for (int i = 0; i < menuUI.textGarageButton.Length; i++)
        {
            if (PlayerPrefs.GetInt("garagePlaceBuy_" + i) == 1)
            {
                menuUI.textGarageButton[i].text = "Vehicle load";
            }
        }
    }
}
