using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The click areas panels have registered. A point is a valid world click when no blocking area
/// holds it.
/// </summary>
public class ClickValidator
{
	private List<ClickArea> areas = new List<ClickArea>();

	public void AddArea(ClickArea area)
	{
		areas.Add(area);
	}

	/// <summary>
	/// Panels remove by the rectangle they added, so every area with that rectangle goes.
	/// </summary>
	public void RemoveArea(Rect rect)
	{
		areas.RemoveAll(area => area.rect == rect);
	}

	public bool IsValidClick(Vector2 gui_point)
	{
		foreach (ClickArea area in areas)
		{
			if (!area.passClicks && area.rect.Contains(gui_point))
			{
				return false;
			}
		}
		return true;
	}

	public override string ToString()
	{
		return "ClickValidator: " + areas.Count + " areas " + string.Join(", ", areas);
	}
}
