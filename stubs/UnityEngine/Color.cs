// Stand-in for Unity's Color and Rect: mutable value types with the fields and constants that the
// scripts use.
namespace UnityEngine
{
    public struct Color
    {
        public float r;

        public float g;

        public float b;

        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);

        public static Color green => new Color(0f, 1f, 0f, 1f);

        public static Color blue => new Color(0f, 0f, 1f, 1f);

        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Unlike Unity's Rect, this stub has only the four fields, with no xMin, xMax, center or size.
    /// </summary>
    public struct Rect
    {
        public float x;

        public float y;

        public float width;

        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        internal bool Contains(float px, float py) => px >= x && px < x + width && py >= y && py < y + height;
    }
}
