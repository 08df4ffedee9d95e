/*
 * A player whose data is a UsData and that has a blob shadow under its root. attack turns it
 * toward the attack angle and plays the base-attack or skill action. cancelCollectState leaves the
 * collecting pose for standing.
 */
using UnityEngine;

/// <summary>A player: its player data, state bits, blob shadow, attack and collecting pose.</summary>
public class UserPlayer : AnimalPlayer
{
    protected ShadowSprite shadowSp;

    public UserPlayer(GameObject p) : base(p)
    {
        shadowSp = new ShadowSprite(root);
    }

    public UsData usData
    {
        get { return _data as UsData; }
    }

    public void setState(PlayerStateVo st, bool send)
    {
        usData.curState = st;
    }

    public void attack(AttackVO vo)
    {
        // Converts radians to degrees; for example, PI/2 gives 90.
        direction = vo.angle * 180 / Mathf.PI;
        forceUpdate(vo.skillData.data.isBaseSkill ? PlayerActiveEnum.ACTIVE_ATTACK : PlayerActiveEnum.ACTIVE_SKILL, false);
    }

    public void cancelCollectState()
    {
        ac.disableActionState(ActionState.COLLECT);
        if (curAction == Model_actName.COLLECT) forceUpdate(Model_actName.STAND, false);
    }
}
