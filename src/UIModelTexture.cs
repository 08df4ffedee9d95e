/*
 * Shows an effect model in the UI by rendering it off-screen into a RenderTexture that an Image
 * displays. init builds, in this order, the render texture, a camera that draws layer 5 into it,
 * the Image that shows the texture, a root object under the camera and a UIEffect under that root.
 * UIEffect's default show layer is also 5. The setters then adjust these parts, and several of
 * them (camera view and position, image depth, active state, action) dereference them without
 * checks, so init must run first. An optional almost transparent sprite near the image lets the
 * user drag horizontally to spin the root.
 */
using UnityEngine;

public class UIModelTexture
{
    private GameObject _parent;
	private GameObject _uiEffectCamGo;
	private RenderTexture _renderTexture;
	private Camera _uiEffectCam;
	private UIEffect _uiEffect = null;
	private GameObject _root = null;
	private Image _effectImage;
	private Vector2 _imgPos;
	private int _imgDepth = 0;
	private Vector3 _modelAngle;
	private float _modelScale;

    public UIEffect uiEffect { get { return _uiEffect; } }

	public UIModelTexture ()
	{
	}
	public GameObject root { get { return _root; } }

	/// <summary>
	/// Calling it again builds a new render texture and camera and replaces the image and root; the
	/// old render texture is destroyed.
	/// </summary>
	public void init (GameObject parent, Vector2 imgPos, Vector2 imgSize, int imgDepth, Vector3 modelAngle, Vector2 modelOffset, float modelScale=360f)
	{
		_parent = parent;
		_imgPos = imgPos;
		_modelAngle = modelAngle;
        _modelScale = modelScale;
        _imgDepth = imgDepth;
        if (_renderTexture != null)
        {
            GameObject.Destroy(_renderTexture);
        }
        // The size is truncated to whole pixels, and the texture gets a 16-bit depth buffer.
        _renderTexture = new RenderTexture((int)imgSize.x, (int)imgSize.y, 16);
        createCamera(_renderTexture);

        if (_effectImage != null)
        {
            _effectImage.dispose();
        }
		_effectImage = UICreate.createImage (_parent, "", (int)imgPos.x, (int)imgPos.y , (int)imgSize.x, (int)imgSize.y);
		_effectImage.mainContent.name = "effectImage";
		// The image samples the render texture directly, so it shows whatever the camera draws
		// into it.
		_effectImage.uiwidget.mainTexture = _renderTexture;
		_effectImage.depth = _imgDepth;

		if(_root!=null) {
			GameObject.Destroy(_root);
		}
        // The root is a child of the camera object, so setCamPos moves it together with the
        // camera.
        _root = UICreate.createGameObject(_uiEffectCamGo, modelOffset.x, modelOffset.y, 5000);
		_root.transform.localEulerAngles = Vector3.zero;
		_root.name = "uiEffectRoot";
		
        _uiEffect = UICreate.createUIEffect(_root);
		// One scale value, 360 by default, is applied on all three axes.
		_uiEffect.setSacle (modelScale, modelScale, modelScale);
		// The angle is set on the effect, while dragging turns _root, so the two rotations
		// combine.
		_uiEffect.mainContent.transform.localEulerAngles = _modelAngle;
	}

	//渲染特效相机
	private void createCamera (RenderTexture rt)
	{
		if (_uiEffectCamGo != null) {
			// Destroying the old camera object also destroys its children, including the previous
			// root.
			GameObject.Destroy (_uiEffectCamGo);
		}
		_uiEffectCamGo = UICreate.createGameObject (_parent, -10000, 0, 0);
		_uiEffectCamGo.name = "uiEffectCam";
		_uiEffectCam = _uiEffectCamGo.AddComponent<Camera> ();
		_uiEffectCam.clearFlags = CameraClearFlags.SolidColor;
		// A narrow 15-degree view and a far clip of 30 frame a small area in front of the camera.
		_uiEffectCam.depth = 2;
		_uiEffectCam.fieldOfView = 15;
		_uiEffectCam.farClipPlane = 30;
		_uiEffectCam.cullingMask = 1 << 5;
		_uiEffectCam.targetTexture = rt;
	}
	
