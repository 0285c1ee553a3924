/*
 * Plays a timed UI effect sequence: Play reads a text file in which each line names a child of the
 * effect transform, a time in seconds and an optional audio name. UpdateTime, called each frame,
 * advances a timer and activates children whose time has passed, playing their audio only when
 * enabled through Play's dictionary. A sequence stops once every entry has fired, and a new Play
 * is ignored until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

namespace CalriVex
{
    public class UIEffectData
    {
        /// <summary>
        /// Seconds from the start of the sequence before the child is activated.
        /// </summary>
        public float fTime;
        public string strAudio;
        /// <summary>
        /// False unless Play's dictionary sets it, so audio stays silent by default.
        /// </summary>
        public bool isEnable;
    }
    public class UIEffectController
    {
        Transform effect = null;
        bool play;
        float timer;
        Dictionary<string, UIEffectData> effectTimeDic;

        public UIEffectController()
        {
            timer = 0;
            play = false;
            effectTimeDic = new Dictionary<string, UIEffectData>();
        }

        public void Play(string file, Transform effect, Dictionary<string, bool> playDic = null)
        {
            // A new sequence is ignored while one is playing; play becomes false only after every
            // entry has fired.
            if (play)
            {
                return;
            }

            effectTimeDic.Clear();
            timer = 0;
            this.effect = effect;
            TextAsset asset = (TextAsset)ResourcesManager.GetInstance().Load(file);
            string[] strList = asset.text.Split('\n');
            for (int i = 0; i < strList.Length; ++i)
            {
                strList[i] = strList[i].Trim();
                if (!string.IsNullOrEmpty(strList[i]))
                {
                    // A line such as "A 0.5 s1" gives child A, time 0.5 and audio s1; the time is
                    // parsed with the invariant culture, so the decimal point is always a dot.
                    string[] data = Regex.Split(strList[i], @"\s+");
                    UIEffectData eft = new UIEffectData();
                    eft.fTime = float.Parse(data[1], System.Globalization.CultureInfo.InvariantCulture);
                    eft.isEnable = false;
                    if (data.Length >= 3)
                    {
                        eft.strAudio = data[2];
                    }
                    // A repeated child name in the file makes Add throw.
                    effectTimeDic.Add(data[0], eft); 
                }
            }

            if (playDic != null)
            {
                foreach (KeyValuePair<string, bool> kvp in playDic)
                {
                    // Each key here must be a child name from the file, or the indexer throws.
                    effectTimeDic[kvp.Key].isEnable = kvp.Value;
                }
            }
            

            play = true;
        }

        public void UpdateTime()
        {
            if (play)
            {
                if (effectTimeDic.Count == 0)
                {
                    play = false;
                    return;
                }


                foreach (KeyValuePair<string, UIEffectData> kvp in effectTimeDic)
                {
                    // The comparison is strict and the timer grows after the loop, so an entry at
                    // time 0 fires on the second call, not the first.
                    if (timer > kvp.Value.fTime)
                    {
                        effect.Find(kvp.Key).gameObject.SetActive(true);
                        if (effectTimeDic.ContainsKey(kvp.Key)  && !string.IsNullOrEmpty(kvp.Value.strAudio) && effectTimeDic[kvp.Key].isEnable)
                        {
                            AudioContorller.GetInstance().Play(kvp.Value.strAudio);
                        }
                        
                        // Removing from the dictionary invalidates the enumerator, so the loop
                        // breaks at once; at most one entry fires per call.
                        effectTimeDic.Remove(kvp.Key);

                        break;
                    }
                }

                timer += Time.deltaTime;
            }
        }
    }
}
