/*
 * Holds one static UIFont default for the whole process, null until something assigns it.
 */
using UnityEngine;


public class MyUISettings
{
	private static UIFont _defaultFont;

	public static UIFont defaultFont {
		get  {
			return _defaultFont;
		}
		set  {
			_defaultFont = value;
		}
	}
}
