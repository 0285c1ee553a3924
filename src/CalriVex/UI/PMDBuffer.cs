/*
 * Queues tip messages and shows them one at a time as a marquee that scrolls left across the UI
 * camera. AddPMDTips starts the first entry right away, and UpdateBuffferList, which reads
 * Time.deltaTime and so runs once per frame, moves on to the next entry. An entry is moved on once
 * its lastTime has run out. Pass holds playback during the battle, win and loading states, and
 * while a lottery page or an active hire page exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class PMDBuffer
    {
        private List<BaseDef.TipsData> list = new List<BaseDef.TipsData>();
        private float timer = 0;

        private const float MaxLastTime = 6.0f;
        public void AddPMDTips(BaseDef.TipsData data)
        {
            list.Add(data);
            // A count of 1 means the queue was empty; otherwise the head is already in progress
            // and UpdateBuffferList will reach the new entry.
            if (list.Count == 1)
            {
                if (!Pass()) { return; }

                PlayEffect(0);
            }
        }
        private bool Pass()
        {
            GameState state = Game.GetInstance().GetGameState();

            // True only outside battle, win and loading; the overlay checks below can still turn
            // it false.
            bool bReturn = false;
            if (state != GameState.BATTLE && state != GameState.WIN 
				&& state != GameState.LOADING)
            {
                bReturn = true;
            }

            //是否有抽奖界面
            GameObject go = CloverUtils.GetUIObjByName("LottoPage");
            if (go)
            {
                bReturn = false;
            }


            // 招募界面
            go = CloverUtils.GetUIObjByName("NewHirePage");
            if (go && go.activeSelf)
            {
                bReturn = false;
            }

            return bReturn;
        }

        private void PlayEffect(int nIndex)
        {
             if (nIndex >= list.Count)
             {
                 UnityEngine.Debug.LogError("PMD出错了");
                 return;
             }

             BaseDef.TipsData data = list[nIndex];
             // UpdateBuffferList removes the head only once it has been shown, so an entry held
             // back by Pass is played rather than dropped.
             data.bPlayed = true;
             
             GameObject pfPMD = ResourcesManager.GetInstance().Load("UI/PMD") as GameObject;

             GameObject parent = GameObject.Find("UIRoot/Camera");
             if (parent != null)
             {
                 int totalWidth = 0;
				 pfPMD = NGUITools.AddChild(parent, pfPMD);
				 UILabel label = pfPMD.transform.Find("Label").GetComponent<UILabel>();
				 label.text = data.label;
				 totalWidth += label.width;

				 if (data.icon != null)
				 {
					 UISprite icon = label.transform.Find("Icon").GetComponent<UISprite>();
					 icon.spriteName = data.icon;
					 // The icon is placed after the text: with label width 200 and icon width 40
					 // it sits at x 220, and the total width becomes 240.
					 icon.transform.localPosition = new Vector3(totalWidth + icon.width / 2, 0, 0);
					 totalWidth += icon.width;
					 UILabel count = pfPMD.transform.Find("Label/Icon/Count").GetComponent<UILabel>();
					 if (data.count != 0)
					 {
						 count.text = string.Concat(CloverUtils.FormatShow((uint)data.count), " ");
						 totalWidth += count.width;
					 }
					 else
					 {
						 count.text = "";
					 }
				 }

				 TweenPosition pos = label.GetComponent<TweenPosition>();
				 // Scrolls the label past -480 by the full width so all of it leaves view; a width
				 // of 240 gives x -720 over 8 seconds.
				 pos.to = new Vector3(-480 - totalWidth, label.transform.localPosition.y, 0);
				 pos.duration = 8;
				 pos.delay = 0;
				 pos.ResetToBeginning();
             }

             // The marquee is removed after the entry's lastTime seconds.
             UnityEngine.Object.Destroy(pfPMD, data.lastTime);
        }
        public void UpdateBuffferList()
        {
            // Time spent while blocked is not counted toward the head's lastTime.
            if (list.Count == 0 || !Pass()) { return; }
            timer += Time.deltaTime;
            // When the head's time runs out, the timer resets, a played head is removed, and
            // whatever is now first is played.
            if (list[0] != null && timer > list[0].lastTime)
            {
                timer = 0;
                if (list[0].bPlayed)
                {
                    list.RemoveAt(0);
                }
                if (list.Count >= 1)
                {
                     PlayEffect(0);
                }
                 
                
            }
        }
    }
}
