-- Client switches read from C#. moveTest: send click-move targets to the server as PLAYER_TEST_MOVE instead of walking.
DataCenter = {
	moveTest = false,
}
