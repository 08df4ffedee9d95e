-- Cutscenes, played by ActingManager.startAct(N) from table act_N. Units: pixels, times in ms from the start.
-- endPos = {scene, x, y, z}: sent to the game server at the end.
-- preLoad = { {type=, resName=}, ... }: type 1 bundles are loaded (and waited on) before the start; other types are not.
-- timeList (sorted by startTime; targetId/tobjId -1 = the local player), by actType:
--  1 jump onto tobjId's bone ("root" = its root): pos/rot/dir = where it stays, offsetY, speed, endAct
--  2 jump to pos   3 create an NPC: objId, pos, dir   5 move to pos (speed for non-players)   6 end
--  7 remove the thing   8 action/actionName for actTime, then endAct/endActionName   9 call Lua eventName
--  10 window winName with action (0 toggle, 1 open, 2 close) and tobjId as data
act_1 = {
	endPos = {10102, 700, 0, 700},
	preLoad = { {type = 1, resName = "/act/act_1"}, {type = 2, resName = "Lua_ActTalkWindow"} },
	timeList = {
		{startTime = 0, actType = 3, targetId = 40001, objId = 2001, pos = {800, 0, 500}, dir = 180},
		{startTime = 0, actType = 3, targetId = 40002, objId = 2002, pos = {900, 0, 300}, dir = 90},
		{startTime = 100, actType = 5, targetId = 40001, pos = {1000, 0, 500}, speed = 1000},
		{startTime = 100, actType = 5, targetId = -1, pos = {600, 0, 500}},
		{startTime = 400, actType = 1, targetId = -1, tobjId = 40001, bone = "root", pos = {0, 150, 0}, rot = {0, 90, 0}, dir = 90, offsetY = 100, speed = 200, endAct = 0},
		{startTime = 400, actType = 1, targetId = 40002, tobjId = 40001, bone = "body", pos = {0, 50, 0}, rot = {0, 0, 0}, dir = 0, offsetY = 0, speed = 200, endAct = 0},
		{startTime = 1100, actType = 8, targetId = 40001, action = 3, actionName = "attack", actTime = 300, endAct = 0, endActionName = "stand"},
		{startTime = 1200, actType = 2, targetId = -1, pos = {700, 0, 700}},
		{startTime = 1300, actType = 9, eventName = "c_actTalk"},
		{startTime = 1300, actType = 10, winName = "Lua_ActTalkWindow", action = 1, tobjId = 40001},
		{startTime = 1400, actType = 7, targetId = 40002},
		{startTime = 1400, actType = 7, targetId = 40001},
		{startTime = 3000, actType = 6},
	},
}
