/*
 * Drives whole match scenes through the GameTest harness and checks vehicles, controls, camera,
 * weapons, damage, respawn and rewards, using what scene objects hold and what Run prints. Most
 * tests start with Play, which writes the player's vehicle into PlayerPrefs before the scene
 * loads, lets it run briefly, then parks both computer vehicles so later steps start from known
 * spots. Park pins or frees a vehicle at a pose, and Until steps time in small waits until a
 * condition holds. Tests that need AI1 or AI2 elsewhere park them again after Play.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MatchTests : GameTest
{
    /// <summary>
    /// Looks up a vehicle by the name of its scene object.
    /// </summary>
    static VehicleControll V(string n) => Get<VehicleControll>(n);
    /// <summary>
    /// Reads a part's remaining HP from its ConnectionPoint; used with Sum to total a vehicle's HP
    /// over listBlock.
    /// </summary>
    static int HP(Component c) => c.GetComponent<ConnectionPoint>().GetBlockHP();
    /// <summary>
    /// Delivers damage through SendMessage to ApplyDamage, with ai setting damageAI on the
    /// DamageData.
    /// </summary>
    static void Hit(Component c, int d, bool ai = false) => c.SendMessage("ApplyDamage", new UIelement.DamageData { damage = d, damageAI = ai });
    /// <summary>
    /// Cosine between the forward axis and the direction to goal: 1 when facing it, 0 side-on, -1
    /// facing away, so a rise between two readings means a turn toward goal.
    /// </summary>
    static float Facing(Transform t, Vector3 goal) => Vector3.Dot(t.forward, (goal - t.position).normalized);

    // The player's vehicle is AI1's parts with the gun swapped and an optional booster at the back; the computer's are parked. Returns what the assembly printed.
    string Play(string scene = "map", string gun = "Gun", bool booster = false)
    {
        // Starts from AI1's saved layout so the player's vehicle has a known part set and known
        // totals.
        var s = JsonUtility.FromJson<SaveArrVehicle>(Resources.Load<TextAsset>("VehicleAI/AI1").text);
        // Slot 5 holds the weapon; replacing its name swaps the gun and keeps every position. It
        // shows up as listBlock[6], since listBlock has one extra leading entry.
        s.nameBlock[5] = gun;
        if (booster)
        {
            // The count and all seven position and rotation lists grow together, one entry each,
            // so the parallel lists stay the same length.
            s.totalBlock++;
            s.nameBlock.Add("Booster");
            // The booster sits at z -0.5 with rotation (0, -0.71, 0, 0.71), roughly -90 degrees of
            // yaw, which turns its right axis to the vehicle's forward; Nitro measures speed along
            // that axis.
            foreach (var (l, v) in new[] { (s.posX, 0f), (s.posY, 0f), (s.posZ, -0.5f), (s.rotX, 0f), (s.rotY, -0.71f), (s.rotZ, 0f), (s.rotW, 0.71f) }) l.Add(v);
        }
        // Written before Load so the scene is loaded with this vehicle.
        PlayerPrefs.SetString("saveVehicle0", JsonUtility.ToJson(s));
        Load(scene);
        // Lets 0.6 s run in two steps and keeps what was printed, so callers can check assembly
        // output.
        string o = Run("wait 0.1", "wait 0.5");
        // Both computer vehicles end up kinematic: AI1 60 ahead on z, AI2 far off at (200, 200).
        Park("AI1", 0, 60);
        Park("AI2", 200, 200);
        return o;
    }

    // Holds a vehicle still at (x, 1, z) facing yaw.
    static VehicleControll Park(string n, float x, float z, float yaw = 0, bool still = true)
    {
        // still becomes isKinematic, so true pins the vehicle and false leaves it free to drive on
        // from the new pose.
        var v = V(n);
        var b = v.GetComponent<Rigidbody>();
        b.isKinematic = still;
        // Clearing both velocities keeps a moving vehicle from carrying speed into its new pose.
        b.velocity = b.angularVelocity = Vector3.zero;
        v.transform.position = new Vector3(x, 1, z);
        v.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return v;
    }

    /// <summary>
    /// Steps 0.02 s at a time, at most 300 steps (6 s), and returns everything printed meanwhile;
    /// hitting the cap does not fail, so the next assert has to catch it.
    /// </summary>
    string Until(Func<bool> done)
    {
        string o = "";
        for (int i = 0; i < 300 && !done(); i++) o += Run("wait 0.02");
        return o;
    }

    [Fact] // assembling the player's vehicle and the computer's, from its file or copied from the player's
    public void AssemblesVehicles()
    {
        // Uses the grenade launcher and the booster so both the weapon swap and the added part are
        // checked.
        string o = Play("map", "GrenadeLauncher", true);
        var p = V("Player");
        var body = p.GetComponent<Rigidbody>();
        Assert.Contains("textRecovery: 5/s", o);
        Assert.Contains("ButtonNitro shown", o);
        // Mass 115 and strength 160 follow from this exact part set, so changing AI1's layout or a
        // block's stats changes them.
        Assert.Equal(115, body.mass);
        Assert.Equal(160, p.Strength);
        Assert.Equal(160, HP(p.cPCabine));
        Assert.Equal(50, p.gunEnergy);
        Assert.Equal(50, p.gunEnergyMax);
        var wheels = p.listBlock.Select(b => b.GetComponent<WheelVehicle>()).Where(w => w != null).ToList();
        Assert.Equal(4, wheels.Count);
        // Each wheel is driven by its own collider object and non-kinematic body, fixed-jointed to
        // the vehicle body, with its box collider off.
        Assert.All(wheels, w => Assert.True(!w.GetComponent<BoxCollider>().enabled && w.colliderWheel.activeSelf && !w.GetComponent<Rigidbody>().isKinematic && w.fixedJoint.connectedBody == body));
        Assert.Equal("GrenadeLauncher", Assert.Single(p.listWepon).name);
        // AI1 is built from its own file; Skip(1) drops the leading entry that precedes the parts
        // named there.
        Assert.Equal(JsonUtility.FromJson<SaveArrVehicle>(Resources.Load<TextAsset>("VehicleAI/AI1").text).nameBlock, V("AI1").listBlock.Skip(1).Select(b => b.name));
        // The mirror scene gives AI1 the player's parts, so both lists match entry for entry, and
        // strength matches too.
        Load("mirror");
        Run("wait 0.6");
        Assert.Equal(V("Player").listBlock.Select(b => b.name), V("AI1").listBlock.Select(b => b.name));
        Assert.Equal(160, V("AI1").Strength);
    }

    [Fact] // driving, braking and steering by keyboard and by the touch buttons on a phone
    public void Drives()
    {
        Play();
        // Play was called without a booster, so the nitro button stays hidden.
        Assert.False(Find("ButtonNitro").activeSelf);
        var p = V("Player");
        var t = p.transform;
        var b = p.GetComponent<Rigidbody>();
        Assert.Matches("textSpeed: [1-9][0-9]+ km", Run("axis Vertical 1", "wait 4"));
        Assert.True(b.velocity.z > 5 && t.position.z > 1);
        Run("axis Vertical -1");
        // Thirty separate 0.1 s steps let the printed speed pass through a single digit while the
        // vehicle slows, stops and reverses; one such line is enough for the match.
        Assert.Matches("textSpeed: [0-9] km", Run(Enumerable.Repeat("wait 0.1", 30).ToArray()));
        Assert.True(b.velocity.z < -5);
        Run("axis Vertical 0", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
        // Half a second of right steering turns the heading by 20 to 90 degrees.
        Assert.InRange(t.eulerAngles.y, 20, 90);
        Park("Player", 0, 0, 0, false);
        // On Android the keyboard axis is ignored, so setting Vertical to 1 leaves vertInput at 0
        // until a touch button is pressed.
        Application.platform = RuntimePlatform.Android;
        Run("axis Vertical 1", "wait 0.2");
        Assert.Equal(0, p.vertInput);
        Run("down ButtonGas", "wait 0.5");
        Assert.Equal(1, p.vertInput);
        Assert.True(b.velocity.z > 5);
        // up releases the gas button first; the brake then gives -1.
        Run("up", "down ButtonBreak");
        Assert.Equal(-1, p.vertInput);
        Run("up", "down ButtonLeft", "wait 0.5", "up");
        // A left turn brings the heading below 360, so 270 to 340 is a left turn of 20 to 90
        // degrees.
        Assert.InRange(t.eulerAngles.y, 270, 340);
    }

    [Fact] // nitro by key and by the phone's button
    public void Nitro()
    {
        Play("map", "Gun", true);
        var p = V("Player");
        var b = p.GetComponent<Rigidbody>();
        Run("key LeftControl 1", "wait 1", "key LeftControl 0");
        // listBlock.Last() is the booster added by Play; one second of nitro gives about 8.4
        // units/s along its right axis, within 0.2.
        Assert.True((b.velocity - p.listBlock.Last().right * 8.4f).magnitude < 0.2, b.velocity.ToString());
        Application.platform = RuntimePlatform.Android;
        Run("down ButtonNitro");
        // The phone's nitro button both fires the booster and holds full throttle; releasing it
        // clears both.
        Assert.True(p.rocketBooster && p.vertInput == 1);
        Run("up");
        Assert.False(p.rocketBooster || p.vertInput != 0);
    }

    /// <summary>
    /// A touch at height 300 with a horizontal delta; T(500, -50) with T(700, 50) spreads the
    /// fingers by 100 and zooms in, the reverse pair zooms out.
    /// </summary>
    static Touch T(float x, float dx) => new Touch { position = new Vector2(x, 300), deltaPosition = new Vector2(dx, 0) };

    [Fact] // the camera orbit: joystick, wheel and pinch zoom, following the heading
    public void CameraOrbits()
    {
        Play();
        Transform yaw = Find("Pivot").transform, pitch = Find("PivotCam").transform, cam = Find("Main Camera").transform;
        // Dragging 40 px right on the joystick turns the yaw pivot by 1 to 30 degrees.
        Run("mouse 600 300", "down RotationJoystick", "mouse 640 300");
        Assert.InRange(yaw.localEulerAngles.y, 1, 30);
        Run("mouse 640 1300", "wait 0.1");
        // Overshooting drags clamp pitch: 330 (that is, -30) one way and 30 the other.
        Assert.Equal(330, pitch.localEulerAngles.x, 1);
        Run("mouse 640 -700", "wait 0.1", "up");
        Assert.Equal(30, pitch.localEulerAngles.x, 1);
        Park("Player", 0, 0, 90, false);
        Run("axis Vertical 1", "wait 1", "axis Vertical 0");
        // While driving, the yaw pivot follows the vehicle's heading of 90.
        Assert.InRange(yaw.localEulerAngles.y, 89, 91);
        Run("axis Mouse ScrollWheel 1", "wait 1.5");
        // Zoom is clamped to local z between -2 and -10; 1.5 s at full scroll or pinch reaches
        // either end.
        Assert.InRange(cam.localPosition.z, -2.01f, -2);
        Run("axis Mouse ScrollWheel -1", "wait 1.5");
        Assert.InRange(cam.localPosition.z, -10, -9.99f);
        Input.SetTouches(T(500, -50), T(700, 50));
        Run("wait 1.5");
        Assert.InRange(cam.localPosition.z, -2.01f, -2);
        Input.SetTouches(T(500, 50), T(700, -50));
        Run("wait 1.5");
        Assert.InRange(cam.localPosition.z, -10, -9.99f);
        // A press while another finger is down turns nothing; the next one-finger press turns again.
        Run("down RotationJoystick", "mouse 640 300", "up");
        Input.SetTouches(T(500, 0));
        float turned = yaw.localEulerAngles.y;
        Run("mouse 600 300", "down RotationJoystick", "mouse 640 300", "up");
        Assert.InRange(yaw.localEulerAngles.y, turned + 1, turned + 30);
    }

    [Fact] // targeting with the aim mark and shooting
    public void AimsAndShoots()
    {
        Play();
        var a = Park("AI1", 0, 20);
        var p = V("Player");
        var aim = Find("AimImage").transform;
        int hp = a.listBlock.Sum(HP);
        // Waits for the first shot, seen as energy dropping below the full 50.
        string o = Until(() => p.gunEnergy < 50);
        Assert.Same(a.transform, p.listWepon[0].tempTarget);
        Assert.Contains("DamageText: 10", o);
        Assert.Equal(hp - 10, a.listBlock.Sum(HP));
        // One shot of the default Gun deals 10 and costs 2 energy, leaving 48.
        Assert.InRange(p.gunEnergy, 47.99f, 48.01f);
        Run("wait 0.02");
        Vector3 s = Camera.main.WorldToScreenPoint(a.transform.position);
        // One more frame later, the aim mark sits within a pixel of the target's screen point.
        Assert.True(((Vector2)aim.position - (Vector2)s).magnitude < 1);
    }

    [Fact] // the match choice: in a derby a computer vehicle shoots the other one too, on the map only the player
    public void DerbyComputersFightEachOther()
    {
        foreach (string scene in new[] { "map", "derby" })
        {
            // Block in the weapon slot leaves the player unarmed, so HP lost by AI2, parked 20
            // ahead of AI1, comes from AI1.
            Play(scene, "Block");
            var b = Park("AI2", 0, 80);
            int hp = b.listBlock.Sum(HP);
            Run("wait 2");
            Assert.Equal(scene == "derby", b.listBlock.Sum(HP) < hp);
        }
    }

    [Fact] // the aiming cone: only a target ahead within range is taken, and one behind is dropped
    public void TargetsOnlyAheadInRange()
    {
        Play();
        // Off to the side at (15, 20), inside range but outside the cone, so nothing is shot.
        var a = Park("AI1", 15, 20);
        var gun = V("Player").listWepon[0];
        Assert.DoesNotContain("DamageText", Run("wait 2"));
        Park("AI1", 0, 120);
        Assert.DoesNotContain("DamageText", Run("wait 0.1"));
        // With no target the aim mark is moved off-screen to (-100, -100).
        Assert.Equal(new Vector2(-100, -100), (Vector2)Find("AimImage").transform.position);
        Park("AI1", 0, 30);
        Run("wait 0.1");
        Assert.Same(a.transform, gun.tempTarget);
        Park("AI1", 0, -30);
        Run("wait 0.1");
        // A target that moves behind is dropped, not just left unshot.
        Assert.Null(gun.tempTarget);
    }

    [Fact] // part damage and detachment, and which hits count for the reward
    public void DamagesAndDetachesParts()
    {
        Play("map", "Block");
        var a = V("AI1");
        var blk = a.listBlock[1];
        Hit(blk, 60);
        Hit(blk, 30, true);
        // 60 + 30 leaves 10 of the part's 100 HP, and it stays attached.
        Assert.Equal(10, HP(blk));
        Assert.Same(a.transform, blk.parent);
        Hit(blk, 50);
        // Falling below zero detaches the part as a free physics body on layer 0 with its own
        // renderer on.
        Assert.True(blk.parent == null && blk.gameObject.layer == 0 && blk.GetComponent<MeshRenderer>().enabled && !blk.GetComponent<Rigidbody>().isKinematic);
        Hit(blk, 50);
        // After detaching, hits stop counting: 10 - 50 = -40, and the second 50 changes nothing.
        Assert.Equal(-40, HP(blk));
        var p = V("Player");
        // A part that goes while the mass is rechecked is left out, and the rest still count.
        Hit(p.listBlock[2], 1000);
        Run("wait 0.2");
        Object.Destroy(p.listBlock[^1].gameObject);
        Run("wait 0.4");
        // Mass equals the sum of blockMass over the parts still listed.
        Assert.Equal(p.listBlock.Sum(b => b.GetComponent<ConnectionPoint>().blockMass), p.GetComponent<Rigidbody>().mass);
        Hit(p.listBlock[1], 20);
        Hit(p.cPCabine, 1000, true);
        // Destroying the player's cabin ends the match and prints the reward from the counted
        // hits.
        Assert.Contains("Reward: 110$", Run("wait 0.1"));
    }

    [Fact] // a vehicle's destruction
    public void DestroysVehicle()
    {
        Play();
        var a = V("AI1");
        // Strength - 1 leaves the cabin one short of destruction.
        Hit(a.cPCabine, a.Strength - 1);
        Assert.False(a.destroyed);
        Hit(a.cPCabine, 1);
        Assert.Contains("HPBar1 hidden", Run("wait 0.1"));
        Assert.True(a.destroyed);
        // Destruction detaches every part with HP at or below zero.
        Assert.All(a.listBlock, b => Assert.True(b.parent == null && HP(b) <= 0));
        Run("wait 0.8");
        Assert.True(a);
        Run("wait 0.2");
        // The wreck is removed between 0.9 and 1.1 s after the final hit.
        Assert.False(a);
    }

    [Fact] // the computer's driving home and at its target (turning back once past it), its HP bar and respawn
    public void ComputerDrivesAndRespawns()
    {
        Play("map", "Block");
        // Freed at (40, 60) facing +z, AI1 drives at full throttle and turns toward (0, 1, 60)
        // within 0.5 s.
        var a = Park("AI1", 40, 60, 0, false);
        var t = a.transform;
        float f = Facing(t, new Vector3(0, 1, 60));
        Run("wait 0.5");
        Assert.True(a.vertInput == 1 && Facing(t, new Vector3(0, 1, 60)) > f + 0.2f);
        Run("wait 1.5");
        Park("AI1", 20, 60, 180, false);
        // After the ai-flagged hit, AI1 turns toward the point (0, 1, 0).
        Hit(a.cPCabine, 1, true);
        f = Facing(t, Vector3.up);
        Run("wait 0.3");
        Assert.True(a.vertInput == 1 && Facing(t, Vector3.up) > f + 0.02f);
        // Parked past that point and moving away at 20 units/s, AI1 turns back within 4 s, ending
        // nearly facing it and not beyond z -25.
        Park("AI1", 3, -20, 180, false).GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -20);
        Run("wait 4");
        Assert.True(Facing(t, Vector3.up) > 0.9f && t.position.z > -25);
        Park("AI1", 0, 170, 180);
        Assert.Contains("HPBar1 hidden", Run("wait 0.1"));
        Park("AI1", 0, 50, 180);
        Hit(a.cPCabine, 46, true);
        Assert.Contains("HPBar1 shown", Run("wait 0.1"));
        // The cabin's 147 HP, less the earlier 1 and now 46, leaves 100, so the bar fills 100/147.
        Assert.Equal(100f / 147, Get<Image>("HPFill1").fillAmount, 3);
        t.rotation = Quaternion.Euler(0, 0, 180);
        // Upside down for 4.9 s is not yet enough; by 5.1 s it is upright at height 1 or more.
        Run("wait 4.9");
        Assert.True(t.up.y < 0);
        Run("wait 0.2");
        Assert.True(t.up.y > 0.999f && t.position.y >= 1);
        // Below the map it is put back up within one 0.02 s step.
        t.position = new Vector3(0, -30, 50);
        Run("wait 0.02");
        Assert.True(t.position.y >= 1);
    }

    [Fact] // the respawn button
    public void RespawnButton()
    {
        Play();
        var t = V("Player").transform;
        t.rotation = Quaternion.Euler(30, 90, 150);
        // RespVehicle sets the vehicle upright and hides the button, which returns between 4.9 and
        // 5.1 s later; falling under the map hides it again while respawning.
        Assert.Contains("ButtonVehicleResp hidden", Run("call Player RespVehicle true"));
        Assert.True(t.up.y > 0.999f && t.position.y >= 1);
        Assert.DoesNotContain("ButtonVehicleResp", Run("wait 4.9"));
        Assert.Contains("ButtonVehicleResp shown", Run("wait 0.2"));
        t.position = new Vector3(0, -30, 0);
        Assert.Contains("ButtonVehicleResp hidden", Run("wait 0.02"));
        Assert.True(t.position.y >= 1);
    }

    [Fact] // the flight record
    public void FlightRecord()
    {
        Play();
        var b = V("Player").GetComponent<Rigidbody>();
        b.velocity = Vector3.up * 7;
        // Under 2.9 s airborne shows nothing; at 3 s the panel shows and 3 s and 3 m are saved as
        // the records.
        Assert.DoesNotContain("PanelFly", Run("wait 2.9"));
        string o = Run("wait 0.2");
        Assert.Contains("PanelFly shown", o);
        Assert.Contains("textFly: Fly: 3s | 3m", o);
        Assert.Contains("textRecordFly: Fly: 3s | 3m", o);
        Assert.Equal(3, PlayerPrefs.GetFloat("timeFly"));
        Assert.Equal(3, PlayerPrefs.GetFloat("heightFly"));
        b.velocity = Vector3.zero;
        // Stopping the body ends the flight and hides the panel.
        Assert.Contains("PanelFly hidden", Run("wait 0.1"));
    }

    [Fact] // grenades: thrown at the target, exploding on the ground, the explosion and its removal
    public void ThrowsGrenades()
    {
        Play("map", "GrenadeLauncher");
        var a = Park("AI1", 0, 20);
        var p = V("Player");
        int hp = a.listBlock.Sum(HP), mine = p.listBlock.Sum(HP);
        // Waits for the first grenade, then for its explosion, which happens at ground height and
        // damages the target by 10 to 15 but not the thrower.
        Until(() => Object.FindObjectsOfType<Grenage>().Length > 0);
        var g = Object.FindObjectsOfType<Grenage>()[0];
        string o = Until(() => g.explosion.activeSelf);
        Assert.Contains("sound explode", o);
        Assert.Matches("DamageText: 1[0-5]", o);
        Assert.InRange(g.transform.position.y, -0.01f, 0.01f);
        Assert.True(a.listBlock.Sum(HP) < hp);
        Assert.Equal(mine, p.listBlock.Sum(HP));
        Run("wait 0.96");
        Assert.True(g.explosion.activeSelf);
        Run("wait 0.06");
        // The explosion effect stays up for about a second and goes; the grenade object is removed
        // within a further second.
        Assert.False(g.explosion.activeSelf);
        Assert.True(g);
        Run("wait 1");
        Assert.False(g);
    }

    [Fact] // a grenade in the air explodes after 4 s; each part takes the damage less its own distance
    public void GrenadeTimerAndFalloff()
    {
        Play();
        var a = Park("AI1", 100, 100);
        Transform blk = a.listBlock[1], gun = a.listBlock[6];
        // blk sits 3.5 from the grenade and gun 4.5, both at its height; the cabin stays far off
        // at the parked spot.
        blk.position = new Vector3(3.5f, 10, -40);
        gun.position = new Vector3(0, 10, -35.5f);
        var g = ((GameObject)Object.Instantiate(Resources.Load("Grenade"), new Vector3(0, 10, -40), Quaternion.identity)).GetComponent<Grenage>();
        g.gunVehicle = gun.GetComponent<GunVehicle>();
        g.damageGrenage = 10;
        // No ground hit, so the grenade goes off on its timer, between 3.9 and 4.1 s.
        Assert.DoesNotContain("explode", Run("wait 3.9"));
        string o = Run("wait 0.2");
        Assert.Contains("DamageText: 7", o);
        Assert.Contains("DamageText: 6", o);
        // With damage 10, blk at 3.5 takes 7 (93 left) and gun at 4.5 takes 6; the far cabin keeps
        // 147.
        Assert.Equal(93, HP(blk));
        Assert.Equal(44, HP(gun));
        Assert.Equal(147, HP(a.cPCabine));
        // The blast pushes a vehicle's body once, not once for each of its parts in range.
        var body = Park("Player", 0, 0, 0, false).GetComponent<Rigidbody>();
        g = ((GameObject)Object.Instantiate(Resources.Load("Grenade"), new Vector3(0, 0.5f, -4), Quaternion.identity)).GetComponent<Grenage>();
        g.gunVehicle = gun.GetComponent<GunVehicle>();
        Run("wait 0.02");
        // (1 - d / 15) / 4 is one push, with d the body-to-grenade distance; a push per part in
        // range would make the speed larger.
        Assert.Equal((1 - Vector3.Distance(body.position, g.transform.position) / 15) / 4, body.velocity.magnitude, 3);
    }

    [Fact] // the reward and the return to the garage
    public void RewardsAndReturnsToGarage()
    {
        Play();
        var a = V("AI1");
        int money = PlayerPrefs.GetInt("money");
        Hit(a.listBlock[1], 30);
        Hit(a.cPCabine, a.Strength);
        Hit(V("AI2").cPCabine, 500, true);
        Run("wait 0.1");
        Hit(V("Player").cPCabine, 1000, true);
        // 277 is paid once the player's cabin goes and is added to the saved money.
        Assert.Contains("Reward: 277$", Run("wait 0.1"));
        Assert.Equal(money + 277, PlayerPrefs.GetInt("money"));
        Assert.DoesNotContain("scene garage", Run("wait 2.8"));
        // The garage scene loads between 2.8 and 3.0 s after the reward step.
        Assert.Contains("scene garage", Run("wait 0.2"));
    }

    [Fact] // the mesh combiner
    public void CombinesMeshes()
    {
        Play();
        var p = V("Player");
        var f = p.meshCombiner.GetComponent<MeshFilter>();
        // This part set combines to 14 vertices with 3 x 1.5 x 2 bounds, and every part's renderer
        // is off while the combined mesh draws them.
        Assert.Equal(14, f.mesh.vertices.Length);
        Assert.True(f.mesh.bounds.size == new Vector3(3, 1.5f, 2));
        Assert.All(p.listBlock, b => Assert.False(b.GetComponent<MeshRenderer>().enabled));
        var blk = p.listBlock[1];
        Hit(blk, 100, true);
        Run("wait 0.6");
        Assert.True(blk.GetComponent<MeshRenderer>().enabled);
        // A detached part shows its own renderer again and the combined mesh is rebuilt without
        // it, down to 12 vertices.
        Assert.Equal(12, f.mesh.vertices.Length);
    }
}
