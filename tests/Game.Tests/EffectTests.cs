/*
 * Checks how EffectManager.playEffect places, parents, reuses and releases effects for the local
 * role and for a monster. Enter boots the engine once and ticks it until the role has an avatar.
 * Arrived then polls the private avatar field of BaseEffect, because the model only appears after
 * later engine ticks. Each test reads the positions, parents and active flags of that model after
 * playEffect or play, so the model must have arrived before its transform is checked.
 */
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Xunit;

// Effect rows in res/config/effect.lua; thunder has no Animator, jingxiang (hang 2) has one; time 30 = 1 s.
[Collection("engine")]
public class EffectTests
{
    /// <summary>
    /// Static and taken once, so every test in the class shares the same manager and whatever
    /// effects it already holds.
    /// </summary>
    static EffectManager em = EffectManager.getInstance();

    static RolePlayer Enter()
    {
        TestHost.Boot();
        // Player data is disposed first so that enterGame starts from empty data rather than from
        // what an earlier test left behind.
        PlayerData.getInstance().dispose();
        NoServerUtil.enterGame();
        RolePlayer r = null;
        // The lambda assigns r as a side effect, so the player it found is the one returned. It
        // waits until the role is registered under GlobalVar.roleId and also has an avatar.
        Assert.True(TestHost.Run(() => (r = ThingUtil.instance.getThingById(GlobalVar.roleId) as RolePlayer) != null && r.avatar != null));
        return r;
    }

