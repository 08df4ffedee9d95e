/*
 * Places a configured effect by hang mode: 2 attaches it to the caster's avatar, 1 to the caster's
 * root, and any other value puts it in the scene at pos with a configured rotation. A hung effect
 * can be cleared together with its caster.
 */
using UnityEngine;
using LuaInterface;

public class SkillEffect : BaseEffect
{
	/// <summary>
	/// 特效的朝向，创建是确定..
	/// </summary>
	protected int _deriction = 0;
	/// <summary>
	/// Hang mode read from config. Values 1 and 2 also make checkDisposeEffect match the caster.
	/// </summary>
	protected int hang = 0;

	protected string hangPath = null;

	public SkillEffect (string eId) : base(eId)
	{
		
	}

	protected override void initFromConfig ()
	{
		base.initFromConfig ();
		EffectConfigData edata = EffectConfigData.getEffectConfig(eId);
		_deriction = edata.direction;
		hang = edata.hang;
		hangPath = edata.hangPath;
	}
	
	protected override bool canPlayEffect ()
	{		
		// This check runs before play stores pos or loads anything. A missing caster or root, or a
		// missing avatar in mode 2, skips the effect entirely.
		if (_self == null || (hang == 2 && _self.avatar == null) || _self.root == null) {
			return false;
		}
		
		return true;
	}
	
	public override bool checkDisposeEffect (ThingPlayer s)
	{
		if(_self == null){
			return false;
		}
		if ((hang == 1 || hang == 2) && s.data.roleId == _self.data.roleId) {
			return true;
		} 

		return false;
	}

	protected override void initEffectPos (ThingPlayer self, ThingPlayer targetPlayer, VecData pos, VecData rot = null, VecData scale = null)
	{
		
		base.initEffectPos (self, targetPlayer, pos, rot, scale);
		
		// The check is repeated because this also runs after the asynchronous load. The base call
		// has already set endTime, so an early return just lets the effect expire.
		if (self == null || (hang == 2 && self.avatar == null) || self.root == null) {
			return;
		}
		
		
		Quaternion rotation = Quaternion.identity;
		Vector3 targetPointV = new Vector3(pos.sx, pos.sy, pos.sz);
		
		if (hang == 2) {
			if (self.avatar != null) {

				avatar.transform.parent = self.avatar.transform;
				avatar.transform.localPosition = new Vector3(0,0,0);
				rotation = Quaternion.Euler(new Vector3(0,0,0));
				avatar.transform.localRotation = rotation;
			}
		} else if (hang == 1) {
			
			avatar.transform.parent = self.root.transform;
			avatar.transform.localPosition = new Vector3(0,0,0);
			if(rot == null){
				rotation = Quaternion.Euler(new Vector3(0,0,0));
			}else{
				rotation = Quaternion.Euler(new Vector3(rot.sx, rot.sy, rot.sz));
			}
			avatar.transform.rotation = rotation;
			
		} else {
			GameObject uiContainer = ContainerUtil.getConainer("Thing");
			if(uiContainer != null){
				avatar.transform.parent = uiContainer.transform;
			}else{
				avatar.transform.parent = null;
			}
			// Positions are 100 times scene units, so pos.sx 250 becomes 2.5.
			avatar.transform.localPosition = targetPointV / 100;
			if (_deriction == 0) {
				rotation = Quaternion.Euler(new Vector3(0,0,0));
			} else if (_deriction == 1) {
				// Direction 1 rotates the effect by 90 minus the caster's direction around Y.
				rotation = Quaternion.Euler(new Vector3(0,-self.direction+90,0));
			}else{
				rotation = new Quaternion(rot.sx,rot.sy,rot.sz,rot.sw);
			}
			avatar.transform.rotation = rotation;

		}

		//特效自身的缩放比例..
		avatar.transform.localScale = _scale == null ? Vector3.one : new Vector3 (_scale.sx, _scale.sy, _scale.sz);
		
		setAvatarActice();

	}
	
	/// <summary>
	/// Without an Animator every descendant is activated too; with one, only the root is activated.
	/// </summary>
	private void setAvatarActice () {
		
		Animator am = avatar.GetComponent<Animator>();
		if(am == null){

			avatar.SetActive (true);
			
			setChildActice(avatar.transform);
			return;
		}
		avatar.SetActive (true);
	}
	
	private void setChildActice (Transform tf) {
		
		//检查子对象，有添加 tf.active = true;标识即可激活特效..
		GameObject go = tf.gameObject;
		go.SetActive(true);
		
		int count = tf.childCount;
		for (int i = 0; i < count; i++) {
			setChildActice(tf.GetChild(i));
		}
	}
	
}
