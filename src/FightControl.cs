/*
 * Runs the local player's skill casting. useSkill filters a request and queues it while a cast is
 * running; otherwise _useSkill resolves a target and either gathers, casts through actSkill, or
 * lets doAttack walk or rush into range. actSkill builds the attack data, picks hit lists with the
 * circle, fan or line searches, and calls setAttackTime. setAttackTime records the action timing
 * and starts a frame timer. On each tick onAttackTimer calls endAction once the next action is
 * allowed, which replays any queued skill, and it stops the timer when the fighting window closes.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using System;
using dalvanex.util;

public class FightControl
{
	/// <summary>
	/// 两个技能使用之间的cd
	/// </summary>
	private float lastTime;
	/// <summary>
	/// Real time of the last cast, or -1 before the first one. Both isFighting and canNextAttack
	/// measure from this value.
	/// </summary>
	private float _attackTime = -1;
	/// <summary>
	/// Delay after _attackTime before the next action may start. The value -1 means no cast has set
	/// it yet, and canNextAttack treats that as not ready.
	/// </summary>
	private float nextAttackTime = -1;
	private RolePlayer _player;
	private float _lastClickTime;

	/// <summary>
	/// Basic-attack combo step, counted from 1. genActStep advances it and wraps it at the skill's
	/// max_step.
	/// </summary>
	private int _attack_step = 1;

	private float _lastBaseAttack = -1;//最后一次普攻时间

	/// <summary>
	/// Skill queued while a cast is running, which endAction replays. The value 0 means no skill is
	/// queued.
	/// </summary>
	private int _nextSkill;

	/// <summary>
	/// 是否正在放技能 
	/// </summary>
	/// <value><c>true</c> if this instance is fighting; otherwise, <c>false</c>.</value>
	public bool isFighting {
		// The player counts as fighting from _attackTime until lastTime seconds later. For
		// example, a cast at 10.0 with an action time of 0.8 counts as fighting until 10.8.
		get {
			float time = Time.realtimeSinceStartup;
			if (_attackTime == -1) {
				return false;	
			} else if (time < _attackTime + lastTime) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 当前技能使用状态判断，如果可以，下一个动作实现。
	/// </summary>
	/// <value><c>true</c> if this instance can next attack; otherwise, <c>false</c>.</value>
	private bool canNextAttack {
		get {
			float time = Time.realtimeSinceStartup;
			if (nextAttackTime == -1) {
				return false;	
			} else if (time >= _attackTime + nextAttackTime) {
				return true;
			}
			return false;
		}
	}
	//技能索引
	public int curSkill = 0;


	public FightControl (RolePlayer player)
	{
		_player = player;
		// By default the circle, fan and line searches consider only monsters and users.
		_attackTypes = new List<int>(){AnKind.MONSTER,AnKind.USER};
	}

	public List<int> attackTypes
	{
		get{
			return _attackTypes;
		}
	}
	public void resetStep(){
		_attack_step = 1;
	}
	private bool canUseSkill ()
	{	
		return true;
	}

	public void useSkill (int id, long setTarget, bool isAuto, bool findWhenOutRange = true) 
	{
		// A positive target id equal to the object currently being collected is ignored.
		if(setTarget > 0 && setTarget.Equals(PlayerData.getInstance().collectId))
		{
			return;
		}
		if (!canUseSkill())
			return;
		
		if(!_player.anData.getBuffCanDo(BuffDoType.SKILL))
		{
			return;
		}
		
		if(!_player.ac.getCanDoAction(ActionState.ATTACK))
		{
			return;
		}
		
		// During a cast the request is only queued, and it replaces any earlier queued skill.
		if (isFighting) {
			_nextSkill = id;
			_lastClickTime = Time.realtimeSinceStartup;
        }
        else
        {
            long tarid = ThingUtil.instance.findTarget(isAuto);
            ThingPlayer targetP = ThingUtil.instance.getThingById(tarid);

            if (targetP != null) {
                // The safe-area checks apply only to user targets. A caster inside a safe area, or
                // a caster outside attacking a user inside one, gets a notice and no cast.
                bool isInSafe = Scene3DControl.getInstance().isInSafeArea(_player.currentPoint);
                bool tarInSafe = Scene3DControl.getInstance().isInSafeArea(targetP.currentPoint);
                if (isInSafe && targetP.data.kind == AnKind.USER) {
                    OperateAlert.show(LanUtil.getValue(107492));
                    return;
                }

                if (isInSafe == false && tarInSafe == true && targetP.data.kind == AnKind.USER) {
                    OperateAlert.show(LanUtil.getValue(107493));
                    return;
                }
            }

            _useSkill(id, setTarget, isAuto, findWhenOutRange, true);
        }
	}

	float _lastSendTime = -1;
	
	/// <summary>
	/// 使用技能..
	/// </summary>
	/// <param name="id">技能ID</param>
	/// <param name="setTarget">设定攻击目标ID</param>
	/// <param name="isAuto">是否自动查找目标</param>
	private void _useSkill (int id, long setTarget, bool isAuto, bool findWhenOutRange = true, bool needShowTip = true) 
	{
		// Casts within 0.3 s of the previous actSkill send are dropped. The -1 test lets the very
		// first cast through.
		if (Time.realtimeSinceStartup - _lastSendTime < 0.3 && _lastSendTime != -1) {
			return;
		}
	
		SkillListVO vo = PlayerData.getInstance().skillData.getSkillData (id);
		if (vo == null || !vo.canUse)
			return;
		int aoeType = vo.data.aoeType;

		//自身产生效果不需要查目标
		if ((aoeType == Aoe.SELF || vo.data.noObjectLimit == 1) && !isAuto) {

			this.genActStep(vo);
			// Show points are scaled by 100 into the units used by the attack data. Only Aoe.SELF
			// passes the player as the target here.
			Vector3 curPointShow = _player.currentShowPoint * 100;
			actSkill(vo, curPointShow, aoeType == Aoe.SELF ? _player : null, isAuto); 
			
		} else {

			long targetIndex = ThingUtil.instance.findTarget(isAuto);

			// The found id goes to the Lua hook before the object lookup, and it is sent even when
			// the id is 0.
			LuaFunction sfun = LuaManager.getInstance().getFuntion("c_hookCurMonsterTarget");

			sfun.Call(targetIndex.ToString(),false);
			sfun.Dispose();

			ThingPlayer target = ThingUtil.instance.getThingById(targetIndex);
			if (target == null)
			{
				// When the id resolves to no object, noTarget skills still cast from the player's
				// own point. Otherwise a non-zero id asks Lua to switch target.
				if(vo.data.noTarget == 1)
				{
					Vector3 curPointShow = _player.currentShowPoint * 100;
					actSkill(vo, curPointShow, null, isAuto);
				}
				else
				{
					if(targetIndex != 0)
					{
						switchTarget();
					}
				}
				return;
			}
			else {
				//如果是采集物,则进行采集操作
				if(target != null && target.data.kind == AnKind.MONSTER && target.data.isCollect){
					doCollection(target);
					return;
				}

				//不可攻击等级以下玩家
				MapConfigData tmpmcfg = MapConfigData.getConfigData(PlayerData.getInstance().data.scene_id);
				// When the map's no_level_protected flag is 0, users below the protected level are
				// refused and a new target is requested.
				if(tmpmcfg.no_level_protected == 0 && target.data.kind == AnKind.USER && (target.data as UsData).lvl < CommonConfig.getProtectedLevel()){
					OperateAlert.show(LanUtil.getValue(110641));
					switchTarget();
					return;
				}
				
				doAttack(id, vo, target, isAuto, findWhenOutRange, needShowTip);
			}
		}
	}
	
	/// <summary>
	/// 切换目标
	/// </summary>
	private void switchTarget()
	{
		LuaFunction sfun = LuaManager.getInstance().getFuntion("c_switchTarget");
		if(sfun != null){
			sfun.Call();
			sfun.Dispose();
		}
	}
	
	/// <summary>
	/// 处理采集操作
	/// </summary>
	/// <param name="target"></param>
	private void doCollection(ThingPlayer target){
		// Gathering starts by moving to the object with an arrival action of range 150 that
		// carries the object's role id.
		CollectArriveAction arriveAction = new CollectArriveAction (target.data.roleId);
		arriveAction.range = 150f;
		_player.moveTo(target, arriveAction);
	}

	/// <summary>
	/// 生成出手步骤
	/// </summary>
	/// <param name="vo">Vo.</param>
	private void genActStep(SkillListVO vo){
		// Basic attacks chain combo steps. Within the configured interval of the previous basic
		// attack the step rises and wraps after max_step, so max_step 3 gives 1, 2, 3, 1. A longer
		// gap, or the first use, restarts at 1.
		if (vo.data.isBaseSkill){
			float time = Time.realtimeSinceStartup - _lastBaseAttack;

			if (_lastBaseAttack == -1)
			{
				//首次出
				_attack_step = 1;
			}
			else
			{
				if (time > CommonConfig.getBaseAttackInterval())
				{
					//超过间隔重置
					_attack_step = 1;
				}
				else
				{
					this._attack_step++;
					if (_attack_step > vo.data.max_step){
						_attack_step = 1;
					}
				}
			}
			_lastBaseAttack = Time.realtimeSinceStartup;

			vo.attack_step = _attack_step;
		}else{
			// Non-basic skills always use step 1.
			vo.attack_step = 1;
		}
	}
	
	/// <summary>
	/// 处理攻击动作,如果和目标的距离大于有效攻击距离,则向目标移动,否则出技能
	/// </summary>
	/// <param name="vo">用的技能数据</param>
	/// <param name="target">目标</param>
	private void doAttack(int id, SkillListVO vo, ThingPlayer target, bool isAuto, bool findWhenOutRange = true, bool needShowTip = true) 
	{
		long selectedId = PlayerData.getInstance().selectedId;
		// Without a selected target only noObjectLimit skills may proceed. The notice is shown
		// only on manual use.
		if (selectedId == 0 && vo.data.noObjectLimit == 0){
			if(!isAuto){
				OperateAlert.show(LanUtil.getValue(110329));
			}
			return;
		}
		
		if(target != null){
			// Targets that are not monsters are skipped silently while inside a safe area.
			if(Scene3DControl.getInstance().isInSafeArea(target.currentPoint) && target.data.kind != AnKind.MONSTER  ){
				return;
			}
		}
		
		
		
		// After the first cast, attacks wait until the previous action's time has passed.
		if (nextAttackTime != -1) {
			if (!canNextAttack) {
				return;
			}
		}
		
		this.curSkill = id;

		float distance = 0;
		if (target != null) {
			distance = MathUtil.getDistanceByTwoPoint (_player.currentPoint.x, _player.currentPoint.z, target.currentPoint.x, target.currentPoint.z);

		}
		
		// Reach is the skill range plus both bodies' volumes minus 10, floored at 0. For example,
		// 200 + 30 + 20 - 10 = 240.
		int validDistance = 0;
		if(target != null){
			validDistance = vo.data.attackDis + _player.data.volume + target.data.volume;
		}else{
			validDistance = vo.data.attackDis + _player.data.volume;
		}
		//添加安全区域
		validDistance -= 10;


		if(validDistance < 0){
			validDistance = 0;
		}
		
		// When out of range and findWhenOutRange is false, the player neither moves nor casts.
		if (distance > validDistance && !findWhenOutRange) {
			return;
		} else {
			// 攻击范围内..
			if (distance == 0 || distance <= validDistance) {
				// distance == 0 also covers a null target, because its distance stays 0. As a
				// result the movement branch below only runs when a target exists.
				this.genActStep(vo);
				Vector3 curPointShow = _player.currentShowPoint * 100;

				actSkill (vo, curPointShow, target, isAuto);		

			} else {
				//攻击目标时正在攻击
				if (isFighting) {
					return;
				}
				
				// Skills with a rush range aim at a point validDistance - 20 from the target, on
				// the line toward the player. That point is then replaced by the position of the
				// cell returned for it.
				if(vo.data.minRushRange > 0 && vo.data.maxRushRange > 0)
				{
					float minR = vo.data.minRushRange;
					float maxR = vo.data.maxRushRange;
						
					Vector3 targetP = _player.currentPoint - target.currentPoint;
						
					targetP = targetP.normalized;
					targetP *= (validDistance - 20);
					targetP = target.currentPoint + targetP;
					
					CrossPlaneData cpData =  Scene3DControl.getInstance().getRoundCellByPos(targetP, 500, -1);
					bool isLine = false;
					float curRange = 0;
					int targetCellIndex = 0;
					
					// When no cell is found, curRange 0 and isLine false send the player into a
					// walking branch.
					if(cpData == null)
					{
						curRange = 0;
						isLine = false;
						targetCellIndex = 0;
					}
					else{
					targetP = cpData.pos;
					targetCellIndex = cpData.cell.index;
					
					curRange = MathUtil.getDistanceByTwoPoint (_player.currentPoint.x, _player.currentPoint.z, 
						targetP.x, targetP.z);
					//判断相机阻挡
					isLine = Scene3DControl.getInstance().CanWalkThePath(_player.currentPoint,targetP);
					}

					// The player rushes only when the dash length lies within [minRushRange,
					// maxRushRange] and the path check passes. For example, with min 100 and max
					// 400, a dash of 250 rushes.
					if(curRange >= minR && curRange <= maxR && isLine)
					{
						FightArriveAction arriveAction = new FightArriveAction (selectedId);
						arriveAction.skill = vo;
						arriveAction.range = validDistance - 50;
						_player.rushTo(targetP, targetCellIndex, arriveAction, true);
						
					}else {

					   // A failed path check or too short a dash walks with arrival range
					   // validDistance - 50. A dash beyond the maximum walks with maxRushRange
					   // added to that range.
					   if(!isLine || curRange <= minR)
					   {
						 FightArriveAction arriveAction = new FightArriveAction (selectedId);

						 arriveAction.skill = vo;
						 arriveAction.range = validDistance - 50;
						 Vector3 curV = _player.moveTo (target, arriveAction);
						 // While GlobalVar.hooking is set, a zero vector returned by moveTo
						 // triggers a target switch.
						 if(curV.x == 0 && curV.y == 0 && curV.z==0 && GlobalVar.hooking)
						 {
							switchTarget();
						 }
						}
					    else
						{
					       FightArriveAction arriveAction = new FightArriveAction (selectedId);
					       arriveAction.skill = vo;
					       arriveAction.range = (int)maxR + validDistance - 50;
					       Vector3 curV = _player.moveTo (target, arriveAction);
					       if(curV.x == 0 && curV.y == 0 && curV.z==0 && GlobalVar.hooking)
					       {
						     switchTarget();
					         }
					   	  }
					}
						}
						else{
						
						// Skills without rush ranges simply walk toward the target, arriving
						// within validDistance - 50.
						FightArriveAction arriveAction = new FightArriveAction (selectedId);
						arriveAction.skill = vo;
						arriveAction.range = validDistance - 50;
						Vector3 curV = _player.moveTo (target, arriveAction);
						if(curV.x == 0 && curV.y == 0 && curV.z==0 && GlobalVar.hooking)
						{
							switchTarget();
						}
						}
			}
		}
	}


	/// <summary>
	/// 取消攻击
	/// </summary>
	public void cancelFight () 
	{
		// Only skill, attack or gather actions are interrupted. The queued skill is dropped and
		// the skill action state is disabled.
		if ((_player.curAction == PlayerActiveEnum.ACTIVE_SKILL)
		    || (_player.curAction == PlayerActiveEnum.ACTIVE_ATTACK)
			|| (_player.curAction == PlayerActiveEnum.ACTIVE_GATHER)
			) {
			_player.forceUpdate (PlayerActiveEnum.ACTIVE_STAND, false, -1);

			_nextSkill = 0;

			//bug退出战斗，停止前可动作
			_player.ac.disableActionState(ActionState.SKILL);

		}
	}

	public void forceClearNextSkill ()
	{
		_nextSkill = 0;
	}

	/// <summary>
	/// 结束本次攻击，进入下次攻击准备状态..
	/// </summary>
	public void endAction ()
	{

		// The player returns to standing before the queued skill replays. The replay goes straight
		// to _useSkill with target 0 and no tip, so useSkill's buff, action-state and safe-area
		// checks are not repeated.
		_player.forceUpdate (PlayerActiveEnum.ACTIVE_STAND, false, -1);
	
		//战斗中，如果下个技能存在，继续进行操作
		if (_nextSkill != 0) {
			_useSkill (_nextSkill, 0, false, true, false);

			_nextSkill = 0;
		}
	}
	

	/// <summary>
	/// 出技能
	/// </summary>
	/// <param name="skillData">技能数据</param>
	/// <param name="startPoint">技能作用的起点</param>
	/// <param name="target">技能作用的目标..</param>
	private void actSkill (SkillListVO skillData, Vector3 startPoint, ThingPlayer target, bool isAuto, bool isRush = false) {
		Transform uiCon = GameObject.Find ("uiContainer").transform;
		
		AttackVO data = new AttackVO();
		data.targets = new List<long>();
		data.attacker = _player.data.roleId;
		data.target = target != null ? target.data.roleId : 0;
		data.skillData = skillData;
		
		// The angle is the player's facing when there is no target or the target is the player;
		// otherwise it is the bearing from startPoint to the target. It is stored in radians, so
		// 90 becomes about 1.571.
		float angle = 0;
		if (target == null || target.data.roleId == _player.data.roleId) {
			angle = _player.direction;
		} else {
			angle = MathUtil.getDirectionByXY (startPoint.x, startPoint.z, target.currentPoint.x, target.currentPoint.z);
		}
		
		data.angle = angle * Mathf.PI / 180;
		// Jump casts count toward the limit that canJump checks, and they aim at the point the
		// player computes from attackDis.
		if (skillData.data.skill_type == SkillState.SKILLSTATE_JUMP) {
			_jumpCount++;
			data.targetPoint = _player.getJumpTargetPoint(skillData.data.attackDis);
		} else {
			// Aoe type 15 turns the player to the angle and aims attackDis ahead along it. For
			// example, angle 0 and range 300 aim 300 units along +x from startPoint.
			if (skillData.data.aoeType == 15) {
				//目标点表示方向..
				_player.direction = angle;
				double d = _player.direction * Math.PI / 180;
				float tx = (float)(skillData.data.attackDis * Math.Cos(d));
				float ty = (float)(skillData.data.attackDis * Math.Sin(d));
				data.targetPoint = new Vector3(tx + startPoint.x, startPoint.y, ty + startPoint.z);
			} else if (skillData.data.aoeType == Aoe.SELF) {
					data.targetPoint = startPoint;
			}else {
				if (target != null) {
					Vector3 targetPointShow = target.currentShowPoint * 100;
					data.targetPoint = targetPointShow;
				} else {
					data.targetPoint = startPoint;
				}
			}
		}
		
		//自动操作，如果不扣索引，则攻击列表为空
		if (skillData.data.object_from_server == 0) {
			// The client picks hits only when object_from_server is 0; otherwise targets stays
			// empty. Circle searches use the skill radius plus the caster's volume, and each
			// candidate's own volume is added inside getAttacksByRange.
			if (skillData.data.aoeType == Aoe.COVERD) {
				data.targets = getAttacksByRange (new Vector2(startPoint.x, startPoint.z), skillData.data.radius+_player.data.volume, skillData.data.object_num, isAuto, _attackTypes); 
				
			} else if (skillData.data.aoeType == Aoe.TARGET) {
				if (target != null) {
					data.targets = getAttacksByRange (new Vector2(target.currentPoint.x, target.currentPoint.z), skillData.data.radius + _player.data.volume, skillData.data.object_num, isAuto, _attackTypes);
				} else {
					data.targets = new List<long>();
					//瞬移技能可能没有目标
				}
				
				
			} else if (skillData.data.aoeType == Aoe.FAN) {
				if(target != null)
				{
                    _player.faceTarget(data.targetPoint, false);
				}
				// Fan hits use the player's facing, which is first turned toward the target point
				// when a target exists, with a half-angle of 45 degrees.
				data.targets = getAttacksByFan (new Vector2(startPoint.x, startPoint.z), _player.direction, skillData.data.radius+_player.data.volume, 45, skillData.data.object_num, isAuto, _attackTypes);
			}else if (skillData.data.aoeType == Aoe.LINEATTACK) {   //直线型怪物攻击
				// Line hits use fixed sizes: 100 forward along the facing and 250 to each side.
				if(target != null)
				{
					_player.faceTarget(data.targetPoint, false);
				}
				//width height
				data.targets = getAttacksByLine(_player,100,500, skillData.data.object_num, isAuto, _attackTypes);
            }else if (target != null) {
				// A single-target skill cast without a target hits nobody.
				data.targets.Add(target.data.roleId);
			}
		}


		//技能CD冷却 使用位置
		_lastSendTime = Time.realtimeSinceStartup;
		// _lastSendTime is set before sending, which starts the 0.3 s throttle in _useSkill.
		MsgUtil.callFunc ("PLAYER_ATTACK", data);


		_player.attack (data);
		
		// Only normal skills update lastSkillTime, and they use scaled game time, while cooldowns
		// use real time.
		if(data.skillData.data.skill_type == SkillState.SKILLSTATE_NORMAL)PlayerData.getInstance().skillData.lastSkillTime = Time.time;
		
		//重设技能冷却时间
		SkillListVO skData = PlayerData.getInstance().skillData.getSkillData (data.skillData.skillID);
		if (skData == null)
			return;
		// If the skill lookup fails, the attack has already gone out, but no cooldown or attack
		// timing is set.
		skData.updateUseTime (Time.realtimeSinceStartup);
		
		MsgUtil.callFunc ("SKILL_COOLDOWN", data.skillData.skillID);
		//使用怒气是将怒气置为0
		if(skillData.data.skill_type == SkillState.SKILLSTATE_ANGRY){
			PlayerData.getInstance().data.angry = 0;
			MsgUtil.callFunc("ANGRY_CHANGE");
		}
		
		setAttackTime (Time.realtimeSinceStartup, data.skillData.skillID, data.skillData.attack_step);
	}
	
	
	/// <summary>
	/// 设置攻击时间
	/// </summary>
	/// <param name="value">攻击发生的时间</param>
	public void setAttackTime (float value, int skillId, int step) {
		
		// skData is used without a null check, so skillId must be in the player's skill list.
		SkillListVO skData = PlayerData.getInstance().skillData.getSkillData (skillId);
		
		_attackTime = value;
		skData.attack_step = step;
		
		// The action time of this combo step drives both isFighting and canNextAttack.
		this.lastTime = skData.data.getActionTime(step);
		nextAttackTime = lastTime;
		int canMove = skData.data.can_move;
		int joyRot = skData.data.joyRot;
		this.curSkill = skillId;
		_player.ac.setActionState (ActionState.SKILL, 
			canMove == 1, 
			true, false, false, false,
			canMove == 1 || joyRot == 1, !(joyRot == 1), -1
		);


			timeToStop = skData.data.time_stop == 1;
		if(skData.data.skill_type == SkillState.SKILLSTATE_JUMP){
			// For jumps the fighting window closes after 0.1 s, while the next action still waits
			// the full action time.
			lastTime = 0.1f;
		}

		// Only one timer runs at a time. It ticks every 0.01 s until onAttackTimer removes it and
		// clears isRunning.
		if (!isRunning) {
			isRunning = true;
			FrameTimerManager.getInstance().add ("onAttackTimer", 0.01f, new TimeFrameItem.OnTick0 (onAttackTimer), -1, null, 10);
		}
		
		// The fighting state is set and pushed to the player only when it is not already on.
		if(!_player.usData.curState.getState(PlayerState.STATE_FIGHTING)){
			_player.usData.curState.setState(PlayerState.STATE_FIGHTING, true);
			_player.setState(_player.usData.curState, false);
		}
	}
	
    bool isRunning = false;

	/// <summary>
	/// 用于技能恢复到之前状态
	/// </summary>
	private bool timeToStop = false;

	/// <summary>
	/// 定时检查攻击间隔时间，完成、结束本次攻击（如果处于当前攻击状态）并进入下次攻击准备状态..
	/// 下次攻击状态是指，本次攻击结束与结束下个动作开始时间之和 = 上次攻击开始时间与结束上个动作开始时间之和
	/// </summary>
	private void onAttackTimer (float deltaTime = 0) {
		// endAction runs once the next action is allowed, as long as ActionState.SKILLED is not
		// active.
		if (canNextAttack && !_player.ac.isDoingAction(ActionState.SKILLED)) {
			this.endAction ();
		}

		// When the fighting window is over, the skill state and the timer are dropped. The next
		// setAttackTime starts the timer again.
		if (!isFighting && !_player.ac.isDoingAction (ActionState.SKILLED)) {
			_player.ac.disableActionState (ActionState.SKILL);
			
			FrameTimerManager.getInstance().removeCallback (new TimeFrameItem.OnTick0 (onAttackTimer));
			
			isRunning = false;
			
			//用于技能恢复到之前状态
			if (timeToStop) {
				timeToStop = false;
			}
			
		}
	}

	protected List<int> _attackTypes;

	public void actJumpCount(){
		_jumpCount++;
	}
	/// <summary>
	/// 判断角色是否能继续跳跃
	/// </summary>
	/// <returns></returns>
	public bool canJump(){
		// Jumping is blocked after the configured count, when the skill action is not allowed,
		// when buffs forbid movement, or when kongjuState equals PlayerState.CAN_USE.
		if(_jumpCount >= CommonConfig.getMaxJumpTime()){
			return false;
		}
		
		//无法行动状态
		if(!_player.ac.getCanDoAction(ActionState.SKILL)){
			return false;
		}
		
		//判断是否被禁止移动，判断空巨状态
		if(!_player.anData.getBuffCanDo(BuffDoType.MOVE) ||
		   _player.anData.kongjuState == PlayerState.CAN_USE){
			return false;
		}
		
		return true;
	}
	private int _jumpCount = 0;
	/// <summary>
	/// 清除跳跃次数..
	/// </summary>
	public void clearJumpCount()
	{
		_jumpCount = 0;
	}

	/// <summary>
	/// AOE,圆形
	/// </summary>
	public List<long> getAttacksByRange (Vector2 target, float dis, int maxNum, bool isAuto, List<int> incl) {
		List<long> targets = new List<long> ();
		
		List<long> ids = ThingUtil.instance.getThingIds ();
		int len = ids.Count;
		for (int i = 0; i < len; i++) {
			AnimalPlayer player = ThingUtil.instance.getThingById (ids [i]) as AnimalPlayer;
			if (player == null){
				continue;
			}
			
			if(incl.IndexOf(player.data.kind) == -1){
				continue;
			}
			
			//检查目标..
			if (!ThingUtil.instance.isTargetSuit (player.anData.roleId, isAuto)) {
				continue;
			}
			
			// Things are checked in list order, and the search stops at maxNum. Distance is
			// truncated to int first, so 240.9 counts as 240 against dis plus the candidate's
			// volume.
			int curDis = (int)Vector2.Distance (new Vector2(player.currentPoint.x, player.currentPoint.z), target);
			if (curDis <= dis + player.data.volume) {
				targets.Add (player.data.roleId);
				if (targets.Count >= maxNum) {
					break;
				}
			}
		}
		return targets;
	}
	
	/// <summary>
	/// AOE, 扇形..
	/// </summary>
	public List<long> getAttacksByFan (Vector2 curPoint, float dir, int dis, float angle, int maxNum, bool isAuto, List<int> incl) {
		List<long> targets = new List<long> ();
		
		List<long> ids = ThingUtil.instance.getThingIds ();
		int len = ids.Count;
		
		// Facing is held as an integer vector scaled by 1000, so 0 degrees gives (1000, 0).
		// danjiao is the cosine of the half-angle.
		double d = dir * Math.PI / 180;

		int dirX = (int)((float)Math.Cos (d)*1000);
		int dirY = (int)((float)Math.Sin (d)*1000);
		float danjiao = (float)Math.Cos (angle * Math.PI / 180);
		for (int i = 0; i < len; i++) {
			AnimalPlayer player = ThingUtil.instance.getThingById (ids [i]) as AnimalPlayer;
			
			if (player == null){
				continue;
			}
			
			if(incl.IndexOf(player.data.kind) == -1){
				continue;
			}
			
			//检查目标..
			if (!ThingUtil.instance.isTargetSuit (player.anData.roleId, isAuto)) {
				continue;
			}
			
			int dx = (int)(player.currentPoint.x - curPoint.x);
			int dy = (int)(player.currentPoint.z - curPoint.y);
			
			//不在方形内..
			int tmpDis2 = dis + player.data.volume;
			
			if (dx > tmpDis2 || dy >= tmpDis2) {
				continue;
			}
			
			int dis2 = dx * dx + dy * dy;
			if (dis2 >= tmpDis2 * tmpDis2) {
				continue;
			}
			
			float dis3 = (float)Math.Sqrt (dis2);
			// Candidates with a squared distance below 8 are accepted without the angle test,
			// which avoids dividing by a near-zero length.
			if (dis2 >= 8) {
				//在范围内..
				if ((dx * dirX + dy * dirY) / 1000 / dis3 < danjiao) {
					continue;
				}
			}
			
			targets.Add (player.data.roleId);
			if (targets.Count >= maxNum) {
				break;
			}
		}
		
		return targets;
	}


    /// <summary>
    /// 直线型怪物攻击
    /// </summary>
    /// <returns>The attacks by line.</returns>
    /// <param name="player">Player.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="maxNum">Max number.</param>
    /// <param name="isAuto">If set to <c>true</c> is auto.</param>
    /// <param name="incl">Incl.</param>
    public List<long> getAttacksByLine(ThingPlayer player, int width, int height, int maxNum, bool isAuto, List<int> incl)
	{
		List<long> targets = new List<long> ();
		
		List<long> ids = ThingUtil.instance.getThingIds ();
		int len = ids.Count;
		
		double d = player.direction * Math.PI / 180;
		
		Vector2 line = new Vector2((float)Math.Cos (d), (float)Math.Sin(d));



        Vector2 o2c;
        o2c = new Vector2();
		
		// c is half of height, so height 500 allows 250 on either side of the facing line.
		float c = height / 2;
		
		for (int i = 0; i < len; i++) {
			AnimalPlayer thing = ThingUtil.instance.getThingById (ids [i]) as AnimalPlayer;
			
			if (thing == null){
				continue;
			}
			
			if(incl.IndexOf(thing.data.kind) == -1){
				continue;
			}
			
			//检查目标..
			if (!ThingUtil.instance.isTargetSuit (thing.anData.roleId, isAuto)) {
				continue;
			}
			
			o2c.Set (thing.currentPoint.x - player.currentPoint.x, thing.currentPoint.z - player.currentPoint.z);
			// o2p is the distance along the facing and ct the distance from that line. For
			// example, a thing 60 ahead and 80 aside has o2p 60 and ct 80.
			float o2p = o2c.x * line.x + o2c.y * line.y;
			if(o2p < 0 || o2p > width) {
				continue;
			}
			
			float ct = (float)Math.Sqrt (o2c.x * o2c.x + o2c.y * o2c.y - o2p * o2p);
			if (ct <= c ) {
				targets.Add (thing.data.roleId);
				if (targets.Count >= maxNum) {
					break;
				}
			}
			
		}
		
		return targets;
	}
	
}
