/*
 * Holds the music source, the effect sources and the game's clips. PlaySfx plays a clip once on
 * the first effect source only.
 */
using UnityEngine;

namespace Dordevel
{
    public class AudioController : MonoBehaviour
    {
        public AudioSource music_audioSource;
        public AudioSource[] sfx_audioSource;

        public AudioClip jump;
        public AudioClip laser;
        public AudioClip platform;
        public AudioClip die;

        public void PlaySfx(AudioClip clip)
        {
            sfx_audioSource[0].PlayOneShot(clip);
        }
    }
}
