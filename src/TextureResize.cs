using UnityEngine;

/// <summary>
/// Resizes a texture by nearest-neighbour sampling (Point). The engine stand-in's Texture2D holds
/// no pixels, only its size, so the resized texture is a new one of the new size with the old
/// one's name.
/// </summary>
public class TextureResize
{
	public static void Point(ref Texture2D tex, int newWidth, int newHeight)
	{
		Texture2D resized = new Texture2D(newWidth, newHeight);
		resized.name = tex.name;
		tex = resized;
	}
}
