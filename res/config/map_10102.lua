-- Map of scene 10102, read by Scene3DControl.loadMap. Units: pixels (metres x 100), ground x/z, y up.
-- points   = { {x, y, z}, ... }      mesh corners, numbered from 1
-- cells    = { {p1, p2, p3}, ... }   walkable triangles by corner number (cell index = row - 1);
--                                    neighbours (shared edges) and area ids (connected groups) are worked out on load
-- jumps    = { {id=, x=, y=, z=, tx=, ty=, tz=, r=, mid = { {x, y, z}, ... }}, ... }
--            take off at x,y,z within r, pass the mid points in order, land at tx,ty,tz
-- spawn    = {x=, y=, z=}            where the local player appears
-- monsters = { {id=, objId=, x=, y=, z=, dir=, collect=0|1}, ... }   dir in degrees (0 = +x, 90 = +z)
-- players  = { {id=, lvl=, x=, y=, z=}, ... }   other players
-- Area 1: an L (x 0..2000 by z 0..1000, and x 0..1000 by z 1000..2000), height 0.
-- Area 2: a square x 3000..4000 by z 0..1000, height 200; jump 1 goes there over the gap, jump 2 comes back.
map_10102 = {
	points = {
		{0, 0, 0}, {1000, 0, 0}, {2000, 0, 0},
		{0, 0, 1000}, {1000, 0, 1000}, {2000, 0, 1000},
		{0, 0, 2000}, {1000, 0, 2000},
		{3000, 200, 0}, {4000, 200, 0}, {4000, 200, 1000}, {3000, 200, 1000},
	},
	cells = {
		{1, 2, 5}, {1, 5, 4}, {2, 3, 6}, {2, 6, 5}, {4, 5, 8}, {4, 8, 7},
		{9, 10, 11}, {9, 11, 12},
	},
	jumps = {
		{id = 1, x = 1900, y = 0, z = 500, tx = 3100, ty = 200, tz = 500, r = 50, mid = { {2500, 400, 500} }},
		{id = 2, x = 3100, y = 200, z = 500, tx = 1900, ty = 0, tz = 500, r = 50},
	},
	spawn = {x = 500, y = 0, z = 500},
	monsters = {
		{id = 30001, objId = 1001, x = 800, y = 0, z = 300, dir = 90, collect = 1},
		{id = 20001, objId = 1002, x = 1500, y = 0, z = 800, dir = 180, collect = 0},
		{id = 20003, objId = 1003, x = 500, y = 0, z = 1700, dir = 270, collect = 0},
		{id = 20002, objId = 1004, x = 3500, y = 200, z = 500, dir = 180, collect = 0},
	},
	players = {
		{id = 50001, lvl = 40, x = 1800, y = 0, z = 200},
	},
}
