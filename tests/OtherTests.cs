/*
 * Checks pieces that work outside a match: the consent panel's flow, the frame-time counter,
 * damage popups, timed removal, target registration, the joystick's movement mode and the ads
 * client call. Each test drives them through Run commands, then reads printed output, object state
 * or PlayerPrefs.
 */
using System.Linq;
using Object = UnityEngine.Object;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OtherTests : GameTest
{
    // The privacy and ads consent panel.
    [Fact]
    public void ConsentPanelAsksForAdsThenDataThenCloses()
    {
        Assert.Contains("PanelPrivacyPolicy shown", Run("wait 0.1"));
        Assert.True(Find("FormAds").activeSelf);
        // Answer 2 keeps the ads form up; answer 1 moves to the data form, where 0 goes back and 1
        // after an ads answer closes the panel.
        Assert.DoesNotContain("FormAds hidden", Run("call GDPR GDPRAds 2"));
        string shown = Run("call GDPR GDPRAds 1");
        Assert.Contains("FormAds hidden", shown);
        Assert.Contains("FormGDPR shown", shown);
        Assert.Contains("FormAds shown", Run("call GDPR ButtonGDPR 0"));
        Assert.Contains("PanelPrivacyPolicy hidden", Run("call GDPR GDPRAds 1", "call GDPR ButtonGDPR 1"));
        Assert.Contains("PanelPrivacyPolicy shown", Run("call GDPR EnablePanel"));
        PlayerPrefs.SetInt("acceptedAds", 2);
        // With acceptedAds already 2, reopening hides the back button and leaves the stored answer
        // as is.
        Assert.Contains("ButtonBack hidden", Run("wait 0.02", "call GDPR EnablePanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("acceptedAds"));
    }

    [Fact]
    public void FpsCounterShowsSmoothedFrameTime()
    {
        Run("wait 2");
        // Two seconds lets the smoothing settle; 20 ms a frame reads as 50 fps.
        Assert.Equal("20.0 ms (50 fps)", Text("textFPS"));
    }

    // The damage popup lives as long as its animation clip.
    [Fact]
    public void DamagePopupShowsDamageAndGoes()
    {
        // Called on the prefab asset; the popup is gone by 1.1 s.
        Resources.Load<GunVehicle>("Blocks/Gun").PopUpText(12, Vector3.zero);
        Assert.Contains("DamageText: 12", Run("wait 0.5"));
        Run("wait 0.6");
        Assert.Empty(Object.FindObjectsOfType<FloatingText>());
    }

    [Fact]
    public void DestObjDestroysItsObjectAfterTheTimer()
    {
        GameObject smoke = new GameObject("Smoke");
        smoke.AddComponent<Dest_obj>().timer_dest = 0.5f;
        Run("wait 0.4");
        Assert.True(smoke);
        Run("wait 0.2");
        Assert.False(smoke);
    }

    [Fact]
    public void AddPlayerAimRegistersVehiclesAsTargetsAfterADelay()
    {
        Load("map");
        // Registration comes between 0.9 and 2.1 s after load and includes the player as well as
        // both computers.
        Run("wait 0.9");
        Assert.Empty(TargetsHelper.GetTarget());
        Run("wait 1.2");
        Assert.Equal(new[] { "AI1", "AI2", "Player" }, TargetsHelper.GetTarget().Select(t => t.name).OrderBy(n => n));
    }

    // No scene uses the joystick's movement mode.
    [Fact]
    public void MovementJoystickGivesTheDirectionInItsRing()
    {
        GameObject ring = new GameObject("Ring", typeof(RectTransform));
        ring.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        ring.transform.position = new Vector3(100, 100, 0);
        VirtualJoystick stick = ring.AddComponent<VirtualJoystick>();
        stick.ImageRadiusMovePoint = ring.AddComponent<Image>();
        stick.ImageMovePoint = new GameObject("Knob", typeof(RectTransform)).AddComponent<Image>();
        Run("mouse 250 200", "down Ring");
        Assert.Equal(new Vector3(0.5f, 0, 0), stick.InputDirection);
        // The knob's offset is 80 times the direction, so 0.5 puts it at 40.
        Assert.Equal(new Vector2(40, 0), stick.ImageMovePoint.rectTransform.anchoredPosition);
        Run("mouse 300 300");
        // Pressing farther out clamps the direction to length 1; releasing resets both.
        Assert.Equal(1f, stick.InputDirection.magnitude, 3);
        Run("up");
        Assert.Equal(Vector3.zero, stick.InputDirection);
        Assert.Equal(Vector2.zero, stick.ImageMovePoint.rectTransform.anchoredPosition);
    }

    // No scene calls MobileAds.Initialize.
    [Fact]
    public void MobileAdsInitializeReachesTheClient()
    {
        MobileAds.Initialize("app-1");
        // The app id passed to Initialize reaches the client, which prints it.
        Assert.Contains("ads initialized app-1", Run());
    }
}
