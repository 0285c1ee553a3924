/*
 * Keeps the scene effects, advances each one every frame from Game.Update and destroys it once its
 * timer passes its lastTime. Setting isEnable to false freezes all of them.
 */
using System.Collections.Generic;

namespace CalriVex
{
    //场景特效：播放到时间后销毁
    public class EffectManager : Singleton<EffectManager>
    {
        public bool isEnable = true;
        private List<EffectPlayback> listEffect = new List<EffectPlayback>();

        public void AddEffect(EffectPlayback effect)
        {
            listEffect.Add(effect);
        }

        public void Update()
        {
            if (!isEnable)
            {
                return;
            }
            // Walking backwards lets RemoveAt drop an effect without skipping the next one.
            for (int i = listEffect.Count - 1; i >= 0; --i)
            {
                EffectPlayback effect = listEffect[i];
                effect.Update();
                effect.UpdateFly();
                effect.timer += UnityEngine.Time.deltaTime;
                if (effect.timer > effect.lastTime)
                {
                    effect.Destroy();
                    listEffect.RemoveAt(i);
                }
            }
        }
    }
}
