// Stand-in for Unity's AudioClip: a silent clip (engine stand-in, stubs/UnityEngine).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public float length => 0f;
    }
}
