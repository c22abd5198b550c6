// Stands in for the Unity engine: textures, kept as pixels in memory (no GPU).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		ATF_RGB_DXT1 = 38
	}

	public class Texture : Object
	{
		internal int mWidth;
		internal int mHeight;

		public int width
		{
			get { return mWidth; }
		}

		public int height
		{
			get { return mHeight; }
		}

		// No GPU: the instance id stands for the texture's handle.
		public int GetNativeTextureID()
		{
			return GetInstanceID();
		}
	}

	public class Texture2D : Texture
	{
		// Row by row from the bottom, as the engine lays them out.
		Color[] mPixels;
		readonly TextureFormat mFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		/// <summary>
		/// The mipmap argument is ignored and the format is only recorded: pixels keep full Color
		/// precision with no mip levels, unlike Unity, which stores them in the given format and
		/// builds a mip chain when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mFormat = format;
			mPixels = new Color[width * height];
		}

		public TextureFormat format
		{
			get { return mFormat; }
		}

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, mWidth - 1);
			y = Mathf.Clamp(y, 0, mHeight - 1);
			return mPixels[y * mWidth + x];
		}

		public Color[] GetPixels()
		{
			return (Color[])mPixels.Clone();
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && x < mWidth && y >= 0 && y < mHeight)
				mPixels[y * mWidth + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != mPixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			mPixels = (Color[])colors.Clone();
		}

		// Pixels live in memory only, so there is nothing to upload.
		public void Apply()
		{
		}

		// No renderer draws the screen, so what is read is the cleared, black screen.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
			}
		}

		// An 8-bit RGBA PNG of the pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				for (int y = mHeight - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < mWidth; x++)
					{
						Color c = mPixels[y * mWidth + x];
						z.WriteByte(ToByte(c.r));
						z.WriteByte(ToByte(c.g));
						z.WriteByte(ToByte(c.b));
						z.WriteByte(ToByte(c.a));
					}
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, mWidth);
			PutInt(header, 4, mHeight);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
		}

		static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(MemoryStream png, string type, byte[] data)
		{
			byte[] b = new byte[4];
			PutInt(b, 0, data.Length);
			png.Write(b, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
			Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
			png.Write(typeAndData, 0, typeAndData.Length);
			PutInt(b, 0, (int)Crc(typeAndData));
			png.Write(b, 0, 4);
		}

		static uint Crc(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte d in data)
			{
				crc ^= d;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
