// Stand-in for the Unity engine (UnityEngine camera, textures, sprites, renderers, particles, animator, canvas):
// plain holders of the values the scripts set and read; nothing is drawn.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1, Color = 2
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public float depth;
        public bool orthographic;
        public float orthographicSize = 5;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The first enabled, active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in StandIn.cameras)
                {
                    if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where Render draws the camera's view into its
        /// target.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>Orthographic: screen (0..width, 0..height) spans the camera's view around its position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This always maps as an orthographic camera spanning the whole screen. It ignores the
            // orthographic flag, the rect and the rotation, all of which Unity takes into account.
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(((position.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                ((position.y - c.y) / orthographicSize + 1) / 2 * Screen.height, position.z - c.z);
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// ReadPixels and Apply do nothing here, whereas Unity copies pixels from the active render
        /// target and uploads them to the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        public Color startColor = Color.white;
        [SerializeField] internal Vector3 shapeBox = Vector3.one;

        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public Vector3 box { get { return system.shapeBox; } set { system.shapeBox = value; } }
        }

        public struct EmissionModule
        {
            internal EmissionModule(ParticleSystem system) { }

            /// <summary>
            /// The bursts are dropped in this stub; Unity applies them to the system's emission.
            /// </summary>
            public void SetBursts(Burst[] bursts) { }
        }

        public struct Burst
        {
            public Burst(float time, short count)
            {
            }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The last state passed to PlayInFixedTime (for the host and tests).</summary>
        [field: SerializeField] public string StandInState { get; private set; }

        public void PlayInFixedTime(string stateName)
        {
            StandInState = stateName;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
