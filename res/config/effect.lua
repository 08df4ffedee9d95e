-- Effect rows (EffectConfigData). path: prefab, in bundle model/<floder>/<path>; time: frames at 30 fps;
-- hang: 0 under Thing, 1 the owner's root, 2 the owner's avatar; direction (hang 0): 0 none, 1 the owner's,
-- else rot as a quaternion; limit_num: most at once; lua: the table of a Lua effect.
effect = {
	thunder = {path = "thunder", floder = "effect", time = 30},
	jingxiang = {path = "jingxiang", floder = "effect", time = 60, hang = 2},
	thunder_face = {path = "thunder", floder = "effect", time = 30, direction = 1},
	thunder_rot = {path = "thunder", floder = "effect", time = 30, direction = 2},
	thunder_root = {path = "thunder", floder = "effect", time = 30, hang = 1},
	once = {path = "once", floder = "effect", time = 30, hang = 2, limit_num = 1},
	flash = {path = "thunder", floder = "effect", time = 30, lua = "FlashEffect"},
}
