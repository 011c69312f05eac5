/*
 * Checks two NGUI textures. The first is a hit test that ignores pixels that are not opaque. The
 * second is the mission road, whose UV rectangle scrolls only while a mission is in progress.
 */
using UnityEngine;
using Xunit;

public class UiTests
{
    [Fact]
    public void AlphaHitTestHitsOnlyOpaquePixels()
    {
        if (Fresh.Isolate(this)) return;
        var texture = new Texture2D(2, 1);
        texture.SetPixel(0, 0, new Color(1, 1, 1, 1));
        var go = new GameObject("Hit");
        // The object stays inactive while its texture, size and hit test are set. It is then
        // activated and one frame is stepped before any hit check.
        go.SetActive(false);
        go.transform.localPosition = new Vector3(100, 0, 0);
        var widget = go.AddComponent<UITexture>();
        widget.mainTexture = texture;
        widget.SetDimensions(200, 100);
        go.AddComponent<UIHitAlphaTest>();
        go.SetActive(true);
        Engine.Step(Host.FRAME);
        // The 200-wide widget is centred at x 100. So x 50 falls on the left texel, which is
        // opaque, x 150 on the right texel, which was not set, and x -50 outside the widget.
        Assert.True(widget.hitCheck(new Vector3(50, 20, 0)));
        Assert.False(widget.hitCheck(new Vector3(150, -20, 0)));
        Assert.False(widget.hitCheck(new Vector3(-50, 20, 0)));
    }

    [Fact]
    public void MissionRoadScrollsWhileAMissionRuns()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start();
        var road = HUD.Instance().missionWindow.transform.Find("MissionInProgress/MissionInProgressPanel/Road").GetComponent<UITexture>();
        Host.Run("click HUD OnMissionsWindow");
        Host.Run("click MissionsWindow StartMission1");
        Host.Run("wait 2");
        var from = road.uvRect;
        Host.Run("wait 1");
        // The road moves about 0.5 per second in both x and y.
        Assert.InRange(road.uvRect.x - from.x, 0.45f, 0.55f);
        Assert.InRange(road.uvRect.y - from.y, 0.45f, 0.55f);
        // Setting the start seven hours back ends mission 1, after which the road stops moving.
        Account.MissionStartDate = System.DateTime.Now.AddHours(-7);
        Host.Run("wait 0.1");
        from = road.uvRect;
        Host.Run("wait 1");
        Assert.Equal(from.x, road.uvRect.x);
    }
}