    /// <summary>
    /// Reads BaseEffect's non-public avatar field by reflection. It is null while the model is not
    /// yet loaded and again after the effect's lifetime has released it.
    /// </summary>
    static GameObject Av(BaseEffect e) => (GameObject)typeof(BaseEffect).GetField("avatar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(e);

    static GameObject Arrived(BaseEffect e)
    {
        // Fails the test if the model has not appeared within Run's default of 5 seconds.
        Assert.True(TestHost.Run(() => Av(e) != null));
        return Av(e);
    }

    /// <summary>
    /// Compares within 0.01 and prints the actual vector when it fails. It is also used for Euler
    /// angles, where 0 and 360 would not count as near.
    /// </summary>
    static void Near(Vector3 v, float x, float y, float z) => Assert.True(Vector3.Distance(v, new Vector3(x, y, z)) < 0.01f, v.x + "," + v.y + "," + v.z);

    /// <summary>
    /// w defaults to 1. Callers pass a quaternion's four parts as x, y, z, w when an effect takes a
    /// rotation.
    /// </summary>
    static VecData V(float x, float y, float z, float w = 1) => new VecData(x, y, z, w);

    [Fact]
    public void PlaysPlacedByHangAndDirectionThenGoesBackToThePoolAndIsReused()
    {
        RolePlayer r = Enter();
        // The role faces 30 here. Thunder still ends at rotation 0, while thunder_face ends at 60.
        r.direction = 30;
        BaseEffect th = em.playEffect("thunder", r, r, V(100, 0, 200), null, V(2, 2, 2));
        GameObject a = Arrived(th);
        Assert.Equal(ContainerUtil.getConainer("Thing").transform, a.transform.parent);
        // The effect position 100,0,200 is expected at local 1,0,2 in the Thing container, so
        // positions are divided by 100.
        Near(a.transform.localPosition, 1, 0, 2);
        Near(a.transform.localScale, 2, 2, 2);
        Near(a.transform.rotation.eulerAngles, 0, 0, 0);
        th.play(r, r, V(300, 0, 0)); // a replay moves the model it has
        Assert.Same(a, Av(th));
        // The replay point 300 maps to 3 by the same factor of 100.
        Near(a.transform.localPosition, 3, 0, 0);
        BaseEffect face = em.playEffect("thunder_face", r, r, V(0, 0, 0));
        GameObject fa = Arrived(face);
        // The clock starts only after the model has arrived, so the 0.9 to 1.2 s window below
        // allows for tick granularity.
        float t = Time.time;
        Near(fa.transform.rotation.eulerAngles, 0, 60, 0);
        // The quaternion (0, 0.7071, 0, 0.7071) is a 90 degree turn about y, so this rotation is
        // read as a quaternion. thunder_root below takes 0,45,0 as Euler angles.
        Near(Arrived(em.playEffect("thunder_rot", r, r, V(0, 0, 0), V(0, 0.7071f, 0, 0.7071f))).transform.rotation.eulerAngles, 0, 90, 0);
        GameObject onRoot = Arrived(em.playEffect("thunder_root", r, r, V(0, 0, 0), V(0, 45, 0)));
        // thunder_root hangs on the role's root transform instead of the shared Thing container.
        Assert.Equal(r.root.transform, onRoot.transform.parent);
        Near(onRoot.transform.rotation.eulerAngles, 0, 45, 0);
        Assert.Equal(r.avatar.transform, Arrived(em.playEffect("jingxiang", r, r, V(0, 0, 0))).transform.parent);
        // Waits until thunder_face's lifetime is over and its avatar field has been cleared.
        Assert.True(TestHost.Run(() => Av(face) == null));
        Assert.InRange(Time.time - t, 0.9f, 1.2f);
        // The released model is deactivated rather than destroyed, so fa still refers to a live
        // object.
        Assert.False(fa.activeSelf);
        // Playing the same id again returns the same BaseEffect object.
        Assert.Same(face, em.playEffect("thunder_face", r, r, V(0, 0, 0)));
    }

    [Fact]
    public void ChildrenAreSwitchedOnOnlyWithoutAnAnimator()
    {
        RolePlayer r = Enter();
        BaseEffect th = em.playEffect("thunder", r, r, V(0, 0, 0)), jx = em.playEffect("jingxiang", r, r, V(0, 0, 0));
        Transform f1 = Arrived(th).transform.Find("fx"), f2 = Arrived(jx).transform.Find("fx");
        // Both models have an fx child. Switching both off and replaying shows that play
        // reactivates children only for the row without an Animator.
        f1.gameObject.SetActive(false);
        f2.gameObject.SetActive(false);
        th.play(r, r, V(0, 0, 0));
        jx.play(r, r, V(0, 0, 0));
        Assert.True(f1.gameObject.activeSelf);
        Assert.False(f2.gameObject.activeSelf);
    }

    [Fact]
    public void OverTheLimitOrWithoutAnOwnerRootItIsDisposableAtOnce()
    {
        RolePlayer r = Enter();
        // Two plays of once in a row. The second is disposable straight away, before it has any
        // model.
        BaseEffect one = em.playEffect("once", r, r, V(0, 0, 0)), two = em.playEffect("once", r, r, V(0, 0, 0));
        Arrived(one);
        Assert.True(two.canDispose());
        // After removeThing, the removed AnimalPlayer is still passed as the owner, so
        // thunder_root has no root to hang on.
        AnimalPlayer m = (AnimalPlayer)ThingUtil.instance.getThingById(20002);
        ThingUtil.instance.removeThing(20002);
        BaseEffect none = em.playEffect("thunder_root", m, m, V(0, 0, 0));
        // The condition is always false, so Run simply ticks the engine for 0.2 s.
        TestHost.Run(() => false, 0.2f);
        Assert.Null(Av(none));
        Assert.True(none.canDispose());
    }

    [Fact]
    public void AnAttachedEffectGoesWithItsOwner()
    {
        Enter();
        ThingPlayer m = ThingUtil.instance.getThingById(20002);
        // The monster's avatar must exist before any effect can attach to it.
        Assert.True(TestHost.Run(() => m.avatar != null));
        BaseEffect jx = em.playEffect("jingxiang", m, m, V(0, 0, 0)), th = em.playEffect("thunder", m, m, V(0, 0, 0));
        Arrived(jx);
        Arrived(th);
        // Removing the owner takes jingxiang, which hangs on the owner's avatar, with it. Thunder
        // sits in the Thing container and stays.
        ThingUtil.instance.removeThing(20002);
        Assert.Null(Av(jx));
        Assert.NotNull(Av(th));
    }

    [Fact]
    public void ALuaEffectDrivesItsTable()
    {
        RolePlayer r = Enter();
        // The FlashEffect table is fetched before play. The test then checks that playing writes
        // eid and avatar into it and that its frames counter stops once the effect ends.
        LuaTable lt = LuaManager.getInstance().getTable("FlashEffect");
        BaseEffect e = em.playEffect("flash", r, r, V(0, 0, 0));
        Assert.IsType<LuaEffect>(e);
        Assert.Equal("flash", lt["eid"]);
        GameObject a = Arrived(e);
        Assert.Same(a, lt["avatar"]);
        Assert.Equal(r.root.transform, a.transform.parent);
        Assert.True(TestHost.Run(() => Av(e) == null));
        object n = lt["frames"];
        // Lua numbers come back as double. A count above 20 shows the table kept counting while
        // the effect ran.
        Assert.True((double)n > 20);
        TestHost.Run(() => false, 0.2f);
        // After a further 0.2 s the count is unchanged, so nothing drives the table once the model
        // has been released.
        Assert.Equal(n, lt["frames"]);
    }

    [Fact]
    public void MirrorMapAndThunderPlayOnThePlayer()
    {
        RolePlayer r = Enter();
        // Toggles the mirror map by message. The role's avatar should then gain a child named
        // jingxiang.
        MsgUtil.callFunc("ENTER_OR_EXIT_MIRROR_MAP");
        r.onPlayThunderStrikeEffect();
        Assert.True(TestHost.Run(() => r.avatar.transform.Find("jingxiang") != null));
        Transform thing = ContainerUtil.getConainer("Thing").transform;
        // The strike returns no effect handle, so the test scans the Thing container for an active
        // thunder model at the role's currentShowPoint.
        Assert.True(TestHost.Run(() =>
        {
            for (int i = 0; i < thing.childCount; i++)
            {
                GameObject c = thing.GetChild(i).gameObject;
                if (c.name == "thunder" && c.activeSelf && Vector3.Distance(c.transform.position, r.currentShowPoint) < 0.01f) return true;
            }
            return false;
        }));
    }
}
