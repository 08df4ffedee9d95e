-- Common game values. Times: move_time and base_attack_interval in ms, temp_hook_time in s.
common = {
	move_time = 150,
	skill_turn_speed = 30,
	temp_hook_time = 5,
	protected_level = 30,
	base_attack_interval = 1500,
	max_jump_time = 2,
	map_jump_speed = 600,
	map_jump_acc = 700,
}
