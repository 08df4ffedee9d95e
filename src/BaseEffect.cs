using UnityEngine;
using LuaInterface;

/// <summary>
/// Pooled visual effect: config is read on construction, the resource is loaded lazily on first
/// play and returned in clearRes.
/// </summary>
public class BaseEffect
{
	public string eId;
	
	protected string effPath;
	protected LoadParam effRes;
	protected string epath;
	protected GameObject avatar;
	protected float endTime;
	
	public object data;

	protected VecData _pos;
	protected VecData _rot;
	protected VecData _scale;
	
	protected ThingPlayer _self;
	protected ThingPlayer _target;

	protected int limitNum = -1;
	protected string floderStr = null;
	//倒计时，销毁时间, 时间之外即清理 
	protected int recovery = -1;
	
	public BaseEffect (string eId)
	{
		this.eId = eId;
		
		readConfig ();
	}
	
	protected void readConfig () {
		initFromConfig ();
	}
	
	public virtual void onEnterFrame() {
	}
	/// <summary>
	/// 加载特效资源位置初始化路径..
	/// </summary>
	protected virtual void initFromConfig () {
		EffectConfigData edata = EffectConfigData.getEffectConfig(eId);
		epath = edata.path;
		limitNum = edata.limit_num;
		recovery = edata.time;
		floderStr = edata.floder;
	}
	
	private string _effectPath;
	
	/// <summary>
	/// Resolved once per instance and cached.
	/// </summary>
	protected string effectPath {
		get {
			if (_effectPath == null) {
				_effectPath = UrlManager.ModelPath(epath, ("/" + floderStr));
			}
			return _effectPath;
		}
	}
	
	protected void loadBody () {
		// Releases any previous resource and pending load before starting a new one.
		clearRes ();
		effPath = this.effectPath;
		LoadManager.getInstance().LoadSceneUnity3d (this.effectPath, loadBodyComplete, null, null, null, 50, 60f, false);
	}

	protected virtual void loadBodyComplete (LoadRequest lr, object paramObj) {
		
		effRes = LoadManager.getInstance().getResource (lr, "Effect");
		
		if (effRes == null) {
			// On load failure endTime is set so canDispose turns true and the pool can reclaim the
			// effect.
			this.endTime = -1;
			return;
		}
		
		avatar = (effRes as U3dLoadParam).getGameObject(epath, limitNum);
		if (avatar != null) {
			this.endTime = -1;
			// Replays with the parameters stored by play, which this time positions the loaded
			// avatar.
			play(_self, _target, _pos, _rot, _scale);
		} else {
			this.endTime = -1;
		}
	}
	
	//检查是否可以回收该特效
	public bool canDispose () {
		return Time.time > this.endTime;
	}
	
	/// <summary>
	/// Play the specified startPlayer, targetPlayer, pos, rot and scale.
	/// </summary>
	/// <param name='startPlayer'>
	/// Start player.
	/// </param>
	/// <param name='targetPlayer'>
	/// Target player.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='rot'>
	/// Rot.
	/// </param>
	/// <param name='scale'>
	/// Scale.
	/// </param>
	public void play (ThingPlayer startPlayer, ThingPlayer targetPlayer, VecData pos, VecData rot = null, VecData scale = null) {
		_self = startPlayer;
		_target = targetPlayer;
		if (!canPlayEffect ()){
			return ;
		}

		_pos = pos;
		_rot = rot;
		_scale = scale;
		
		// Holds the effect for up to 100 s while its resource loads; initEffectPos replaces this
		// with the real lifetime.
		this.endTime = Time.time + 100;
		
		if (avatar == null) {
			loadBody();
		} else {
			initEffectPos (_self, _target, pos, rot, scale);
		}
	}
	
	/// <summary>
	/// 判断是否可以播放特效，如公共限制次数等..
	/// </summary>
	/// <returns>
	/// The play effect.
	/// </returns>
	protected virtual bool canPlayEffect () {
		return true;
	}
	
	/// <summary>
	/// 检查打断的对象..
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	public virtual bool checkDisposeEffect (ThingPlayer s) {
		return false;
	}

	/// <summary>
	/// Inits the effect position.
	/// </summary>
	/// <param name='self'>
	/// Self.
	/// </param>
	/// <param name='targetPlayer'>
	/// Target player.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='rot'>
	/// Rot.
	/// </param>
	/// <param name='scale'>
	/// Scale.
	/// </param>
	protected virtual void initEffectPos (ThingPlayer self, ThingPlayer targetPlayer, VecData pos, VecData rot = null, VecData scale = null) {
		//默认延长30帧做为清理缓冲..
		this.endTime = recovery/30.0f + Time.time;
	}
	
	/// <summary>
	/// 清理当前对象准备供池子再次使用
	/// </summary>
	public virtual void disposeObject () {
		_self = null;
		_target = null;
		if (avatar != null) {
			avatar.SetActive(false);
		}
		clearRes();
	}
	
	/// <summary>
	/// 清理资源..
	/// </summary>
	protected void clearRes () {
		// An acquired avatar goes back with the resource; otherwise only the resource reference is
		// returned.
		if (effRes != null) {
			if (avatar != null) {
				LoadManager.getInstance().returnResource (effRes, "Effect", epath, avatar, false);
				this.avatar = null;
			}
			else{
				LoadManager.getInstance ().returnResource (effRes, "Effect", false);
			}
			this.effRes = null;
		}
		
		// Cancels an in-flight load so loadBodyComplete does not fire on a disposed effect.
		if (effPath != null) {
			LoadManager.getInstance().removeLoad(effPath, loadBodyComplete);
			effPath = null;
		}
	}

}
