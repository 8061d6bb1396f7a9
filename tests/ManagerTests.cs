/*
 * Boots the game and checks ViewManager loading, unloading, hiding and canvas errors,
 * SettingsManager values that follow the session difficulty, and the waypoint gizmos it draws.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Xunit;

public class ManagerTests : GameTest
{
    [Fact]
    public void ViewManagerLoadsUnloadsAndHidesViews()
    {
        Boot();
        List<BaseView> loaded = new List<BaseView>(), unloaded = new List<BaseView>();
        ViewManager.instance.onViewLoaded += loaded.Add;
        ViewManager.instance.onViewUnloaded += unloaded.Add;
        // The first load has a null callback, and two more go through the waiting helper.
        // TitleMenuView is already up after boot, so it is refused with an error and raises no
        // onViewLoaded, leaving exactly two loaded events.
        ViewManager.instance.LoadViews(null, "MidCanvas", typeof(CongressCutsceneView));
        LoadViews(typeof(IntermissionView), typeof(TitleMenuView));
        Assert.Contains("Error: TitleMenuView is already already loaded!", logs);
        IntermissionView view = ViewManager.instance.GetView<IntermissionView>();
        Assert.Equal(new BaseView[] { ViewManager.instance.GetView<CongressCutsceneView>(), view }, loaded);
        // A newly loaded view starts hidden and MidCanvas has no world camera; nine views are
        // loaded in all at this point.
        Assert.False(view.gameObject.activeSelf);
        Assert.Null(Util.FindChildRecursively(ViewManager.instance.transform, "MidCanvas").GetComponent<Canvas>().worldCamera);
        Assert.Equal(9, ViewManager.instance.GetAllViews().Length);

        view.Show();
        ViewManager.instance.HideAllViews();
        Assert.False(Shown<IntermissionView>());
        Assert.False(Shown<TitleMenuView>());

        // Unloading a view that was never loaded logs an error and raises nothing. The unloaded
        // view leaves the lookup at once, but its object is destroyed only by the next frame,
        // after which Unity's == reports null.
        ViewManager.instance.UnloadViews(typeof(IntermissionView), typeof(AideView));
        Assert.Contains("Error: AideView is not loaded!", logs);
        Assert.Equal(new BaseView[] { view }, unloaded);
        Assert.Null(ViewManager.instance.GetView<IntermissionView>());
        Frames(1);
        Assert.True(view == null);
    }

    [Fact]
    public void ViewManagerRefusesUnknownCanvas()
    {
        Boot();
        bool done = false;
        // With an unknown canvas the callback never fires, so it cannot be awaited; a few frames
        // confirm the error and that nothing was registered.
        ViewManager.instance.LoadViews(() => done = true, "BackCanvas", typeof(AideView));
        Frames(5);
        Assert.False(done);
        Assert.Contains("Error: Canvas 'BackCanvas' not found!", logs);
        Assert.Null(ViewManager.instance.GetView<AideView>());
    }

    [Fact]
    public void SettingsFollowSessionDifficulty()
    {
        Boot();
        Assert.Equal(50, SettingsManager.instance.settings.generalSettings.startApprovalRating);
        // The setting follows the current difficulty with no reload: 50 by default, 40 once Hard
        // is set.
        Game.instance.session.difficulty = Session.Difficulty.Hard;
        Assert.Equal(40, SettingsManager.instance.settings.generalSettings.startApprovalRating);
    }

    [Fact]
    public void SettingsDrawSphereAtEachWaypoint()
    {
        Boot();
        // Cleared so only the spheres from this call are compared: one red sphere of radius 0.3
        // per WaypointCreator, in creation order.
        Gizmos.wireSpheres.Clear();
        new GameObject("w1").AddComponent<WaypointCreator>().transform.position = new Vector3(1, 2, 3);
        new GameObject("w2").AddComponent<WaypointCreator>();
        SettingsManager.instance.settings.SendMessage("OnDrawGizmosSelected");
        Assert.Equal(new[] { (new Vector3(1, 2, 3), 0.3f, Color.red), (Vector3.zero, 0.3f, Color.red) }, Gizmos.wireSpheres);
    }
}
