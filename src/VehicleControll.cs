/*
 * Builds a vehicle from block transforms and drives it, either from player input or from a simple
 * AI. Start clears the stats and calls LoadVehicle, whose CreateBlock coroutine instantiates saved
 * blocks and then calls CollectVehicle, which sums mass, wheel torque, strength and energy.
 * CollectVehicle runs only when a UIelement was found on the main camera's root; without one the
 * vehicle stays in building mode, where Update only eases CoM toward posCoM. In play, Update reads
 * input or runs the AI, regenerates gun energy, records flights, picks weapon targets and polls
 * the cabin block's HP for destruction. FixedUpdate measures speed and applies wheel torque and
 * body forces; speed, the inputs and ground are shared between the two loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class VehicleControll : MonoBehaviour {

    /// <summary>
    /// Current HP, mirrored each frame from the cabin block; CollectVehicle first sets it to a
    /// quarter of the blocks' summed strength.
    /// </summary>
    [HideInInspector]
    public int Strength;
    [HideInInspector]
    public int maxStrength;
    [HideInInspector]
    public float vertInput;
    /// <summary>
    /// Throttle in the range -1..1; the AI writes only -1, 0 or 1, and nitro on mobile forces it to
    /// 1.
    /// </summary>
    [HideInInspector]
    public float gunEnergy;
    /// <summary>
    /// Regenerates in Update at recoveryEnergy per second and is clamped to 0..gunEnergyMax.
    /// </summary>
    [HideInInspector]
    public float gunEnergyMax;
    /// <summary>
    /// Sum of the blocks' recovery parameters, in energy per second.
    /// </summary>
    private float recoveryEnergy;
    private float horInput;
    /// <summary>
    /// Displacement per FixedUpdate times 100; drives engine pitch, the speed label, the torque
    /// cut-off and the flight check.
    /// </summary>
    private float speed;
    /// <summary>
    /// Countdown that flips moveForvard, reloaded with 5 s while moving forward and 10 s otherwise.
    /// </summary>
    private float timerMoveForverd;
    /// <summary>
    /// AI roll-over countdown, reset to 5 s whenever the vehicle is upright.
    /// </summary>
    private float timerResp;
    /// <summary>
    /// Time.time at which the AI may search for a new movement target.
    /// </summary>
    private float timerSearchTargetForAI;
    /// <summary>
    /// Time.time after which the AI stops choosing the nearest target and goes after the player
    /// vehicle.
    /// </summary>
    private float timerChangePlayer;
    private float timeFly;
    private float heightFly;
    [HideInInspector]
    public bool destroyed;
    [HideInInspector]
    public bool rocketBooster;
    /// <summary>
    /// Energy lockout: set when energy reaches 0 and cleared only once it climbs above one fifth of
    /// the maximum, so the AI does not fire at a trickle.
    /// </summary>
    private bool notEnergy;
    private bool moveForvard;
    /// <summary>
    /// True when the wheels kept some net torque during the last driven FixedUpdate; VehicleFly
    /// treats false as airborne.
    /// </summary>
    private bool ground;

    public Transform CoM;
    private Transform WeaponTarget;
    /// <summary>
    /// World-space displacement since the previous FixedUpdate, used as a per-step velocity.
    /// </summary>
    private Vector3 slideSpeed;
    private Vector3 LastPosSpeed;
    /// <summary>
    /// Centre-of-mass goal while building, set by CenterOfMass with y forced to 0.
    /// </summary>
    private Vector3 posCoM;
    /// <summary>
    /// Spawn point, used as the flight height reference and as the AI's home position.
    /// </summary>
    private Vector3 startPos;
    private Transform myTransform;
    private Rigidbody myRigidbody;
    private UIelement uIelement;
    private GameObject playerCam;
    private ButtonInput buttonBreak;
    private ButtonInput buttonGas;
    private ButtonInput buttonRight;
    private ButtonInput buttonLeft;
    private ButtonInput buttonNitro;
    public AudioSource audioEngine;

    [HideInInspector]
    public List<Transform> listBlock = new List<Transform>();
    /// <summary>
    /// Only powered wheels, kept index-aligned with downPointWheel.
    /// </summary>
    private List<Rigidbody> listWheel = new List<Rigidbody>();
    [HideInInspector]
    public List<GunVehicle> listWepon = new List<GunVehicle>();
    /// <summary>
    /// Each wheel mesh's bounds width, used to lower its ground ray's origin below the wheel.
    /// </summary>
    private List<float> downPointWheel = new List<float>();
    /// <summary>
    /// Sum of wheel powerWheel values; Start zeroes it so CollectVehicle accumulates from nothing.
    /// </summary>
    private float torqueForce = 200;
    public MeshCombiner meshCombiner;
    [HideInInspector]
    public ConnectionPoint cPCabine;

    [Header("Для AI")]
    public bool copyVehiclePlayer;
    public bool VehicleAI;
    /// <summary>
    /// When set, the AI's movement target is always the player's vehicle, and weapon targets are
    /// limited to vehicles with VehicleAI false.
    /// </summary>
    public bool shootingAtAI;
    /// <summary>
    /// If positive, a target farther away than this is dropped and the AI drives home.
    /// </summary>
    public float minDistanceAttack;
    private float distToTarget;
    /// <summary>
    /// HP value last drawn into ImageHPfill, so the bar is only updated when Strength changes.
    /// </summary>
    private int StrengthTemp;
    public GameObject playerCanvas;
    private Transform targetForAi;
    public UnityEngine.UI.Image ImageHPfill;
    [HideInInspector]
    public bool autoFireMashine = true;
    [HideInInspector]
    public bool autoFireSniper = true;
    [HideInInspector]
    public bool autoFireRocket = true;
    [HideInInspector]
    public bool autoFireGrenade = true;
    /// <summary>
    /// Resource name under VehicleAI/, with any ".json" suffix stripped before loading.
    /// </summary>
    public string nameAI = string.Empty;

    /// <summary>
    /// The stats are zeroed before LoadVehicle because CollectVehicle adds block values onto them;
    /// with stale values a reload would double them.
    /// </summary>
    void Start () {
        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();
        audioEngine.pitch = 0.3f;
        posCoM = CoM.position;
        torqueForce = 0;
        gunEnergy = 0;
        gunEnergyMax = 0;
        recoveryEnergy = 0;
        Strength = 0;
        maxStrength = 0;
        startPos = transform.position;
        autoFireMashine = true;
        autoFireSniper = true;
        autoFireRocket = true;
        autoFireGrenade = true;
        // Random.Range with ints excludes the upper bound, so the first switch to the player comes
        // 30 to 89 seconds after spawn.
        timerChangePlayer = Time.time + Random.Range(30, 90);
        // A UIelement on the camera root marks a play scene; otherwise uIelement stays null, which
        // Update reads as building mode and the camera orbits CoM.
        if (Camera.main.transform.root.GetComponent<UIelement>()) {
            uIelement = Camera.main.transform.root.GetComponent<UIelement>();
            playerCam = Camera.main.gameObject;
            if (!VehicleAI) {
                // Only the player vehicle takes the camera and the on-screen buttons and registers
                // itself in uIelement.vehicleControll, which the AI later reads as its player
                // target.
                Camera.main.transform.root.GetComponent<CameraOrbit>().playerTarget = myTransform;
                buttonBreak = uIelement.buttonBreak;
                buttonGas = uIelement.buttonGas;
                buttonRight = uIelement.buttonRight;
                buttonLeft = uIelement.buttonLeft;
                buttonNitro = uIelement.buttonNitro;           
                uIelement.vehicleControll = this;
                if (playerCanvas != null)
                    playerCanvas.SetActive(false);
            }
        } else
            Camera.main.transform.root.GetComponent<CameraOrbit>().playerTarget = CoM;
        
        LoadVehicle(false);
    }
	
	void Update () {
        if (destroyed)
            return;

        //Управление
        if (!VehicleAI)
        {
            // Desktop reads the input axes and Left Control; mobile builds the same values from
            // on-screen buttons.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                vertInput = Input.GetAxis("Vertical");
                horInput = Input.GetAxis("Horizontal");
                rocketBooster = Input.GetKey(KeyCode.LeftControl);
            }
            else
            {
                if (uIelement == null) return;
                // Gas minus brake, so pressing both gives 0.
                vertInput = buttonGas.InputButton - buttonBreak.InputButton;
                horInput = buttonRight.InputButton - buttonLeft.InputButton;
                rocketBooster = buttonNitro.InputButton == 1;
                if (rocketBooster)
                    vertInput = 1;
            }
        }
        else
            ControllAI();

        //если ставим блоки
        if (uIelement == null)
        {
            // Building mode: CoM slides toward posCoM at 2 units per second and the rest of the
            // frame is skipped.
            if (posCoM != CoM.position)
                CoM.position = Vector3.MoveTowards(CoM.position, posCoM, Time.deltaTime * 2);
            return;
        }

        // With false this acts only after a fall below y = -20.
        RespVehicle(false);
        // Example: max 100 and recovery 5/s refill from 0 to 100 in 20 s; the lockout that starts
        // at 0 ends once energy passes 20.
        if (gunEnergy < gunEnergyMax)
        {
            gunEnergy += Time.deltaTime * recoveryEnergy;
            if (gunEnergy <= 0 && !notEnergy)
                notEnergy = true;
            if (notEnergy && gunEnergy > gunEnergyMax / 5)
                notEnergy = false;
        }
        gunEnergy = Mathf.Clamp(gunEnergy, 0, gunEnergyMax);

        VehicleFly();
   
        if (!VehicleAI)
            uIelement.textSpeed.text = Mathf.Round(speed) + " km";

        if (!audioEngine.isPlaying)
            audioEngine.Play();
        // Pitch is 0.3 at rest and 1.0 at speed 45, and keeps rising above that.
        audioEngine.pitch = 0.3f + ((speed / 45) * 0.7f);

        ChangeTarget();

        if (cPCabine != null)
        {
            // HP is polled from the cabin block, and work is done only when it changes.
            if (Strength != cPCabine.GetBlockHP())
            {
                Strength = cPCabine.GetBlockHP();

                // Taking damage without a target makes the AI search again at once.
                if (VehicleAI && targetForAi == null)
                    timerSearchTargetForAI = Time.time; 

                // On death, every block is zeroed, the body is frozen and the whole object is
                // removed after 1 second.
                if (Strength <= 0)
                {
                    destroyed = true;
                    speed = 0;
                    if (VehicleAI) {
                        // The TargetsHelper report is made only when the cabin's damageFromAI flag
                        // is false.
                        if (!cPCabine.damageFromAI)
                            TargetsHelper.SetDamageStatick(1, 0, 1);
                    }
                    else
                        TargetsHelper.PlayerDestroy();

                    for (int i = 0; i < listBlock.Count; i++)
                    {
                        if(listBlock[i] != null)
                            listBlock[i].GetComponent<ConnectionPoint>().SetBlocHP(0);                        
                        myRigidbody.isKinematic = true;
                        if(playerCanvas != null)
                            playerCanvas.SetActive(false);
                    }
                    Destroy(gameObject, 1);
                }
            }
        }       
    }

    /// <summary>
    /// Speed is computed before the early return so it stays current while coasting. Example: 0.2
    /// units moved in one step gives speed 20.
    /// </summary>
    void FixedUpdate() {
        //скорость
        slideSpeed = myTransform.position - LastPosSpeed;
        LastPosSpeed = myTransform.position;
        speed = slideSpeed.magnitude * 100;

        // Reads as (no input) or destroyed; both skip all driving forces.
        if(vertInput == 0 && horInput == 0 || destroyed)
            return;

        Vector3 localVelocity = myTransform.InverseTransformDirection(slideSpeed);

        //для колес      
        int maxSpeedTorque = VehicleAI ? 50 : 100;

        if (listWheel.Count > 0 && speed < maxSpeedTorque)
        {
            float TorquePower = torqueForce;
            int CountWheel = listWheel.Count;
            for (int i = 0; i < CountWheel; i++)
            {
                // A destroyed wheel is removed from both parallel lists and the rest of this step
                // is skipped.
                if (listWheel[i] == null)
                {
                    listWheel.RemoveAt(i);
                    downPointWheel.RemoveAt(i);
                    return;
                }
                // The wheel's lateral offset, clamped to -1..1, gives differential steering. With
                // full throttle and full right, a wheel at x = 1 gets 0 torque and one at x = -1
                // gets twice the torque.
                float x = myTransform.InverseTransformPoint(listWheel[i].transform.position).x;
                x = Mathf.Clamp(x, -1.0f, 1.0f);
                listWheel[i].AddTorque(myTransform.right * torqueForce * (vertInput - (horInput * x)), ForceMode.Impulse);

                Vector3 rayColPos = listWheel[i].position;
                rayColPos = new Vector3(rayColPos.x, rayColPos.y - downPointWheel[i], rayColPos.z);
                Debug.DrawRay(rayColPos, -myTransform.up * 0.4f, Color.red);

                // The ray starts below the wheel and ignores layer 9. A wheel with no ground
                // within 1.1 units is pulled down and removes its share from TorquePower. Example:
                // 4 wheels and torque 200 lose 50 per airborne wheel, so with all four in the air
                // nothing is left.
                if (!Physics.Raycast(rayColPos, -myTransform.up, 1.1f, ~(1 << 9)))
                {
                    listWheel[i].AddForce(Vector3.down * 100, ForceMode.Acceleration);
                    TorquePower -= torqueForce / listWheel.Count;
                }
            }

            if (TorquePower > 0)
            {
                //в стороны
                if (horInput == 0)
                    myRigidbody.AddRelativeTorque(Vector3.up * 200 * localVelocity.x);
                if (CountWheel > 6) CountWheel = 6;
                // Steering is mirrored when reversing, so right input still turns the nose the
                // same way relative to the driver.
                if (vertInput >= 0)
                    myRigidbody.AddRelativeTorque(Vector3.up * 6 * horInput, ForceMode.Acceleration);
                else
                    myRigidbody.AddRelativeTorque(Vector3.up * 6 * -horInput, ForceMode.Acceleration);

                // вперед
                myRigidbody.AddRelativeForce(Vector3.forward * (TorquePower * 15) * vertInput);
                ground = true;
            }
            else
                ground = false;
        }
    }

    /// <summary>
    /// Player only. Airborne time counts while the vehicle is above its spawn height, not grounded
    /// and moving; any other frame resets it.
    /// </summary>
    void VehicleFly() {
        if (VehicleAI)
            return;

        if (myTransform.position.y > startPos.y && !ground && speed > 0)
        {
            timeFly += Time.deltaTime;
            if (timeFly > 3)
            {
                // PlayerPrefs.GetFloat returns 0 for a missing key, so the first flight longer
                // than 3 s always sets a record.
                float timePref = PlayerPrefs.GetFloat("timeFly");
                float heightPref = PlayerPrefs.GetFloat("heightFly");

                if (!uIelement.PanelFly.activeSelf)
                {
                    uIelement.PanelFly.SetActive(true);
                    uIelement.textRecordFly.text = "Fly: " + (int)timePref + "s | " + heightPref + "m";
                }

                heightFly = (int)(myTransform.position.y - startPos.y);
                uIelement.textFly.text = "Fly: " + (int)timeFly + "s | " + heightFly + "m";

                if (timePref < timeFly || heightPref < heightFly)
                {
                    // The time record is stored truncated to whole seconds; height is already an
                    // int.
                    if (timePref < timeFly)
                        PlayerPrefs.SetFloat("timeFly", (int)timeFly);
                    if (heightPref < heightFly)
                        PlayerPrefs.SetFloat("heightFly", heightFly);
                    timePref = PlayerPrefs.GetFloat("timeFly");
                    heightPref = PlayerPrefs.GetFloat("heightFly");
                    uIelement.textRecordFly.text = "Fly: " + (int)timePref + "s | " + heightPref + "m";
                }
            }
        }
        else
        {
            timeFly = 0;
            if (uIelement.PanelFly.activeSelf)
                uIelement.PanelFly.SetActive(false);
        }
    }

    /// <summary>
    /// The order matters: target choice, then the HP canvas (which uses the previous frame's
    /// distToTarget), then the roll-over check, then the inputs.
    /// </summary>
    void ControllAI() {
        if (!VehicleAI)
            return;

        ChangeTargetForAI();
        LookAtCanvas();
        RespAI();

        if (targetForAi != null) {
            distToTarget = Vector3.Distance(myTransform.position, targetForAi.position);
            // Beyond minDistanceAttack the target is dropped and distance is measured to the spawn
            // point instead.
            if (minDistanceAttack > 0 && distToTarget > minDistanceAttack) {
                distToTarget = Vector3.Distance(myTransform.position, startPos);
                targetForAi = null;
            }
        } else {
            distToTarget = Vector3.Distance(myTransform.position, startPos);
        }

        // Armed with energy and a target: drive at it when farther than 20 or during the forward
        // phase, otherwise back off. Steering is twice the target's normalized local x times
        // vertInput, so it flips while reversing.
        if (listWepon.Count > 0 && !notEnergy && targetForAi != null) {
            Vector3 targetDir = myTransform.InverseTransformPoint(targetForAi.position.x, myTransform.position.y, targetForAi.position.z);
            targetDir.Normalize();

            if (distToTarget > 20 || moveForvard)
                vertInput = 1;
            else
                vertInput = -1;

            horInput = targetDir.x * vertInput * 2;
        } else if (distToTarget > 25 || listWepon.Count == 0 || notEnergy || targetForAi == null) {
            // Heading home ignores height and limits steering to ±0.5 for a gentler turn.
            Vector3 targetDir = myTransform.InverseTransformPoint(startPos.x, myTransform.position.y, startPos.z);
            targetDir.Normalize();
            vertInput = 1;
            horInput = targetDir.x * vertInput * 2;
            horInput = Mathf.Clamp(horInput, -0.5f, 0.5f);
        } else {
            vertInput = 0;
            horInput = 0f;
        }

        // The countdown flips moveForvard when it reaches 0; the next frame reloads 5 s after
        // switching to forward or 10 s after switching back.
        if (timerMoveForverd >= 0) {
            timerMoveForverd -= Time.deltaTime;
            if (timerMoveForverd <= 0)
                moveForvard = !moveForvard;
        } else {
            timerMoveForverd = moveForvard ? 5 : 10;
        }
    }   

    void ChangeTargetForAI() {

        // Unarmed or destroyed AI, and any vehicle in building mode, keep their current target.
        if (uIelement == null || listWepon.Count == 0 || destroyed)
            return;

        if (timerSearchTargetForAI <= Time.time) {
            timerSearchTargetForAI = Time.time + 10;
            // During the random window, picks the nearest target by local forward distance, taking
            // anything ahead or anything behind within 100 units, and skips objects with this
            // vehicle's name.
            if (timerChangePlayer > Time.time && !shootingAtAI) {
                Vector3 targetPos = new Vector3();
                float min = 999;
                List<Transform> targetAll = TargetsHelper.GetTarget();
                for (int t = 0; t < targetAll.Count; t++) {
                    if (targetAll[t] == null) {
                        targetAll.RemoveAt(t);
                        break;
                    }

                    targetPos = transform.InverseTransformPoint(targetAll[t].position);
                    if (targetPos.z >= 0 || Mathf.Abs(targetPos.z) < 100)
                        if (Mathf.Abs(targetPos.z) < min && targetAll[t].name != myTransform.name) {
                            min = Mathf.Abs(targetPos.z);
                            if (shootingAtAI) {
                                if (!targetAll[t].GetComponent<VehicleControll>().VehicleAI)
                                    targetForAi = targetAll[t];
                            }
                            else
                                targetForAi = targetAll[t];
                        }
                }
            }
            else {
                // After the window, the AI chases the player for 25 s and starts a new window of
                // 30 to 89 s; with no player it searches again next frame.
                timerChangePlayer = Time.time + Random.Range(30, 90);
                if (uIelement.vehicleControll != null) {
                    targetForAi = uIelement.vehicleControll.transform;
                    timerSearchTargetForAI = Time.time + 25;
                }
                else
                    timerSearchTargetForAI = Time.time;
            }
        }
    }
    
    void RespAI() {
        // Quaternion z above 0.5 means about 60 degrees of pure roll; staying past that for 5 s in
        // a row respawns the AI upright.
        if (Mathf.Abs(transform.rotation.z) > 0.5f) {
            timerResp -= Time.deltaTime;
            if (timerResp <= 0)
                RespVehicle(true);
        } else
            timerResp = 5;

        //перезагружаем, если упал с карты
        if (myTransform.position.y < -20f)
            RespVehicle(true);
    }

    void LookAtCanvas() {

        if(playerCanvas == null)
            return;
        
        //отображаем над головой
        if (distToTarget > 100 || Strength <= 0) {
            if(playerCanvas.activeSelf)
                playerCanvas.SetActive(false);
            return;
        }

        if(!playerCanvas.activeSelf)
            playerCanvas.SetActive(true);

        playerCanvas.transform.position = new Vector3(myTransform.position.x, myTransform.position.y + 5, myTransform.position.z);
        // Yaw-only rotation along the camera-to-canvas direction, so the bar stays upright and
        // turned toward the view.
        playerCanvas.transform.rotation = Quaternion.Euler(0, Quaternion.LookRotation(playerCanvas.transform.position - playerCam.transform.position).eulerAngles.y, 0);

        if (StrengthTemp != Strength) {
            StrengthTemp = Strength;
            // Float division, for example 150 of 200 HP fills 0.75.
            ImageHPfill.fillAmount = (Strength / (maxStrength * 1.0f));
        }
    }

    /// <summary>
    /// Runs once after loading. It expects a cabin block among listBlock, since its HP receives the
    /// vehicle's Strength, and a UIelement for the player vehicle.
    /// </summary>
    public void CollectVehicle() {
        Vector3 center = Vector3.zero;
        int massVehicle = 0;
        for (int i = 0; i < listBlock.Count; i++) {
            if (listBlock[i] == null)
                listBlock.RemoveAt(i);
            ConnectionPoint cP = listBlock[i].GetComponent<ConnectionPoint>();
            if (cP.typeBlock.blockType == TypeBlock.BlockType.Cabina)
                cPCabine = cP;
            massVehicle += cP.blockMass;

            // Если колесо
            if (listBlock[i].GetComponent<WheelVehicle>()) {
                WheelVehicle wheel = listBlock[i].GetComponent<WheelVehicle>();
                wheel.WheelStart(myRigidbody);
                // Only wheels with power are driven in FixedUpdate, but every wheel gets
                // WheelStart.
                if (wheel.powerWheel > 0) {
                    listWheel.Add(wheel.colliderWheel.GetComponent<Rigidbody>());
                    downPointWheel.Add(wheel.colliderWheel.GetComponent<MeshRenderer>().bounds.size.x);
                }
                torqueForce += wheel.powerWheel;
            }

            // Если пушка
            if (listBlock[i].GetComponent<GunVehicle>()) {
                listWepon.Add(listBlock[i].GetComponent<GunVehicle>());
            }

            //Добавляем параметры блоков
            for (int k = 0; k < cP.parametersBlocks.Length; k++) {
                // Сила
                if (cP.parametersBlocks[k].parameterName == ParametersBlock.NameParameter.strength) {
                    Strength += (int)cP.parametersBlocks[k].valueParameter;
                }
                // Энергия
                if (cP.parametersBlocks[k].parameterName == ParametersBlock.NameParameter.energy) {
                    gunEnergy += cP.parametersBlocks[k].valueParameter;
                }
                // Восстановление
                if (cP.parametersBlocks[k].parameterName == ParametersBlock.NameParameter.recovery) {
                    recoveryEnergy += cP.parametersBlocks[k].valueParameter;
                }
            }

            //Сопло
            if (listBlock[i].GetComponent<RocketBooster>() && !VehicleAI)
                buttonNitro.gameObject.SetActive(true);

            //Центр массы
            center += listBlock[i].GetComponent<MeshRenderer>().bounds.center;
        }

        myRigidbody.mass = massVehicle;
        // Energy starts full because the maximum is taken from the summed energy parameters.
        gunEnergyMax = gunEnergy;
        // Example: blocks summing 400 strength give 100 HP, which is written back to the cabin as
        // its HP.
        Strength = Strength / 4;
        maxStrength = Strength;
        if(!VehicleAI)
            uIelement.textRecovery.text = recoveryEnergy+"/s";
        cPCabine.SetBlocHP(Strength);

        CoM.position = center / listBlock.Count;
        // The rigidbody's centre of mass keeps the averaged x and z but y 0 in local space.
        myRigidbody.centerOfMass = new Vector3(CoM.localPosition.x, 0, CoM.localPosition.z);
        myRigidbody.isKinematic = false;

        if (meshCombiner != null)
            meshCombiner.combineB = true;
    }

    /// <summary>
    /// Nulls are pruned after 0.1 s and mass and torque are recomputed after 0.5 s, giving
    /// destroyed blocks time to be removed.
    /// </summary>
    public void CheckAllBlock() {
        CheckNullBlock();
        StartCoroutine(CheckAllMass());
    }

    IEnumerator CheckAllMass() {
        // оптимизация, при деформации меняем меши
        if (meshCombiner != null )
            meshCombiner.combineB = true;
        yield return new WaitForSeconds(0.5f);
        int massVehicle = 0;
        torqueForce = 0;
        if(!VehicleAI)
            buttonNitro.gameObject.SetActive(false);

        // i-- keeps the index on the element that slides into a removed slot; the nitro button is
        // shown again only if a booster survives.
        for (int i = 0; i < listBlock.Count; i++) {
            if (listBlock[i] == null) {
                listBlock.RemoveAt(i--);
                continue;
            } else {
                //Проверка массы
                ConnectionPoint cP = listBlock[i].GetComponent<ConnectionPoint>();
                massVehicle += cP.blockMass;

                //Проверка колес
                if (listBlock[i].GetComponent<WheelVehicle>()) {
                    WheelVehicle wheel = listBlock[i].GetComponent<WheelVehicle>();
                    torqueForce += wheel.powerWheel;
                }
            }
            //Проверка сопла
            if(!VehicleAI)
                if (listBlock[i].GetComponent<RocketBooster>())
                    buttonNitro.gameObject.SetActive(true);
        }

        for (int i = 0; i < listWepon.Count; i++) {
            if (listWepon[i] == null) {
                listWepon.RemoveAt(i);
            }
        }

        myRigidbody.mass = massVehicle;
    }
    
    public bool GetNotEnergy() {
        return notEnergy;
    }

    //Сохранение машинки
    public void SaveVehicle() {
        // Requires at least one block besides the base. totalBlock counts the base plus each saved
        // block and drops by one per null, so CreateBlock reads totalBlock - 1 entries. Example: 5
        // blocks give totalBlock 5 and 4 entries.
        if (listBlock.Count-1 > 0) {
            SaveArrVehicle saveArr = new SaveArrVehicle();
            saveArr.totalBlock = listBlock.Count;

            //Поиск всех блоков
            for (int i = 1; i < listBlock.Count; i++) {
                if (listBlock[i] == null) {
                    listBlock.RemoveAt(i--);
                    saveArr.totalBlock--;
                } else {
                    saveArr.nameBlock.Add(listBlock[i].name);
                    // Positions and quaternion components are rounded to 2 decimals.
                    saveArr.posX.Add((float)System.Math.Round(listBlock[i].localPosition.x, 2));
                    saveArr.posY.Add((float)System.Math.Round(listBlock[i].localPosition.y, 2));
                    saveArr.posZ.Add((float)System.Math.Round(listBlock[i].localPosition.z, 2));
                    saveArr.rotX.Add((float)System.Math.Round(listBlock[i].localRotation.x, 2));
                    saveArr.rotY.Add((float)System.Math.Round(listBlock[i].localRotation.y, 2));
                    saveArr.rotZ.Add((float)System.Math.Round(listBlock[i].localRotation.z, 2));
                    saveArr.rotW.Add((float)System.Math.Round(listBlock[i].localRotation.w, 2));
                }
            }

            SaveLoadData.SaveLoadScr.SaveData(saveArr);
        }
    }

    //Загрузка машинки
    public void LoadVehicle(bool clear) {

        // Destroys every block except the base at index 0; with clear true it only empties the
        // vehicle.
        if (listBlock.Count > 1) {
            for (int i = listBlock.Count - 1; i > 0; i--) {
                if (listBlock[i] != null)
                    Destroy(listBlock[i].gameObject);
                listBlock.RemoveAt(i);
            }
        }

        if(!clear)
            StartCoroutine(CreateBlock());
    }

    /// <summary>
    /// AI vehicles load either a Resources JSON file or the player's save; the player loads the
    /// save and hides the garage button while blocks spawn.
    /// </summary>
    IEnumerator CreateBlock() {
        //Ждем переменную с AI
        if (VehicleAI) yield return nameAI != string.Empty;

        SaveArrVehicle saveArr = new SaveArrVehicle();

        //Откуда загружаем
        if (VehicleAI) {
            string filePath = string.Empty;
            if (nameAI == string.Empty && !copyVehiclePlayer) {
                // Deactivating the object stops its coroutines, so an AI with neither a name nor
                // the copy flag never builds.
                gameObject.SetActive(false);
                yield return null;
            }

            if (!copyVehiclePlayer) {
                filePath = "VehicleAI/" + nameAI.Replace(".json", string.Empty);

                TextAsset textAsset = Resources.Load<TextAsset>(filePath);

                string JsonFromFile = textAsset.text;
                saveArr = JsonUtility.FromJson<SaveArrVehicle>(JsonFromFile);
            } else
                saveArr = SaveLoadData.SaveLoadScr.LoadData();
        } else {
            if (Camera.main.transform.root.GetComponent<MenuUI>())
            Camera.main.transform.root.GetComponent<MenuUI>().ButtonGarage.SetActive(false);
            saveArr = SaveLoadData.SaveLoadScr.LoadData();
        }

        yield return new WaitForSeconds(0.1f);

        if (saveArr != null) {
            //Загружаем в сцену
            int total = saveArr.totalBlock-1;
            for (int i = 0; i < total; i++) {
                string names = saveArr.nameBlock[i];
                float posX = saveArr.posX[i];
                float posY = saveArr.posY[i];
                float posZ = saveArr.posZ[i];
                float rotX = saveArr.rotX[i];
                float rotY = saveArr.rotY[i];
                float rotZ = saveArr.rotZ[i];
                float rotW = saveArr.rotW[i];
                // Each block comes from Resources/Blocks by its saved name and keeps that name so
                // SaveVehicle can store it again.
                Transform instBlock = Instantiate(Resources.Load("Blocks/" + names, typeof(Transform))) as Transform;
                instBlock.name = names;
                instBlock.SetParent(transform);
                Vector3 posBlock = new Vector3(posX, posY, posZ);
                Quaternion rotBlock = new Quaternion(rotX, rotY, rotZ, rotW);
                instBlock.localPosition = posBlock;
                instBlock.localRotation = rotBlock;

                listBlock.Add(instBlock);
                // Blocks appear 0.05 s apart, so 20 blocks take about 1 second.
                yield return new WaitForSeconds(0.05f);
            }

            // Play scenes assemble the physics; building scenes only restore the garage button.
            if (uIelement != null) {
                CollectVehicle();
            } else {
                if(Camera.main.transform.root.GetComponent<MenuUI>())
                    Camera.main.transform.root.GetComponent<MenuUI>().ButtonGarage.SetActive(true);
            }
        }
    }

    public void CheckNullBlock() {
        StartCoroutine(CheckNull());
    }

    IEnumerator CheckNull() {
        yield return new WaitForSeconds(0.1f);
        listBlock.RemoveAll(block => block == null);
    }

    /// <summary>
    /// Averages the mesh centres of the surviving blocks with y flattened to 0; Update then eases
    /// CoM toward this point while building.
    /// </summary>
    public void CenterOfMass() {
        if (listBlock.Count > 1) {
            Vector3 center = Vector3.zero;
            for (int i = 0; i < listBlock.Count; i++) {
                if (listBlock[i] != null)
                    center += listBlock[i].GetComponent<MeshRenderer>().bounds.center;
            }
            posCoM = center / listBlock.FindAll(block => block != null).Count;
            posCoM = new Vector3(posCoM.x, 0, posCoM.z);
        }
    }

    void ChangeTarget() {

        if (uIelement == null || listWepon.Count == 0 || destroyed)
            return;

        // Acquiring a target needs 3 to 100 units ahead inside a cone of |x| < z/2, and the
        // nearest forward distance wins. The aim marker is parked off-screen meanwhile.
        if (WeaponTarget == null) {

            if (!VehicleAI) uIelement.AimImage.transform.position = new Vector2(-100, -100);

            for (int i = 0; i < listWepon.Count; i++) {
                if (listWepon[i] == null)
                    listWepon.RemoveAt(i);
            }

            if (listWepon.Count == 0)
                return;

            Vector3 targetPos = new Vector3();
            float min = 999;
            List<Transform> targetAll = TargetsHelper.GetTarget();

            for (int t = 0; t < targetAll.Count; t++) {
                if (targetAll[t] == null) {
                    targetAll.RemoveAt(t);
                    break;
                }

                targetPos = transform.InverseTransformPoint(targetAll[t].position);
                if (targetPos.z >= 3 && targetPos.z <= 100)
                    if (Mathf.Abs(targetPos.z) < min &&
                        Mathf.Abs(targetPos.x) < Mathf.Abs(targetPos.z) / 2) {
                        min = Mathf.Abs(targetPos.z);
                        // An AI with shootingAtAI may only lock onto vehicles with VehicleAI
                        // false.
                        if (VehicleAI && shootingAtAI) {
                            if (!targetAll[t].GetComponent<VehicleControll>().VehicleAI)
                                WeaponTarget = targetAll[t];
                        } else
                            WeaponTarget = targetAll[t];
                    }
            }

            if (WeaponTarget != null) {
                for (int i = 0; i < listWepon.Count; i++) {
                    listWepon[i].tempTarget = WeaponTarget;
                }
            }
        } else {
            Vector3 targetPos = transform.InverseTransformPoint(WeaponTarget.position);

            if (!VehicleAI) {
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(WeaponTarget.position);
                uIelement.AimImage.transform.position = new Vector2(screenPoint.x, screenPoint.y);
            }

            // A held target is released outside 2 to 100 units ahead or outside |x| > z/3 or |y| >
            // z/5. Example: at z = 30 it survives with |x| up to 10 and |y| up to 6.
            if (targetPos.z < 2 || targetPos.z > 100 || Mathf.Abs(targetPos.x) > Mathf.Abs(targetPos.z) / 3 || Mathf.Abs(targetPos.y) > Mathf.Abs(targetPos.z) / 5) {
                WeaponTarget = null;

                for (int i = 0; i < listWepon.Count; i++) {
                    listWepon[i].tempTarget = null;
                }
            }
        }
    }

    public void RespVehicle(bool resp) {

        // Casts down from y = 50 for 60 units, so ground is found down to y = -10; with no hit the
        // vehicle is set at y = 1. Only the yaw of its rotation is kept.
        if (myTransform.position.y < -20 || resp) {
            RaycastHit hit;
            Vector3 rayDir = Vector3.down;
            Vector3 rayPos = new Vector3(myTransform.position.x, 50, myTransform.position.z);
            float distResp = 0;
            if (Physics.Raycast(rayPos, rayDir, out hit, 60))
                distResp = hit.point.y;

            myTransform.position = new Vector3(myTransform.position.x, distResp + 1, myTransform.position.z);
            myTransform.rotation = Quaternion.Euler(0, myTransform.eulerAngles.y, 0);
            if(!VehicleAI)
                StartCoroutine(ButtonVehicleRespEnable());
        }
    }

    /// <summary>
    /// Hides the manual respawn button for 5 seconds after a respawn.
    /// </summary>
    IEnumerator ButtonVehicleRespEnable() {
        uIelement.ButtonVehicleResp.gameObject.SetActive(false);
        yield return new WaitForSeconds(5.0f);
        uIelement.ButtonVehicleResp.gameObject.SetActive(true);
    }
}
