/*
 * Three shared five-colour tables, built from 0–255 channel values divided by 255 to fit Unity's
 * 0–1 colour range; entry 0 is black in each table.
 */
using UnityEngine;

public static class OutlineColors {
	public static Color[] hero = new Color[] {
		Color.black
		, Color.white
		, new Color(142f/255f, 218f/255f, 32f/255f)
		, new Color(50f/255f, 159f/255f, 251f/255f)
		, new Color(1f, 139f/255f, 1f)
	};

	public static Color[] goods = new Color[] {
		Color.black
		, Color.white
		, new Color(156f/255f, 247f/255f, 39f/255f)
		, new Color(39f/255f,230f/255f, 247f/255f)
		, new Color(230f/255f,39f/255f, 247f/255f)
	};
	
	/// <summary>
	/// Unlike the other two tables, entry 1 here is a light grey rather than white.
	/// </summary>
	public static Color[] cardAcquiredBg = new Color[] {
		Color.black
		, new Color(221f/255f, 221f/255f, 221f/255f)
		, new Color(115f/255f, 238f/255f, 135f/255f)
		, new Color(119f/255f, 179f/255f, 238f/255f)
		, new Color(192f/255f, 118f/255f, 238f/255f)
		
	};
}
