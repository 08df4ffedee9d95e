using UnityEngine;

/// <summary>
/// A thing in the scene: its data, its root object under "Thing" with the model (avatar) in it, its position
/// in pixel units (metres x 100, y up) and its direction in degrees over x/z (0 = +x, 90 = +z).
/// </summary>
public class ThingPlayer
{
    public GameObject root;
    public bool selected;
    protected ThingData _data;
    protected Vector3 _currentPoint;
    protected float _currDir;
    protected GameObject _avatar;
    private LoadParam bodyParam;

    public ThingPlayer(GameObject p = null)
    {
        root = p != null ? p : new GameObject("thing");
        root.transform.parent = ContainerUtil.getConainer("Thing").transform;
    }

    public ThingData data
    {
        get { return _data; }
        set { _data = value; }
    }

    public GameObject avatar
    {
        get { return _avatar; }
    }

    public Vector3 currentPoint
    {
        get { return _currentPoint; }
    }

    // Where it shows, in metres.
    public Vector3 currentShowPoint
    {
        get { return root.transform.position; }
    }

    public float direction
    {
        get { return _currDir; }
        set
        {
            _currDir = value;
            root.transform.localEulerAngles = new Vector3(0, 90 - value, 0);
        }
    }

    // With toLand the height is taken from the walkable cell under the point.
    public virtual void setPosPoint(float px, float py, float pz, bool toLand = true)
    {
        if (toLand)
        {
            CrossPlaneData c = Scene3DControl.getInstance().getCellByPos(new Vector3(px, py, pz));
            if (c != null) py = c.pos.y;
        }
        placeAt(new Vector3(px, py, pz));
    }

    protected void placeAt(Vector3 p)
    {
        _currentPoint = p;
        root.transform.localPosition = p * 0.01f;
    }

    // Loads the model bundle; loadBodyComplete puts it under root.
    public void loadBody()
    {
        LoadManager.getInstance().Load(LoadManager.TYPE_U3D, UrlManager.fixFileSuffix("/model/role"), loadBodyComplete, null, 50);
    }

    public virtual void loadBodyComplete(LoadRequest lr, object obj)
    {
        bodyParam = LoadManager.getInstance().getResource(lr, "thing");
        _avatar = ((U3dLoadParam)bodyParam).getGameObject("role");
        _avatar.transform.parent = root.transform;
        _avatar.transform.localPosition = Vector3.zero;
        _avatar.transform.localRotation = Quaternion.identity;
    }

    // Removes the model.
    public void clearRes()
    {
        if (_avatar == null) return;
        LoadManager.getInstance().returnResource(bodyParam, "thing", "role", _avatar);
        _avatar = null;
    }

    public virtual void frameScript(float deltaTime = 0)
    {
    }

    public virtual void dispose()
    {
        EffectManager.getInstance().checkDisposeEffect(this);
        clearRes();
        Object.Destroy(root);
    }
}
