/*
 * Builds a UI tree from a flat list of item descriptions that a subclass supplies by overriding
 * getSkinList; the base list is null, so the base class builds nothing. buildSkin walks the list
 * in order and creates each item under the GameObject registered for its parent name, then
 * registers the new item's GameObject under its own name; the root is registered as "content".
 * Because parents are found by name in that map, every item must come after its parent in the
 * list. Each non-container item is also stored by name in the caller's skinItems, and a repeated
 * name overwrites the earlier entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBaseSkin
{
	/// <summary>
	/// Type codes compared against UIItemStruct.type in buildSkin; UI_COSTOM has no case there, so
	/// items of that type create nothing.
	/// </summary>
	public const int UI_CONTAINER = 1;
	public const int UI_SPRITE = 2;
	public const int UI_LABEL = 3;
	public const int UI_CHECKBOX = 4;
	public const int UI_BUTTON = 5;
	public const int UI_COSTOM = 6;
	public const int UI_TEXTINPUT = 7;
	public const int UI_IMAGE = 8;
	public const int UI_PB = 9;

	public void buildSkin (GameObject go, Dictionary<string, UIComponent> skinItems)
	{
		List<UIItemStruct> dataList = getSkinList ();
		if (dataList != null) {
			int len = dataList.Count;
			
			// The name map exists only for one build, so an item can only use as its parent a name
			// registered earlier in the same list.
			Dictionary<string, GameObject> dic = new Dictionary<string, GameObject> ();
			dic ["content"] = go;
			for (int i = 0; i < len; i++) {
				UIItemStruct data = dataList [i];
				// A type code with no matching case falls through the switch and creates nothing.
				switch (data.type) {
				// Containers are only registered as possible parents and are not added to
				// skinItems.
				case UI_CONTAINER:
					createContaner (dic, data);
					break;
				case UI_SPRITE:
					skinItems [data.name] = createUIAtlasImage (dic, data);
					break;
				case UI_LABEL:
					skinItems [data.name] = createLabel (dic, data);
					break;
				case UI_CHECKBOX:
					skinItems [data.name] = createCheckBox (dic, data);
					break;
				case UI_BUTTON:
					skinItems [data.name] = createButton (dic, data);
					break;
				case UI_TEXTINPUT:
					skinItems [data.name] = createInput (dic, data);
					break;
				case UI_IMAGE:
					skinItems [data.name] = createImage (dic, data);
					break;
				case UI_PB:
					skinItems [data.name] = createProgressBar (dic, data);
					break;
				}
			}
		}
	}
	
	private void createContaner (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		// objList[data.parent] throws KeyNotFoundException if no earlier item registered that
		// parent name.
		GameObject contaner = UICreate.createGameObject (objList [data.parent], data.x, data.y, data.z);
		contaner.name = data.name;
		objList [data.name] = contaner;
	}
	
	private UIComponent createUIAtlasImage (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		AtlasImage ai = UICreate.createUIAtlasImage (objList [data.parent], data.atlas, data.spriteName, data.x, data.y, data.width, data.height);
		ai.depth = data.depth ;
		// Pivot codes are the integers that getPivot maps.
		ai.pivot = getPivot(data.pivot);
		objList [data.name] = ai.mainContent;
		return ai;
	}
	
	private UIComponent createLabel (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		TextField label = UICreate.createLabel (objList [data.parent], data.txt, data.x, data.y, data.width, data.height, data.fontsize);
		label.depth = data.depth ;
		label.pivot = getPivot(data.pivot);
		objList [data.name] = label.mainContent;
		return label;
	}
	
	private UIComponent createCheckBox (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		CheckBox ck = UICreate.createCheckBox (objList [data.parent], data.txt, data.x, data.y, data.width, data.height);
		ck.depth = data.depth ;
		ck.setStyle(data.style);
		objList [data.name] = ck.mainContent;
		return ck;
	}
	
	private UIComponent createButton (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		Button tb = UICreate.createButton (objList [data.parent], data.txt, data.x, data.y, data.width, data.height);
		tb.depth = data.depth ;
		tb.setStyle(data.style);
		objList [data.name] = tb.mainContent;
		return tb;
	}
	
	private UIComponent createInput (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		TextInput te = UICreate.createInput (objList [data.parent], data.txt, data.x, data.y, data.width, data.height, data.fontsize);
		te.depth = data.depth ;
		te.pivot = getPivot(data.pivot);
		objList [data.name] = te.mainContent;
		return te;
	}
	
	private UIComponent createImage (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		// The image is created with a null texture source and takes only position, size and depth
		// from the item.
		Image img = UICreate.createImage (objList [data.parent], null, data.x, data.y, data.width, data.height);
		img.depth = data.depth ;
		objList [data.name] = img.mainContent;
		return img;
	}
	
	private UIComponent createProgressBar (Dictionary<string, GameObject> objList, UIItemStruct data)
	{
		// The background and the bar each take their own atlas and sprite name, and the bar offset
		// is applied after creation.
		ProgressBar pb = UICreate.createProgressBar (objList [data.parent], data.bgAtals, data.bgSpriteName,data.barAtals,data.barSpriteName, data.x, data.y, data.width, data.height);
		pb.setBarOffset(data.offsetWidth , data.offsetHeight);
		pb.depth = data.depth ;
		objList [data.name] = pb.mainContent;
		return pb;
	}
	
	/// <summary>
	/// Codes 1 to 9 follow a 3x3 grid read row by row from the top left: for example, 6 is the
	/// middle row, right column, giving Right. Any other code, including 0, gives Left.
	/// </summary>
	private UIWidget.Pivot getPivot(int v){
		if(v == 1) return UIWidget.Pivot.TopLeft;
		else if(v == 2) return UIWidget.Pivot.Top;
		else if(v == 3) return UIWidget.Pivot.TopRight;
		else if(v == 4) return UIWidget.Pivot.Left;
		else if(v == 5) return UIWidget.Pivot.Center;
		else if(v == 6) return UIWidget.Pivot.Right;
		else if(v == 7) return UIWidget.Pivot.BottomLeft;
		else if(v == 8) return UIWidget.Pivot.Bottom;
		else if(v == 9) return UIWidget.Pivot.BottomRight;
		else return UIWidget.Pivot.Left ;
	}
	
	/// <summary>
	/// Called once on each buildSkin call, and a null result makes that call do nothing.
	/// </summary>
	protected virtual List<UIItemStruct> getSkinList ()
	{
		return null;
	}
}
