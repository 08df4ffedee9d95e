using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.game.manager
{
    /// <summary>
    /// Opens (action 1), closes (2) or toggles (0) the window named by WIN_SHOW_HIDE's WinParam.type,
    /// a global class of the game assembly, built once. A close that carries data (CodeUpdate's
    /// loading progress) shows that data: only a close without data closes.
    /// </summary>
    public class WindowManager
    {
        private static WindowManager _instance;
        private Dictionary<string, Window> wins = new Dictionary<string, Window>();

        public static WindowManager getInstance()
        {
            if (_instance == null) _instance = new WindowManager();
            return _instance;
        }

        public void init()
        {
            MsgUtil.addEventListener("WIN_SHOW_HIDE", onShowHide);
        }

        private Window getWindow(string type)
        {
            Window win;
            if (!wins.TryGetValue(type, out win))
            {
                Type t = typeof(Window).Assembly.GetType(type);
                if (t == null || !t.IsSubclassOf(typeof(Window))) return null;
                wins[type] = win = (Window)Activator.CreateInstance(t);
            }
            return win;
        }

        private void onShowHide(object param)
        {
            WinParam wp = (WinParam)param;
            Window win = getWindow(wp.type);
            if (win == null)
            {
                Debug.Log("WindowManager: no window " + wp.type);
                return;
            }
            bool open = wp.action == WinParam.ACTION_OPEN || (wp.action == WinParam.ACTION_AUTO ? !win.isShow : wp.data != null);
            if (open) win.show(wp.data);
            else win.hide();
        }
    }
}
