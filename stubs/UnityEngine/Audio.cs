// Stand-in for Unity's sound: nothing is heard, but each play that would be heard (the listener's
// volume above 0, or the source ignoring it) is counted and printed by name.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool ignoreListenerVolume;

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip clip)
        {
            if (AudioListener.volume > 0f || ignoreListenerVolume)
            {
                Engine.SoundsPlayed++;
                Engine.Print("sound " + (clip ? clip.name : name));
            }
        }
    }
}
