// Stand-in for Unity's API: the components and assets the scripts use. There is no renderer, sound device or
// physics here: sprites and clips are named blank placeholders, and the components keep the state the scripts
// set and read. Not Unity's code; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public int sortingLayerID;

        // A placeholder sprite is one unit square.
        public Bounds bounds => new Bounds(sprite == null ? Vector3.zero : new Vector3(1f, 1f, 0f));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // There is no sound device: nothing is heard.
        public void PlayOneShot(AudioClip oneShot)
        {
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