	private bool _rotEnable = false;
	/// <summary>
	/// Uses the same drag scheme as UIEffect but turns _root, so it works before the model loads,
	/// as long as init has run.
	/// </summary>
	void onMouseDown (GameObject go)
	{
		if(_uiEffect == null){
			return ;
		}
		if(!isRotStart){
			isRotStart = true;
			startPos = Input.mousePosition.x;
			startRot = _root.transform.localEulerAngles.y;
			FrameTimerManager.getInstance().add("modelRot", 0.001f, onModelRoting,-1,null,10);
		}
	}
	void onMouseUp (GameObject go)
	{
		if(isRotStart){
			isRotStart = false;
			FrameTimerManager.getInstance().removeCallback(onModelRoting);
		}
	}
	/// <summary>
	/// For example, a press at x=200 with yaw 0, dragged to x=150, gives a yaw of 50.
	/// </summary>
	private void onModelRoting (float val)
	{
		float offx = Input.mousePosition.x - startPos;
		float angle = startRot - offx;
		_root.transform.localEulerAngles = new Vector3 (0, angle, 0);
	}
	private bool isRotStart = false;
	private float startRot = 0;
	private float startPos = 0;
	
	private AtlasImage _rotBg;
	public void setRotEnable (bool val, float px, float py, int width, int height,int depth)
	{
		// Handlers are attached only when switching from disabled to enabled, so repeated calls
		// with true only move and resize the area. The area is placed at _imgPos plus the offset,
		// so it does not follow a later setImgPos.
		if(val){
			if(_rotBg == null){
				_rotBg = UICreate.createUIAtlasImage (_parent, "iconantlas1","xxpzdi",0,0,400,400);
				_rotBg.mainContent.name = "rotBg";
			}
			_rotBg.SetDimensions(width,height) ;
			_rotBg.setDepth(depth);
			_rotBg.setLocation(_imgPos.x + px,_imgPos.y + py) ;
			_rotBg.mainContent.transform.localScale = Vector3.one ;
			_rotBg.alpha = 0.01f;
			if(_rotEnable!=val){
				_rotBg.addClickFuntion(onMouseDown);
				_rotBg.addMouseUpFuntion(onMouseUp) ;	
			}
		}else{
			if(_rotBg != null){
				_rotBg.removeClickFuntion(onMouseDown);
				_rotBg.removeClickFuntion(onMouseUp) ;
				_rotBg.clearListener();
			}
		}
		_rotEnable = val;
	}
	public void setCamView (float view)
	{
		_uiEffectCam.fieldOfView = view;
	}

	public void setCamPos (float pos_x, float pos_y, float pos_z)
	{
		_uiEffectCamGo.transform.localPosition = new Vector3 (pos_x, pos_y, pos_z);
	}

	public void setImgDepth (int depth)
	{
		_effectImage.depth = depth;
	}

	public void setImgSize (int width, int height)
	{
        if(_effectImage != null)
		{
            _effectImage.SetDimensions(width, height);
        }
    }

	public void setImgPos (float pos_x, float pos_y)
	{
		// The position is stored even before init, and a later setRotEnable places the drag area
		// from it.
		_imgPos = new Vector2 (pos_x, pos_y);
        if(_effectImage != null)
        {
            _effectImage.mainContent.transform.localPosition = _imgPos;
        }
	}

	public void setModelAngle (float angle_x, float angle_y, float angle_z)
	{
		_modelAngle = new Vector3 (angle_x, angle_y, angle_z);
		if (_uiEffect != null) {
			_uiEffect.mainContent.transform.localEulerAngles = _modelAngle;
		}
	}

	public void setModelOffset (float offset_x, float offset_y)
	{
		if(_root!=null) {
			// Keeps z at 5000, the same depth that init uses.
			_root.transform.localPosition = new Vector3 (offset_x, offset_y, 5000);
		}
	}

	public void setEffectPos (float pos_x, float pos_y, float pos_z)
	{
		if (_uiEffect != null) {
			_uiEffect.mainContent.transform.localPosition = new Vector3 (pos_x, pos_y, pos_z);
		}
	}

	public void setUrl (string url, string modelName)
	{
		// Ignored before init, since there is no effect to forward the call to.
		if (_uiEffect != null) {
			_uiEffect.setUrl (url, modelName);
		}
	}

	/// <summary>
	/// Only disposes the drag area and stops the drag timer; the camera, image, render texture and
	/// root stay.
	/// </summary>
	public void dispose ()
	{
		if (_rotBg != null) {
			_rotBg.dispose();
		}
		FrameTimerManager.getInstance().removeCallback(onModelRoting);
	}

	public void setEffectActive (bool isActive)
	{
		_effectImage.uiwidget.gameObject.SetActive (isActive);
		// Deactivating the camera object stops it from rendering into the texture.
		_uiEffectCamGo.SetActive (isActive);
		if(_rotBg!=null)
		{
			_rotBg.uiwidget.gameObject.SetActive(isActive);
		}
	}

	public void setAction (int value)
	{
		// Forwards to the effect, which also stores the value for a model that is still loading.
		_uiEffect.setAction (value);
	}
}
