/*
 * Keeps per-player client state behind a shared instance: role data, VIP data, skill data, sort
 * data, the selected target id and a string-keyed table of integer settings. Each sub-object is
 * built by its getter on first access, and dispose drops them so that the next access builds fresh
 * ones. The selectedId setter keeps the selected flag on scene things in step, clearing it on the
 * old thing and setting it on the new one. The settings table is filled with defaults on the first
 * read or write, and unknown keys read as 0.
 */
using System.Collections.Generic;
using LuaInterface;
using MyGame;
public class PlayerData
{
    private static PlayerData _instance;
    /// <summary>
    /// Builds the instance on the first call and returns that same object on every later call;
    /// dispose clears its parts but not the instance itself.
    /// </summary>
    public static PlayerData getInstance()
    {
        if (_instance == null)
        {
            _instance = new PlayerData();
        }
        return _instance;
    }

    public long collectId = 0;
    private long _selectedId;
    public float changeSceneTime = 0;
    
    private RoleData _data;

    /// <summary>
    /// Clears each lazily built part so that the next getter call builds a new one; selectedId,
    /// collectId and changeSceneTime keep their values.
    /// </summary>
    public void dispose()
    {
        if (_skillData != null)
        {
            _skillData.Reset();
            _skillData = null;
        }
        if (settingDic != null)
        {
            settingDic.Clear();
            settingDic = null;
        }
        if (_thingSortData != null)
        {
            _thingSortData.dispose();
            _thingSortData = null;
        }
        _data = null;
        _vipData = null;
    }
    
    public RoleData data
    {
        get{
            if(_data == null) {
                _data = new RoleData();
                _data.mustShow = true ;
            }
            return _data;
        }
        
    }
    
    private ThingSortData _thingSortData;

    [NoToLua]
    public ThingSortData thingSortData
    {
        get
        {
            if (_thingSortData == null)
            {
                _thingSortData = new ThingSortData();
            }
            return _thingSortData;
        }
    }

    public long selectedId
    {
        get{return _selectedId;}
        set
        {
            // Assigning the current id again returns at once, so no scene flags are touched.
            if(_selectedId == value) return ;
            ThingPlayer thplayer ;
            // An id of 0 means nothing is selected, so there is no previous thing to clear.
            if(_selectedId != 0){
                thplayer = ThingUtil.instance.getThingById(_selectedId);
                if(thplayer != null) thplayer.selected = false;
            }
            _selectedId = value ;
            // The new id is looked up even when it is 0; if the lookup finds no thing, nothing is
            // flagged.
            thplayer = ThingUtil.instance.getThingById(_selectedId);
            if(thplayer != null) thplayer.selected = true ;
        }
    }

    private VipData _vipData;
    public VipData vipData
    {
        get
        {
            if (_vipData == null)
            {
                _vipData = new VipData();
            }
            return _vipData;
        }
    }

    private SkillDataCenter _skillData;
    [NoToLua]
    public SkillDataCenter skillData
    {
        get
        {
            if (_skillData == null)
            {
                _skillData = new SkillDataCenter();
            }
            return _skillData;
        }
    }

    private Dictionary<string, int> settingDic = null;
    /// <summary>
    /// The defaults are loaded before the write, so the first set does not leave the table holding
    /// only this one key.
    /// </summary>
    public void setSettingValue(string key, int val)
    {
        if (settingDic == null)
        {
            initSettingData();
        }
        settingDic[key] = val;
    }
        
    public int getSettingValue(string key)
    {
        if (settingDic == null)
        {
            initSettingData();
        }
        // Keys that are absent, including any key without a default, read as 0.
        if (false == settingDic.ContainsKey(key))
        {
            return 0;
        }
        return settingDic[key];
    }

    private void initSettingData()
    {
        // Replaces any existing table with one that holds only these defaults.
        settingDic = new Dictionary<string, int>();

        settingDic["IS_PLAY_MUSIC"] = 1;
        settingDic["MUSIC_VOLUME"] = 50;
        settingDic["IS_PLAY_SOUND"] = 1;
        settingDic["SOUND_VOLUME"] = 50;
        settingDic["SCREEN_TYPE"] = 1;
        settingDic["FLUENCY_TYPE"] = 2;
        settingDic["SHOW_QUALITY"] = 30;
        settingDic["SHOW_PLAYER_NUM"] = 10;
        settingDic["SHOW_MONSTER_NUM"] = 10;
        settingDic["SHIELD_OTHER_SKILL"] = 0;
        settingDic["SHIELD_OTHER_PET"] = 0;
        settingDic["SHIELD_MYEFFECT"] = 0;

        settingDic["IS_SHOCK"] = 0;
    }

    /**
     * 判断主角是否有能施放的瞬移技能，如果有返回可施放技能ID，如果没有返回0
     */
    public int isDoingCanMoveSkill()
    {
        RolePlayer roleSelf = ThingUtil.instance.getThingById(GlobalVar.roleId) as RolePlayer;
        // 0 while the role object is not created, as during a scene change.
        if (roleSelf != null && roleSelf.ac.isDoingAction(ActionState.SKILL) && roleSelf.ac.getCanDoAction(MoveAction.MOVE))
        {
            // The id comes from the fight control's current skill, which is the skill being
            // performed at this moment.
            return roleSelf.fightControl.curSkill;
        }
        return 0;
    }
    
}
