// A plain stand-in for the Unity engine, so that this project's scripts run outside it: values, maths,
// the log, textures and sprites, with only the members that the project calls.
using System;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new Vector3(1, 1, 1);

        public float this[int i] => i == 0 ? x : i == 1 ? y : z;

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public record struct Vector2(float x, float y);

    public record struct Rect(float x, float y, float width, float height);

    public record struct Ray(Vector3 origin, Vector3 direction);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public static class Mathf
    {
        /// <summary>Halves go to the even neighbour, as Math.Round does.</summary>
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        /// <summary>One line on standard error, the engine's log.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public enum TextureFormat
    {
        RGBA32
    }

    /// <summary>A coordinate outside the texture wraps around, as a repeating texture does.</summary>
    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;

        /// <summary>Nothing to upload: there is no graphics card, and the pixels are read where they are set.</summary>
        public void Apply()
        {
        }

        int Index(int x, int y) => (y % height + height) % height * width + (x % width + width) % width;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
