/*
 * Measures the distance between two points chosen through setPos, and can show a scalable cylinder
 * on the role. startDis(true) subscribes to "SHOW_CIRCLE" and "CIRCLE_CHANGE", while
 * startDis(false) unsubscribes and destroys every marker. setPos calls alternate on checkNum: the
 * first records the start, and the second reports the end point and the integer distance through
 * MsgUtil. Positions are reported scaled by 100, and each point gets a cube marker.
 */
using UnityEngine;

public class CalDistanceMananger
{
    private static CalDistanceMananger _instance;

    static public CalDistanceMananger getInstance()
    {
        if (_instance == null)
        {
            _instance = new CalDistanceMananger();
        }
        return _instance;
    }

    private GameObject startObj;
    private GameObject endObj;
    private GameObject circleObj;
    /// <summary>
    /// A value of 0 means the next setPos records a start point; 1 means it records the end.
    /// startDis resets it.
    /// </summary>
    private int checkNum = 0;
    private Vector3 startPoint = new Vector3();


    public void startDis(bool val)
    {
        checkNum = 0;
        if (!val)
        {
            if (startObj != null)
            {
                GameObject.Destroy(startObj);
                startObj = null;
            }
            if (endObj != null)
            {
                GameObject.Destroy(endObj);
                endObj = null;
            }
            if (circleObj != null)
            {
                GameObject.Destroy(circleObj);
                circleObj = null;
            }
            MsgUtil.removeEventListener("SHOW_CIRCLE", onShowCircle);
            MsgUtil.removeEventListener("CIRCLE_CHANGE", onCircleChange);

        }
        else
        {
            MsgUtil.addEventListener("SHOW_CIRCLE", onShowCircle);
            MsgUtil.addEventListener("CIRCLE_CHANGE", onCircleChange);
        }
    }

    private void onShowCircle(object o)
    {
        // The payload is parsed from its string form, so "True" or "false" work and any other text
        // throws a FormatException.
        bool show = bool.Parse(o.ToString());
        if (show)
        {
            if (circleObj == null)
            {
                circleObj = ceateCircle();
            }
            circleObj.SetActive(true);
        }
        else
        {
            if (circleObj != null)
            {
                circleObj.SetActive(false);
            }
        }
    }

    private void onCircleChange(object o)
    {
        if (circleObj != null)
        {
            // The received value is treated as a radius in the ×100 unit. For example, 150 doubles
            // to 300 and gives an x/z scale of 3. Unity's cylinder primitive is 1 unit wide, so
            // the result is 3 units across.
            int val = 2 * int.Parse(o.ToString());
            circleObj.transform.localScale = new Vector3(val / 100f, 0.02f, val / 100f);
        }
    }

    public void setPos(Vector3 pos)
    {
        // Positions are compared in the ×100 unit. The start is truncated to integers but the end
        // is not, so a start x of 1.234 is stored as 123, an end x of 2.0 becomes 200, and the
        // reported distance is 77.
        pos = pos * 100;

        if (checkNum == 0)
        {
            startPoint.Set((int)pos.x, (int)pos.y, (int)pos.z);
            checkNum++;
            MsgUtil.callFunc("START_POINT", (int)pos.x + ", " + (int)pos.y + ", " + (int)pos.z);

            if (startObj == null)
            {
                startObj = ceateCube();
            }
            startObj.SetActive(true);
            // Dividing by 100 converts back to world scale for the marker's local position under
            // the "Thing" container.
            startObj.transform.localPosition = pos / 100f;

            if (endObj != null)
            {
                endObj.SetActive(false);
            }
        }
        else
        {
            checkNum = 0;
            MsgUtil.callFunc("END_POINT", (int)pos.x + ", " + (int)pos.y + ", " + (int)pos.z);
            int dis = (int)Vector3.Distance(pos, startPoint);
            MsgUtil.callFunc("POINT_DIS", dis);

            if (endObj == null)
            {
                endObj = ceateCube();
            }
            endObj.SetActive(true);
            endObj.transform.localPosition = pos / 100f;
        }
    }


    private GameObject ceateCube()
    {
        GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
        GameObject g = ContainerUtil.getConainer("Thing");
        obj.transform.parent = g.transform;
        obj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        return obj;
    }

    private GameObject ceateCircle()
    {
        GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        // The circle is attached to the role's root, 1 unit up, so it follows the role.
        ThingPlayer tp = ThingUtil.instance.getThingById(GlobalVar.roleId);
        obj.transform.parent = tp.root.transform;
        obj.transform.localPosition = new Vector3(0, 1, 0);
        obj.transform.localScale = new Vector3(1, 0.02f, 1);
        return obj;
    }
}
