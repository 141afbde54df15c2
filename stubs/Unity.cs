// Stand-in for Unity's engine types and the Futile sprite library that the host game draws with.
// Only the members the plug-in and its start use; no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        /// <summary>
        /// Only an exact zero magnitude gives zero here, whereas Unity also returns zero for
        /// magnitudes below a small epsilon.
        /// </summary>
        public Vector2 normalized => magnitude > 0f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Plain normalised lerp: enough for the 2D rotation vectors the game turns with it.
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            Vector2 v = Vector2.Lerp(a, b, t);
            return v.magnitude > 0f ? v.normalized : (Vector2)a;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
    }

    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never reaches 1, while Unity's Random.value can return 1 inclusive.
        /// </summary>
        public static float value => (float)random.NextDouble();

        /// <summary>
        /// Because value stays below 1, max is never reached here, whereas Unity's float Range
        /// includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        // As in Unity, the upper bound of the int form is excluded.
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the console rather than to Unity's log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }
}

public enum FLabelAlignment
{
    Center,
    Left,
    Right
}

public class FutileException : Exception
{
    public FutileException(string message) : base(message)
    {
    }
}

public static class Futile
{
    public static readonly FAtlasManager atlasManager = new FAtlasManager();
}

/// <summary>Holds the loaded image elements by name.</summary>
public class FAtlasManager
{
    private readonly Dictionary<string, byte[]> elements = new Dictionary<string, byte[]>();

    public void AddElement(string name, byte[] image) => elements[name] = image;

    public bool DoesContainElementWithName(string name) => elements.ContainsKey(name);
}

public class FContainer
{
    public readonly List<FSprite> children = new List<FSprite>();

    public void AddChild(FSprite sprite)
    {
        sprite.RemoveFromContainer();
        children.Add(sprite);
        sprite.container = this;
    }
}

public class FSprite
{
    public readonly string elementName;
    public float x;
    public float y;
    public float rotation;
    public float scale = 1f;
    public bool isVisible = true;
    public UnityEngine.Color color = UnityEngine.Color.white;
    public FContainer container;

    public FSprite(string elementName, bool quadType = true)
    {
        if (!Futile.atlasManager.DoesContainElementWithName(elementName))
        {
            throw new FutileException("Couldn't find element named '" + elementName + "'");
        }
        this.elementName = elementName;
    }

    public void RemoveFromContainer()
    {
        container?.children.Remove(this);
        container = null;
    }
}
