-- Cutscene events: a LUA_EVENT step (actType 9) calls the global function named by its eventName.
actEvents = {talk = 0}
function c_actTalk()
	actEvents.talk = actEvents.talk + 1
	print("cutscene talk " .. actEvents.talk)
end
