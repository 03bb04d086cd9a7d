using UnityEngine;

/// <summary>
/// Resizes a texture by nearest-neighbour sampling (Point): each new pixel takes the source pixel
/// under it. The resized texture keeps the old one's name.
/// </summary>
public class TextureResize
{
	public static void Point(ref Texture2D tex, int newWidth, int newHeight)
	{
		Color[] pixels = tex.GetPixels();
		Color[] newPixels = new Color[newWidth * newHeight];
		float ratioX = (float)tex.width / newWidth;
		float ratioY = (float)tex.height / newHeight;
		for (int y = 0; y < newHeight; y++)
		{
			int row = (int)(y * ratioY) * tex.width;
			for (int x = 0; x < newWidth; x++)
			{
				newPixels[y * newWidth + x] = pixels[row + (int)(x * ratioX)];
			}
		}
		
		Texture2D resized = new Texture2D(newWidth, newHeight);
		resized.name = tex.name;
		resized.SetPixels(newPixels);
		resized.Apply();
		tex = resized;
	}
}
