/*
 * Plays sound effects through a single AudioSource added in Awake. Each Play replaces the clip
 * that was playing and applies the current NGUI sound volume, and a path that does not load as an
 * AudioClip plays nothing.
 */
using UnityEngine;

namespace CalriVex
{
    //音效
    public class AudioContorller : MBSingleton<AudioContorller>
    {
        public AudioSource audio;

        void Awake()
        {
            audio = gameObject.AddComponent<AudioSource>();
        }

        public void Play(string strPath)
        {
            Play(ResourcesManager.GetInstance().Load(strPath) as AudioClip);
        }

        public void Play(AudioClip clip)
        {
            if (clip != null)
            {
                audio.clip = clip;
                audio.volume = NGUITools.soundVolume;
                audio.Play();
            }
        }
    }
}
