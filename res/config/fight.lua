-- Fight hooks that FightControl calls.
-- Told the current target id (as text) before each targeted cast.
function c_hookCurMonsterTarget(targetId, isHook)
	hookMonsterTarget = targetId
end
