// Part of the engine stand-in (UnityEngine is not rebuilt here): assets. Nothing is rendered or
// played, so a texture's pixels are blank until they are set or an image is decoded into them (the
// screen is black), and what a scene or the Resources folder would hold is a blank placeholder
// named after what was asked for.
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Row by row from the bottom, as the engine keeps them.
		Color[] pixels;

		Color[] Pixels()
		{
			if (pixels == null || pixels.Length != width * height)
				pixels = new Color[width * height];
			return pixels;
		}

		public Color[] GetPixels() { return (Color[])Pixels().Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != width * height)
				throw new ArgumentException("SetPixels: " + colors.Length + " colors for a " + width + "x" + height + " texture");
			pixels = (Color[])colors.Clone();
		}

		// Reads a rectangle of the screen into the texture at (destX, destY); nothing is rendered,
		// so the screen is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color[] to = Pixels();
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
					to[(destY + y) * width + destX + x] = Color.black;
		}

		// The engine uploads the pixels to the graphics card; there is none here.
		public void Apply() { }

		// Decodes a PNG or JPEG into the texture's size and pixels; other bytes give false, as the
		// engine does.
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			width = image.Width;
			height = image.Height;
			Color[] colors = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int at = ((height - 1 - y) * width + x) * 4;
					colors[y * width + x] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
				}
			pixels = colors;
			return true;
		}

		// An RGBA PNG of the texture's pixels, its top row first.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			byte[] header = new byte[13];
			Put(header, 0, width);
			Put(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				Color[] colors = Pixels();
				byte[] row = new byte[width * 4 + 1];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = colors[y * width + x];
						row[1 + x * 4] = Byte(c.r);
						row[2 + x * 4] = Byte(c.g);
						row[3 + x * 4] = Byte(c.b);
						row[4 + x * 4] = Byte(c.a);
					}
					z.Write(row);
				}
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float channel) { return (byte)Math.Round(Mathf.Clamp01(channel) * 255f); }

		static void Put(byte[] to, int at, int value)
		{
			for (int i = 0; i < 4; i++)
				to[at + i] = (byte)(value >> (24 - 8 * i));
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] buffer = new byte[data.Length + 12];
			Put(buffer, 0, data.Length);
			for (int i = 0; i < 4; i++)
				buffer[4 + i] = (byte)type[i];
			data.CopyTo(buffer, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= buffer[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(buffer, data.Length + 8, (int)~crc);
			png.Write(buffer);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Font : Object { }

	public class AudioClip : Object { }

	public class AssetBundle : Object
	{
		public Object mainAsset;
		public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) mainAsset = null; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Material material = new Material();
	}

	public static class Resources
	{
		// Without a type, a name ending in "Skin" gives a GUISkin and any other a Texture2D.
		public static Object Load(string path)
		{
			return Load(path, path.EndsWith("Skin", StringComparison.OrdinalIgnoreCase) ? typeof(GUISkin) : typeof(Texture2D));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return (Object)Placeholders.Make(systemTypeInstance, path);
		}
	}

	// Blank assets, and the Inspector references a scene would have set on a component.
	static class Placeholders
	{
		static readonly Type[] assetTypes = { typeof(GUISkin), typeof(GUIStyle), typeof(Texture), typeof(Font), typeof(Material), typeof(AudioClip) };

		internal static object Make(Type type, string name)
		{
			if (type == typeof(GUIStyle))
				return new GUIStyle { name = name };
			if (typeof(Texture).IsAssignableFrom(type))
				return new Texture2D(64, 64) { name = name };
			Object made = (Object)Activator.CreateInstance(type, true);
			made.name = name;
			return made;
		}

		static bool IsAsset(Type type) { return Array.Exists(assetTypes, t => t.IsAssignableFrom(type)); }

		internal static void FillInspectorFields(Component component)
		{
			foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.GetValue(component) != null)
					continue;
				if (IsAsset(f.FieldType))
					f.SetValue(component, Make(f.FieldType, f.Name));
				else if (f.FieldType.IsArray && IsAsset(f.FieldType.GetElementType()))
					f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
		}
	}
}
