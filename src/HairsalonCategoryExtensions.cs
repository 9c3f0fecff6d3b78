/*
 * Extension methods that look up per-category settings on HairsalonCategory: grid layout, button
 * prefab name, item count, display order and icon sprite path. Categories a method does not list
 * fall back to a default: GridInfo's own cell size, an empty string, 0, or null.
 */
using UnityEngine;

public static class HairsalonCategoryExtensions 
{
	public static GridInfo GetGridInfo(this HairsalonCategory category)
	{
		GridInfo info;
		info = new GridInfo ();
		info.padding = new RectOffset (0, 0, 10, 10);
		info.spacing = new Vector2 (0, 10);
		// Padding and spacing are set for every category; only the cell size depends on the
		// category, and HairColor and HairColorAuto share 86x150.
		switch (category) {
		case HairsalonCategory.HairDress:
			info.cellSize = new Vector2 (146, 160);
			break;
		case HairsalonCategory.HairColorAuto:
			info.cellSize = new Vector2 (86, 150);
			break;
		case HairsalonCategory.HairColor:
			info.cellSize = new Vector2 (86, 150);
			break;
		}

		return info;
	}

    public static string GetPrefabsName(this HairsalonCategory category)
    {
        switch (category)
        {
            case HairsalonCategory.HairColor:
                return "hair_button_color";
            case HairsalonCategory.HairDress:
                return "hair_button_dress";
        }
        // HairColorAuto and any other unlisted category get an empty prefab name.
        return string.Empty;
    }

	public static int GetItemCount(this HairsalonCategory category)
	{
		switch (category) {
		case HairsalonCategory.HairColor:
			return 20;
		case HairsalonCategory.HairDress:
			// This count of 9 sets the ID range used by HairSalonData.GetRandomHairID.
			return 9;
		}

		return 0;
	}

	public static int[] GetSortArray(this HairsalonCategory category)
	{
		if (category == HairsalonCategory.HairColor)
		{
			// Holds each of 1..21 once, in display order, all inside the 1-based range that
			// GetChangeColorByIndex accepts.
			return new int[] {6,11,17,18,1,2,3,4,5,7,8,9,10,12,13,14,15,16,19,20,21};
		}

		// Every other category gets null, so callers must check for it.
		return null;
	}

    public static string GetSpritePath(this HairsalonCategory category, bool selected)
    {
        switch (category)
        {
            case HairsalonCategory.HairColor:
                return selected ? "category/ico_brush_focus" : "category/ico_brush_normal";
            case HairsalonCategory.HairDress:
                return selected ? "category/ico_hair_focus" : "category/ico_hair_normal";
            case HairsalonCategory.HairColorAuto:
                return selected ? "category/ico_color_focus" : "category/ico_color_normal";
        }

        return string.Empty;
    }
}
