// Part of the stand-in for the Unity engine: renderers, cameras and particle systems (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        // Centred on the object's position, no size.
        public Bounds bounds => new Bounds(transform.position);
    }

    public struct Bounds
    {
        public Vector3 center;

        public Bounds(Vector3 center)
        {
            this.center = center;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
