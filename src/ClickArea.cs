using UnityEngine;

/// <summary>
/// A screen rectangle, in GUI coordinates, that a panel covers. Unless passClicks is set, a click
/// inside it belongs to the panel and does not reach the world behind.
/// </summary>
public class ClickArea
{
	public bool passClicks;
	public int layer;
	public Rect rect;

	public ClickArea(bool pass_clicks, int layer, Rect rect)
	{
		this.passClicks = pass_clicks;
		this.layer = layer;
		this.rect = rect;
	}

	public override string ToString()
	{
		return "ClickArea(" + passClicks + ", " + layer + ", " + rect + ")";
	}
}
