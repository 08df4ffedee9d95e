-- The Lua effect of row "flash": LuaEffect calls these with the table as self.
FlashEffect = {}
function FlashEffect:setEid(eid) self.eid = eid self.frames = 0 end
function FlashEffect:setAvatar(avatar) self.avatar = avatar end
-- Hangs the model on the owner's root.
function FlashEffect:initEffectPos(owner, target, pos, rot, scale)
	self.avatar.transform.parent = owner.root.transform
	self.avatar:SetActive(true)
end
function FlashEffect:onEnterFrame() self.frames = self.frames + 1 end
