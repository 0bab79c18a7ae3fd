// Part of the stand-in for the Unity engine: sound sources and clips (nothing is heard; plays are logged).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;

        // From Play until Stop (clips are not timed).
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled)
                return;
            isPlaying = true;
            if (!(clip is null))
                Engine.Write("sound: " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled || clip is null)
                return;
            Engine.Write("sound: " + clip.name);
        }
    }
}
