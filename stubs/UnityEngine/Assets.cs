// Stand-in for the engine's assets (UnityEngine): textures decoded and PNG-encoded with the
// StbImageSharp and StbImageWriteSharp packages; text assets, materials, fonts, asset bundles and
// GUI styles as plain holders.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill }
	public enum ImagePosition { ImageLeft, ImageAbove }
	public enum ThreadPriority { High }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new byte[w * h * 4];
		}

		// Loads PNG or JPG bytes; anything else leaves the 8 x 8 "missing" picture.
		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				pixels = image.Data;
				return true;
			}
			catch (Exception)
			{
				Resize(8, 8);
				return false;
			}
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string name, string text) { this.name = name; this.text = text; }
		public string text { get; private set; }
	}

	public class Font : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;
		public Color color = Color.white;

		public Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
			color = source.color;
		}

		/// <summary>
		/// Any property name sets color here, while the engine sets only the named shader property.
		/// </summary>
		public void SetColor(string propertyName, Color value) { color = value; }
	}

	// A bundle holds one object, named by the first line of the bundle file.
	public class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }

		internal AssetBundle(string text)
		{
			GameObject asset = null;
			// The main asset is a prefab with nothing but its transform, whatever else the bundle
			// file holds.
			Engine.Build(() => asset = Engine.Prefab(new GameObject(text.Split('\n')[0].Trim())));
			mainAsset = asset;
		}
	}

	[Serializable]
	public class GUIStyle
	{
		public Font font;
		public ImagePosition imagePosition;
	}

	public class GUISkin : Object { }

	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent(string text) : this(text, null) { }
		public GUIContent(Texture image) : this(string.Empty, image) { }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}
}
