/*
 * Memoizes strings built by linkStr or by number conversion in four dictionaries, keyed by an int
 * code, a string, a pair of strings, or the number itself. The first request for a key builds and
 * stores the value; later requests return the stored value and ignore their arguments, so a key's
 * text stays fixed unless resetString overwrites a two-level entry. All access goes through the
 * lazily created single instance.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

/// <summary>
/// description:字符串缓存池，预先缓存字符串，需要的时候直接通过Key获取，lua端没有其缓存池
/// </summary>
public class StringCache {
    private static StringCache _instance;
    private Dictionary<String, String> strTodic=new Dictionary<string, string>();
    /// <summary>
    /// Two-level cache; it is the only map whose entries can be replaced afterwards, through
    /// resetString.
    /// </summary>
    private Dictionary<String, Dictionary<String,String>> dStrTodic = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<int, String> intTodic = new Dictionary<int, string>();
    private Dictionary<int, String> numStrDic = new Dictionary<int, string>();

    //lua中StringManager类中的LinkStr属性
    public const int LINK_STR_Profile=1;
    public const int LINK_STR_Format = 2;
    public const int LINK_STR_NONE = 3;
    public const int LINK_AUDIO_URL = 4;
    public const int LINK_IMG_URL = 5;

    //lua中StringManager类，获取字符串传递的第一个参数type
    public const int PET_SKILL = 1;
    public const int FAQI_SKILL = 2;
    public const int PLAYER_HEAD = 3;
    public const int VIP = 4;
    public const int EXP = 5;
    public const int EQU_SRC = 6;
    public const int EQU_MODEL = 7;
    public const int TARGET_BLOOD = 8;
    public const int SOUND_LEN = 9;
    public const int EXP_VIP_NUM = 10;

    public const int ADD_TO_NUM = 100;

    public static StringCache getInstance() {
        if (_instance == null) {
            _instance = new StringCache();
        }
        return _instance;
    }

    /// <summary>
    /// 调用LUA中NG_Framework\work\DataBase\StringManager.lua类中的getInstance().LinkStr( linkType, arr[0]...)方法
    /// </summary>
    private String linkStr( int linkType, params  string[] arr) {
        //4和5为link，其他为string
        if (linkType == LINK_STR_Profile) {
            return LanUtil.StringProfile(arr);
        }else if (linkType == LINK_STR_Format) {
            return LanUtil.formateStr(arr);
        } else if (linkType == LINK_AUDIO_URL) {
            // Audio and image types use only arr[0] to resolve a path.
            return UrlManager.GetAudioPath(arr[0]);
        } else if (linkType == LINK_IMG_URL) {
            return UrlManager.GetImagesPath(arr[0]);
        }
        // LINK_STR_NONE and any unrecognised type fall through here and return the first argument
        // unchanged; an empty arr throws IndexOutOfRangeException at this point.
        return arr[0];
    }

    /// <summary>
    /// 缓存字符串(本地读取参数和动态替换参数后的字符串)
    /// </summary>
    /// <param name="type"></param>
    /// <param name="subType"></param>
    /// <param name="linkType"></param>
    /// <param name="arr"></param>
    /// <returns></returns>
    public String getCacheString(int type, int subType, int linkType, params String[] arr) {
        // Packs type and subType into one key, e.g. type 3 with subType 25 gives 3025; keys stay
        // distinct only while subType lies between 0 and 999, since type 1 with subType 1000 and
        // type 2 with subType 0 both give 2000.
        int key = type * 1000 + subType;
        if (!intTodic.ContainsKey(key)) {
            intTodic[key] = linkStr( linkType, arr);
        }
        return intTodic[key];
    }

    /// <summary>
    /// 缓存字符串（如“src = src = "Assets/_work_/DynamicAssets/Face/test" height=113 width=110”）
    /// </summary>
    /// <param name="key"></param>
    /// <param name="linkType"></param>
    /// <param name="arr"></param>
    /// <returns></returns>
    public String getCacheString(String key, int linkType, params string[] arr) {
        if (!strTodic.ContainsKey(key)) {
            strTodic[key] = linkStr( linkType, arr);
        }
        return strTodic[key];
    }

    /// <summary>
    /// 二维map形式缓存字符串
    /// </summary>
    public String getCacheString(String key, String sub_key, int linkType, params string[] arr) {
        if (!dStrTodic.ContainsKey(key)) {
            dStrTodic[key] = new Dictionary<string, string>();
        }
        if (!dStrTodic[key].ContainsKey(sub_key)) {
            dStrTodic[key][sub_key] = linkStr( linkType, arr);
        }
        return dStrTodic[key][sub_key];
    }

    /// <summary>
    /// 重写二维字符串内容
    /// </summary>
    public void resetString(String key, String sub_key, String target) {
        // Only replaces an existing entry; a missing key or sub_key leaves the cache unchanged
        // instead of adding one.
        if (dStrTodic.ContainsKey(key) && dStrTodic[key].ContainsKey(sub_key)) {
            dStrTodic[key][sub_key] = target;
        }
    }

    /// <summary>
    /// Reports whether a two-level entry exists without creating one, unlike getCacheString.
    /// </summary>
    public bool checkInDstr(String key, String sub_key) {
        if (!dStrTodic.ContainsKey(key)) {
            return false;
        }
        if (!dStrTodic[key].ContainsKey(sub_key)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 缓存根据数值转成需要任意数量的字符串
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public String getNumStr(int num) {
        // Reuses one string object per integer, so repeated conversions of the same number
        // allocate nothing after the first; the dictionary grows with each distinct number and is
        // never trimmed.
        if (!numStrDic.ContainsKey(num)) {
            numStrDic[num] = num.ToString();
        }
        return numStrDic[num];
    }
}
