-- Map rows by scene id, read by MapConfigData. Units: pixels (metres x 100) over x/z.
-- name (every row has one); noRelive = 1: no revive window; no_level_protected = 1: low-level players may be attacked;
-- walls = { {id=, x1=, z1=, x2=, z2=}, ... }  segments that block walking until RoleData.isWallClear(id);
-- safe  = { {x=, z=, r=}, ... }                circles where players may not fight players.
mapConfig = {
	[10102] = {
		name = "Village",
		noRelive = 0,
		no_level_protected = 0,
		walls = { {id = 9001, x1 = 0, z1 = 1500, x2 = 600, z2 = 1500} },
		safe = { {x = 500, z = 500, r = 300} },
	},
}
