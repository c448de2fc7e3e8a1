// Stand-in for Unity's rendering and GUI types (nothing is drawn): renderers, materials and textures
// hold what is set; GUIText and GUITexture hold their text, colour and rectangles; HitTest tells
// whether a screen point falls on an active GUI element; Camera.main is the camera tagged MainCamera.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Vector2 mainTextureOffset;

        public Vector2 mainTextureScale = new Vector2(1f, 1f);
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        public Material[] materials = { new Material() };

        public Material material => materials[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject g = Engine.objects.Find(o => o.active && o.tag == "MainCamera" && o.GetComponent(typeof(Camera)));
                return g ? (Camera)g.GetComponent(typeof(Camera)) : null;
            }
        }

        public static Camera mainCamera => main;
    }

    public class GUIElement : Behaviour
    {
        /// <summary>
        /// True when the element is active and its screen rectangle (its position in screen
        /// fractions times the screen size, plus its pixel inset) holds the point.
        /// </summary>
        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 at = transform.position;
            Rect inset = PixelInset;
            Rect area = new Rect(at.x * Screen.width + inset.x, at.y * Screen.height + inset.y, inset.width, inset.height);
            return gameObject.active && enabled && area.Contains(screenPosition.x, screenPosition.y);
        }

        internal virtual Rect PixelInset => default(Rect);
    }

    public class GUIText : GUIElement
    {
        public string text = "";

        public Color color = Color.white;

        public Vector2 pixelOffset;
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;

        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public Rect pixelInset;

        internal override Rect PixelInset => pixelInset;
    }
}
