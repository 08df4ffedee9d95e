/*
 * Drives FightControl.useSkill for the local role and checks the PLAYER_ATTACK messages it sends,
 * along with movement, facing, targets and refusals. Enter resets the player data, collect id and
 * selection, enters the game, waits for the role and monster 20001, and places the role at
 * 1200,0,500. Cast waits until the previous action is over, selects the target, fires the skill
 * and returns the single AttackVO sent, or null when nothing went out. On keeps one list of
 * payloads per event name in the static got dictionary. It registers a listener only the first
 * time a name is seen and clears the list on every call, so only messages after the latest On call
 * are counted.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The local player fights on map 10102 from 1200,0,500 (area 1: x 0..2000 by z 0..1000 plus x 0..1000 by
// z 1000..2000; a safe circle r 300 round 500,500). Skills (res/config/skill.lua): 1001 base attack 3 steps,
// 1002 rush, 1003 self, 1004 area round the caster, 1005 noTarget, 1006 rage, 1007 jump, 1008 fan, 1009 line.
[Collection("engine")]
public class FightTests
{
    /// <summary>
    /// Shared by all tests. The listeners stay registered, so lists are only ever cleared and never
    /// replaced.
    /// </summary>
    static Dictionary<string, List<object>> got = new Dictionary<string, List<object>>();
    RolePlayer r;
    FightControl f;

    static List<object> On(string e)
    {
        if (!got.ContainsKey(e))
        {
            got[e] = new List<object>();
            // The listener looks up got[e] each time a message arrives, so it keeps feeding the
            // same list after later On calls clear it.
            MsgUtil.addEventListener(e, p => got[e].Add(p));
        }
        got[e].Clear();
        return got[e];
    }

    void Enter()
    {
        TestHost.Boot();
        PlayerData pd = PlayerData.getInstance();
        pd.dispose();
        pd.collectId = 0;
        pd.selectedId = 0;
        NoServerUtil.enterGame();
        // Waits for both the role and monster 20001, so the map's things exist before any test
        // moves them.
        Assert.True(TestHost.Run(() => (r = ThingUtil.instance.getThingById(GlobalVar.roleId) as RolePlayer) != null && ThingUtil.instance.getThingById(20001) != null));
        f = r.fightControl;
        r.setPosPoint(1200, 0, 500);
        // Cleared so that a test can tell whether a refusal showed an alert text.
        OperateAlert.lastText = null;
    }

    static void Put(long id, float x, float z) { ThingUtil.instance.getThingById(id).setPosPoint(x, 0, z); }

    static UserPlayer User(float x, float z, int lvl)
    {
        UserPlayer u = (UserPlayer)ThingUtil.instance.getThingById(50001); // the map's other player
        ((UsData)u.data).lvl = lvl;
        Put(50001, x, z);
        return u;
    }

    // Casts id on target (selected) once the last action is over; the cast, or null.
    AttackVO Cast(int id, long target, bool isAuto = false)
    {
        // Waits for any running action to end. Otherwise useSkill would queue the skill instead of
        // casting it.
        Assert.True(TestHost.Run(() => !f.isFighting));
        List<object> atk = On("PLAYER_ATTACK");
        PlayerData.getInstance().selectedId = target;
        f.useSkill(id, target, isAuto);
        // Assert.Single fails if the one call sent more than one attack.
        return atk.Count == 0 ? null : (AttackVO)Assert.Single(atk);
    }

    /// <summary>
    /// Sorts in place, so target lists compare regardless of the order in which they were
    /// collected.
    /// </summary>
    static long[] Sorted(List<long> ids) { ids.Sort(); return ids.ToArray(); }

    [Fact]
    public void UseSkillInRangeFacesSendsHoldsTheActionAndCastsTheQueuedSkillAfter()
    {
        Enter();
        Put(20001, 1300, 600);
        List<object> cd = On("SKILL_COOLDOWN");
        AttackVO a = Cast(1001, 20001);
        // cd[0] is the payload of the first SKILL_COOLDOWN message, which is expected to be the
        // skill id.
        Assert.Equal((12345L, 20001L, 1001), (a.attacker, a.target, (int)cd[0]));
        // The target 1300,600 seen from 1200,500 is offset by 100,100, so the angle is
        // atan2(100,100) = PI/4 radians and the facing is 45 degrees.
        Assert.Equal(Mathf.PI / 4, a.angle, 3);
        Assert.Equal(45f, r.direction, 2);
        Assert.Equal(new Vector3(1300, 0, 600), a.targetPoint);
        Assert.Equal(new long[] { 20001 }, a.targets);
        Assert.True(f.isFighting && r.ac.isDoingAction(ActionState.SKILL));
        Assert.Equal(PlayerActiveEnum.ACTIVE_ATTACK, r.curAction);
        List<object> atk = On("PLAYER_ATTACK");
        f.useSkill(1001, 20001, false); // queued
        Assert.Empty(atk);
        // The queued cast goes out by itself once the first action ends, as step 2 of the base
        // attack.
        Assert.True(TestHost.Run(() => atk.Count == 1));
        Assert.Equal(2, ((AttackVO)atk[0]).skillData.attack_step);
        Assert.True(TestHost.Run(() => !f.isFighting && !r.ac.isDoingAction(ActionState.SKILL)));
        // Once the last action is over, the role is back to standing.
        Assert.Equal(PlayerActiveEnum.ACTIVE_STAND, r.curAction);
    }

    [Fact]
    public void OutOfRangeWalksAndCastsOnArrivalRushesWhenClearOrDoesNothing()
    {
        Enter();
        Put(20001, 1800, 500);
        PlayerData.getInstance().selectedId = 20001;
        List<object> atk = On("PLAYER_ATTACK");
        // With the extra false argument, an out-of-range cast starts nothing. Without it, action
        // state 0 begins and the attack is sent on arrival.
        f.useSkill(1001, 20001, false, false);
        Assert.False(r.ac.isDoingAction(0));
        f.useSkill(1001, 20001, false);
        Assert.True(r.ac.isDoingAction(0));
        Assert.True(TestHost.Run(() => atk.Count == 1));
        Assert.InRange(1800 - r.currentPoint.x, 120, 140); // arrival range: reach 190 - 50
        r.setPosPoint(600, 0, 500);
        Put(20001, 1400, 500);
        Assert.True(TestHost.Run(() => !f.isFighting));
        f.useSkill(1002, 20001, false); // rushes to 170 short of the target
        Assert.True(r.ac.isDoingAction(ActionState.RUSH));
        Assert.True(TestHost.Run(() => atk.Count == 2));
        // The rush from 600 toward the target at 1400 stops 170 short, at 1400 - 170 = 1230.
        Assert.Equal(new Vector3(1230, 0, 500), r.currentPoint);
        Assert.Equal(1002, ((AttackVO)atk[1]).skillData.skillID);
    }

    [Fact]
    public void RushWalksInsteadWhenTheLineLeavesTheMesh()
    {
        Enter();
        r.setPosPoint(1200, 0, 900);
        Put(20001, 600, 1500); // the rush point 720,1380 is in range, but the line cuts the corner
        // Null means no attack was sent at once. The role walks under action state 0 instead of
        // rushing.
        Assert.Null(Cast(1002, 20001));
        Assert.False(r.ac.isDoingAction(ActionState.RUSH));
        Assert.True(r.ac.isDoingAction(0));
    }

    [Fact]
    public void NoSkillOnTheCollectedObjectUnderABuffInABlockingActionOrInCooldown()
    {
        Enter();
        Put(20001, 1300, 500);
        // Casting on the thing that is being collected is refused.
        PlayerData.getInstance().collectId = 20001;
        Assert.Null(Cast(1001, 20001));
        PlayerData.getInstance().collectId = 0;
        // A SKILL entry in buffLimits blocks casting.
        r.anData.buffLimits.Add(BuffDoType.SKILL);
        Assert.Null(Cast(1001, 20001));
        r.anData.buffLimits.Clear();
        // An active RUSH action blocks a new cast until it is cleared by hand.
        r.ac.setActionState(ActionState.RUSH, false, false);
        Assert.Null(Cast(1001, 20001));
        r.ac.disableActionState(ActionState.RUSH);
        // Once free, 1002 casts. The immediate second cast falls inside its cooldown.
        Assert.NotNull(Cast(1002, 20001));
        Assert.Null(Cast(1002, 20001)); // 3 s cooldown
    }

    [Fact]
    public void PlayersAreRefusedInSafeAreasAndBelowTheProtectedLevelUnlessTheMapAllows()
    {
        Enter();
        // Player 50001, at level 10, stands 100 from the centre of the safe circle.
        UserPlayer u = User(600, 500, 10);
        // Each step changes one condition and expects a different alert text. Here both the role
        // and the target are inside the circle.
        r.setPosPoint(500, 0, 600);
        Assert.Null(Cast(1001, 50001));
        Assert.Equal(LanUtil.getValue(107492), OperateAlert.lastText);
        // At 900,500 the role is 400 from the centre and outside the circle, while the target is
        // still inside.
        r.setPosPoint(900, 0, 500);
        Assert.Null(Cast(1001, 50001));
        Assert.Equal(LanUtil.getValue(107493), OperateAlert.lastText);
        // With the target at 1000,500 both stand outside the circle, so only the level check is
        // left to refuse the cast.
        u.setPosPoint(1000, 0, 500);
        Assert.Null(Cast(1001, 50001));
        Assert.Equal(LanUtil.getValue(110641), OperateAlert.lastText);
        // no_level_protected lifts the level check. It is reset right after, so later tests see
        // the map's normal value.
        MapConfigData.getConfigData(10102).no_level_protected = 1;
        AttackVO a = Cast(1001, 50001);
        MapConfigData.getConfigData(10102).no_level_protected = 0;
        Assert.Equal(50001, a.target);
    }

    [Fact]
    public void WithNothingSelectedAManualCastTipsAndACollectableIsCollected()
    {
        Enter();
        Put(20001, 1300, 500);
        // An auto cast with nothing selected fails silently. The manual cast after it shows an
        // alert.
        Assert.Null(Cast(1001, 0, true));
        Assert.Null(OperateAlert.lastText);
        Assert.Null(Cast(1001, 0));
        Assert.Equal(LanUtil.getValue(110329), OperateAlert.lastText);
        // 30001 is collectable. Casting on it sends no attack; the role walks over, becomes the
        // collector and stops 130 to 150 short.
        Put(30001, 1600, 500);
        Assert.Null(Cast(1001, 30001));
        Assert.True(TestHost.Run(() => PlayerData.getInstance().collectId == 30001));
        Assert.InRange(1600 - r.currentPoint.x, 130, 150);
    }

    [Fact]
    public void SelfAndTargetFreeSkillsCastInPlaceAndNoTargetSkillsAtThePlayer()
    {
        Enter();
        Put(20001, 1300, 500);
        // The self skill 1003 targets the caster and aims at its own position, even with a monster
        // 100 away.
        AttackVO a = Cast(1003, 0);
        Assert.Equal((12345L, new Vector3(1200, 0, 500)), (a.target, a.targetPoint));
        Assert.Equal(new long[] { 12345 }, a.targets);
        // The area skill 1004, given target 0, aims at the caster's position.
        a = Cast(1004, 0);
        Assert.Equal((0L, new Vector3(1200, 0, 500)), (a.target, a.targetPoint));
        // Every thing except the role is removed. A normal skill with no target is then refused,
        // while the noTarget skill 1005 still casts with an empty target list.
        foreach (long id in ThingUtil.instance.getThingIds())
            if (id != GlobalVar.roleId) ThingUtil.instance.removeThing(id);
        Assert.Null(Cast(1001, 0));
        a = Cast(1005, 0);
        Assert.Equal((0L, new Vector3(1200, 0, 500)), (a.target, a.targetPoint));
        Assert.Empty(a.targets);
        // The shared config is changed in place and restored right after the cast.
        SkillConfig single = PlayerData.getInstance().skillData.getSkillData(1006).data;
        single.noTarget = 1;
        a = Cast(1006, 0); // a single-target skill with nobody to hit
        single.noTarget = 0;
        Assert.Empty(a.targets);
    }

    [Fact]
    public void BaseAttacksStepWithinTheComboIntervalAndRageIsSpent()
    {
        Enter();
        Put(20001, 1300, 500);
        // Back-to-back casts go through steps 1, 2 and 3, then wrap to 1.
        foreach (int step in new[] { 1, 2, 3, 1 })
            Assert.Equal(step, Cast(1001, 20001).skillData.attack_step);
        // After 1.6 s without a cast, the combo starts again at step 1.
        TestHost.Run(() => false, 1.6f);
        Assert.Equal(1, Cast(1001, 20001).skillData.attack_step);
        // The rage skill 1006 spends all 80 rage and sends a single ANGRY_CHANGE.
        PlayerData.getInstance().data.angry = 80;
        List<object> angry = On("ANGRY_CHANGE");
        Cast(1006, 20001);
        Assert.Equal((0, 1), (PlayerData.getInstance().data.angry, angry.Count));
    }

    [Fact]
    public void JumpSkillAimsAtTheJumpPointCountsTheJumpAndKeepsTheSendThrottle()
    {
        Enter();
        r.direction = 0;
        // Facing 0, the jump skill aims at the point getJumpTargetPoint(300) gives.
        Assert.Equal(r.getJumpTargetPoint(300), Cast(1007, 0).targetPoint);
        // The jump cast has already used one jump, and one is still left.
        Assert.True(f.canJump());
        f.actJumpCount(); // the second of 2
        Assert.False(f.canJump());
        f.clearJumpCount();
        // kongjuState CAN_USE also blocks jumping, even with the count cleared.
        r.anData.kongjuState = PlayerState.CAN_USE;
        Assert.False(f.canJump());
        r.anData.kongjuState = 0;
        Assert.True(f.canJump());
        Assert.Null(Cast(1003, 0)); // the action ends after 0.1 s, sends wait 0.3 s
    }

    [Fact]
    public void AreaSkillsPickSuitableMonstersAndPlayersUpToTheirCount()
    {
        Enter();
        Put(20001, 1300, 500);
        Put(20002, 1450, 500);
        Put(30001, 1250, 500); // collectable: never a target
        Put(20003, 1200, 900); // in reach on x alone, 400 away on the ground
        // Around the caster at 1200,500 there are monsters 100 and 250 east, a collectable 50
        // east, a monster 400 north and a level 40 player 100 west.
        User(1100, 500, 40);
        List<long> round = Cast(1004, 0).targets; // 300 round the caster, 2 at most
        // Three candidates lie within 300: the two monsters and the player. The cap of two
        // decides.
        Assert.Equal(2, round.Count);
        Assert.DoesNotContain(30001, round);
        // Facing 20001 to the east, the player 100 west falls outside the fan.
        Assert.Equal(new long[] { 20001, 20002 }, Sorted(Cast(1008, 20001).targets)); // 45 degrees each side of the facing
        User(1250, 650, 40);
        Put(20003, 1150, 500); // behind the caster
        // Looking east, 20001 is 100 ahead and the player is 50 ahead and 150 aside. 20002 at 250
        // ahead is too far, and 20003 is behind.
        Assert.Equal(new long[] { 20001, 50001 }, Sorted(Cast(1009, 20001).targets)); // up to 100 ahead, 250 aside
    }

    [Fact]
    public void CancelFightStandsThePlayerAndDropsTheQueuedSkill()
    {
        Enter();
        Put(20001, 1300, 500);
        Cast(1002, 20001);
        List<object> atk = On("PLAYER_ATTACK");
        // Queued behind the rush, then dropped by cancelFight before it can go out.
        f.useSkill(1001, 20001, false);
        f.cancelFight();
        Assert.Equal(PlayerActiveEnum.ACTIVE_STAND, r.curAction);
        Assert.False(r.ac.isDoingAction(ActionState.SKILL));
        // No PLAYER_ATTACK during 0.6 s of ticks shows that the queued cast is gone.
        TestHost.Run(() => false, 0.6f);
        Assert.Empty(atk);
        // While the role is collecting, cancelFight also sets it standing.
        r.serverStartCollect(30001);
        f.cancelFight();
        Assert.Equal(PlayerActiveEnum.ACTIVE_STAND, r.curAction);
        // A running role is left running by cancelFight.
        r.forceUpdate(Model_actName.RUN, false);
        f.cancelFight();
        Assert.Equal(Model_actName.RUN, r.curAction);
    }
}
