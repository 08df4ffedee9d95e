-- Skills by id. aoeType: 1 single, 2 self, 3 target area, 4 area around the caster, 5 fan, 6 line.
-- skill_type: 1 normal, 2 rage, 3 jump. Distances in cm; act_time (one entry a combo step) and cd in ms.
skill = {
	[1001] = {id = 1001, aoeType = 1, isBaseSkill = 1, max_step = 3, attackDis = 200, skill_type = 1, object_num = 1, act_time = {400, 400, 500}},
	[1002] = {id = 1002, aoeType = 1, attackDis = 200, minRushRange = 100, maxRushRange = 800, skill_type = 1, object_num = 1, act_time = {400}, cd = 3000},
	[1003] = {id = 1003, aoeType = 2, skill_type = 1, object_num = 1, act_time = {400}},
	[1004] = {id = 1004, aoeType = 4, noObjectLimit = 1, radius = 300, skill_type = 1, object_num = 2, act_time = {400}},
	[1005] = {id = 1005, aoeType = 3, noTarget = 1, attackDis = 300, radius = 200, skill_type = 1, object_num = 3, act_time = {400}},
	[1006] = {id = 1006, aoeType = 1, attackDis = 300, skill_type = 2, object_num = 1, act_time = {400}},
	[1007] = {id = 1007, aoeType = 3, noObjectLimit = 1, attackDis = 300, skill_type = 3, object_num = 3, act_time = {400}},
	[1008] = {id = 1008, aoeType = 5, attackDis = 300, radius = 300, skill_type = 1, object_num = 3, act_time = {400}},
	[1009] = {id = 1009, aoeType = 6, attackDis = 300, skill_type = 1, object_num = 2, act_time = {400}},
}
