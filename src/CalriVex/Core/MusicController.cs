/*
 * Background music: Awake adds one looping AudioSource at full or zero volume from the saved music
 * setting, and Play loads a clip by path into it and starts it.
 */
using UnityEngine;

namespace CalriVex
{
    //背景音乐
    public class MusicController : MBSingleton<MusicController>
    {
        public AudioSource audio;

        void Awake()
        {
            audio = gameObject.AddComponent<AudioSource>();
            audio.loop = true;
            audio.volume = Singleton<SaveData>.GetInstance().IsPlayMusic() ? 1 : 0;
        }

        public void Play(string strPath)
        {
            audio.clip = ResourcesManager.GetInstance().Load(strPath) as AudioClip;
            audio.Play();
        }
    }
}
