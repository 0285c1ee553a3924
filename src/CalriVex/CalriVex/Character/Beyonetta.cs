/*
 * A companion character built on Shape whose model, name and skill come from a goods record looked
 * up by id. Init stores the id and owner, and InitModel(bool) then resolves the goods, places the
 * model, copies animation clips onto it and starts Idle. ChangeModel reruns that build only when
 * the id differs. In follow mode the goods come from the main shape, and the model is kept across
 * scene loads and shows a level sprite on its nameplate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BaseDef;

namespace CalriVex
{
    public class Beyonetta : Shape
    {
        public Shape owner;
        UInt32 dwID = 0;
        Goods goods;
        /// <summary>
        /// Remembered so that ChangeModel(uint) rebuilds in the same mode as the last InitModel
        /// call.
        /// </summary>
        bool isFollowMainPlayer = false;
        public Beyonetta()
        {
            isMainShape = false;
        }

        public override void MoveTo(Vector3 vec)
        {
            // Requests within 1.5 units of the current position are ignored, so the model does not
            // restart its run animation for small steps.
            if (Vector3.Distance(obj.transform.position, vec) > 1.5f)
            {
                base.MoveTo(vec);
            }
        }

        public void Init(UInt32 id, Shape owner)
        {
            dwID = id;
            this.owner = owner;
            goods = Singleton<GoodsReader>.GetInstance().FindGoods(dwID);
            isMainShape = false;
        }

        public void InitModel(bool followMainPlayer)
        {
            isFollowMainPlayer = followMainPlayer;
            if(followMainPlayer)
            {
                // In follow mode the id is taken from the main shape's goods and overrides the id
                // given to Init; when no goods come back, the earlier id is kept.
                goods = Game.GetInstance().mainShape.Death4Beyonetta();
                if (goods != null)
                {
                    dwID = goods.dwIndex;
                }
            }

            // An id of 0, whether from no Init call or from no goods in follow mode, leaves the
            // model unbuilt.
            if (dwID == 0)
            {
                return;
            }

            goods = Singleton<GoodsReader>.GetInstance().FindGoods(dwID);

            // A rebuild keeps the old model's position; a first build places the model one unit
            // behind the owner, against its forward direction.
            if (obj)
            {
                target = obj.transform.position;
            }
            else
            {
                target = owner.obj.transform.position - owner.obj.transform.forward;
            }

            displayID = "Model/Beyonetta/" + goods.strImage + "_D";

            this.name = goods.strName;
            // Base InitModel destroys any old model and nameplate and instantiates the prefab at
            // displayID; isMainShape is false here, so that step does not keep it across scenes.
            InitModel();
            // Copies each clip of the shared motion resource onto the new model under its own
            // name, so the Idle clip can be played right after.
            Animation anim = (Animation)ResourcesManager.GetInstance().Load("Motion/C_Beauty aides_GG", typeof(Animation));
            IEnumerator i = anim.GetEnumerator();
            while (i.MoveNext())
            {
                AnimationState state = (AnimationState)i.Current;
                obj.animation.AddClip(state.clip, state.name);
            }
            this.anim.Play("Idle");
            if (followMainPlayer)
            {
                AddAjustantMood();
                UnityEngine.Object.DontDestroyOnLoad(obj);
            }
        }

        // 显示好感度等级
        public void AddAjustantMood()
        {
            if (!CloverUtils.IsOpen("LingDi", false))
            {
                return;
            }
            Goods hanakoGoods = Game.GetInstance().mainShape.Death4Beyonetta();
            if (hanakoGoods ==null)
            {
                return;
            }
            float intimate = hanakoGoods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_INTIMATE).lValue2;
            UISprite lvImg = uiPlayerName.transform.Find("Sprite").GetComponent<UISprite>();
            lvImg.gameObject.SetActive(true);
            lvImg.transform.localPosition = new Vector3(-66, 3.3f, 0);
            // Intimacy bands: below 50, from 50 up to but not including 70, and 70 or more each
            // pick a sprite; for example 65 picks "132".
            if (intimate < 50)
            {
                lvImg.spriteName = "133";
            }
            else if (intimate >= 50 && intimate < 70)
            {
                lvImg.spriteName = "132";
            }
            else
            {
                lvImg.spriteName = "131";
            }
            lvImg.MakePixelPerfect();
            lvImg.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }

        public void ChangeModel(uint id)
        {
            // The same id means no rebuild, and the follow flag stays as it was.
            if (id == dwID)
            {
                return;
            }
            dwID = id;
            InitModel(isFollowMainPlayer);
        }

        public void ChangeModel(uint id, bool followMainPlayer)
        {
            // The flag is stored before the id check, so it takes effect on the next rebuild even
            // when this call returns early.
            isFollowMainPlayer = followMainPlayer;
            if (id == dwID)
            {
                return;
            }
            dwID = id;
            InitModel(isFollowMainPlayer);
        }

        public int GetSkill()
        {
            // Stays 0 when no goods record was resolved.
            int ret = 0;
            if (goods != null)
            {
                ret = (int)goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1;
            }
            return ret;
        }

        public string GetIcon()
        {
            return goods.strImage;
        }

        public string GetModelID()
        {
            return goods.strImage;
        }
    }
}
