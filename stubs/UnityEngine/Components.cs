// A plain stand-in for the Unity engine, which can't run here: assets and the built-in components
// that the scripts use.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }

        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public string state;

        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip playing;

        public void Play() => playing = clip;
    }

    // A box of size about its transform's position; trigger contacts are found in Engine.Frame.
    public class Collider2D : Behaviour
    {
        public Vector2 size;
    }

    public enum ForceMode2D
    {
        Impulse
    }

    // Mass 1; Engine.Frame moves the transform by velocity after FixedUpdate.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        // An impulse on mass 1 adds itself to the velocity.
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity = velocity + force;
    }
}
