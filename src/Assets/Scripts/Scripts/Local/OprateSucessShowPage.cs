/*
 * Shows a success popup for a troop: it fills the troop's UI data and any queued label texts,
 * plays a two-step tween animation, then shows a sprite effect and the dark background. The page
 * animates its own GameObject, or another object passed to ChangeDataGameObject, whose tweens,
 * effect and collider it then uses. PlayEffect starts the sequence, and each finish handler
 * removes itself from the tween's onFinished list before adding the next step. A click on the
 * collider clears dicText, re-shows hideObj and its "Selected" sibling, and either destroys or
 * hides the page.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class OprateSucessShowPage : UIPage
	{  
		public GameObject hideObj;

		public float speed4ScleBig = 0.4f;
		public float speed4ScaleSmall = 0.2f;
		public float from = 0.6f;
		public float to = 1.2f;
		public float back = 1.05f;
		public float rotateSpeed = 1f;

        private GameObject uiPage;

        /// <summary>
        /// Keys are names of children under Texture_BG and values are the texts put into their
        /// UILabels on the next PlayEffect; the whole map is cleared on click.
        /// </summary>
        public Dictionary<string, string> dicText;

        /// <summary>
        /// Set by PlayEffect and read again by OnStep1Finished to pick the branch of the sequence.
        /// </summary>
        private bool rotate;
        private bool scale;
        private TweenScale tweenScale;
        private TweenRotation tweenRotate;

        private GameObject effect;
        private GameObject blackBg;

		public OprateSucessShowPage()
		{
            dicText = new Dictionary<string, string>();
		}

        public override void InitPage()
        {
            data.InitDM(gameObject);

            effect = gameObject.transform.Find("Effect/fx1/fx001").gameObject;
            effect.SetActive(false);
            blackBg = data.GetUIObject("BlackBG");

            // Added tweens start disabled so nothing plays until a step sets its values and
            // enables it.
            tweenScale = gameObject.GetComponent<TweenScale>();
            if (tweenScale == null)
            { 
                tweenScale = gameObject.AddComponent(typeof(TweenScale)) as TweenScale;
                tweenScale.enabled = false;
            }

            tweenRotate = gameObject.GetComponent<TweenRotation>();
            if (tweenRotate == null)
            {
                tweenRotate = gameObject.AddComponent(typeof(TweenRotation)) as TweenRotation;
                tweenRotate.enabled = false;
            }

			UIEventListener.Get(data.GetUIObject("SelfCollider")).onClick = OnClick;
        }

        /// <summary>
        /// Moves this object under obj's parent and takes effect, background and tweens from obj
        /// instead; obj must be non-null, since the lookups after the check use uiPage.transform.
        /// </summary>
        public void ChangeDataGameObject(GameObject obj)
		{
            data.InitDM(obj);
            uiPage = obj;
            if (obj != null)
            {
                gameObject.transform.parent = obj.transform.parent;
            }

            effect = uiPage.transform.Find("Effect/fx1/fx001").gameObject;
            effect.SetActive(false);
            blackBg = data.GetUIObject("BlackBG");

            tweenScale = uiPage.GetComponent<TweenScale>();
            if (tweenScale == null)
            {
                tweenScale = uiPage.AddComponent(typeof(TweenScale)) as TweenScale;
                tweenScale.enabled = false;
            }

            tweenRotate = uiPage.GetComponent<TweenRotation>();
            if (tweenRotate == null)
            {
                tweenRotate = uiPage.AddComponent(typeof(TweenRotation)) as TweenRotation;
                tweenRotate.enabled = false;
            }

            UIEventListener.Get(data.GetUIObject("SelfCollider")).onClick = OnClick;
        }

		public override void DestroyPage()
        {
            Destroy(gameObject);
		}


        private void Rotation1()
        {
            tweenRotate.from = new Vector3(0, 180f, 0);
            tweenRotate.to = Vector3.zero;
            tweenRotate.duration = rotateSpeed;
            tweenRotate.delay = 0;
            tweenRotate.enabled = true;
            tweenRotate.ResetToBeginning();
        }

        private void ScaleBig()
        {
        	tweenScale.from = new Vector3(from, from, from);
        	tweenScale.to = new Vector3(to, to, to);
            tweenScale.duration = speed4ScleBig;
            if (rotate)
            { 
                // With rotation the grow step takes half the time, e.g. 0.4 becomes 0.2 seconds.
                tweenScale.duration = speed4ScleBig / 2f;
            }
            tweenScale.delay = 0;
    		tweenScale.enabled = true;
    		tweenScale.ResetToBeginning();
        }

        private void ScaleBack()
        {         
            // Settles from the peak back to the resting size, e.g. 1.2 to 1.05 over 0.2 seconds.
            tweenScale.from = new Vector3(to, to, to);
            tweenScale.to = new Vector3(back, back, back); ;
            tweenScale.duration = speed4ScaleSmall;
            tweenScale.delay = 0;
            tweenScale.enabled = true;
            tweenScale.ResetToBeginning();
        }

        public void PlayEffect(Troop tagTroop, bool isScale, bool isRotate = false)
        {
            scale = isScale;
            rotate = isRotate;

            // If both flags are false this only logs, and the scale path below still runs.
            if (!scale && !rotate)
            {
                Debug.Log("while scale == false,rotate should not be false too!");
            }
            if (uiPage == null)
            {
                // Without a ChangeDataGameObject call the page animates itself.
                uiPage = gameObject;
            }
            CloverUtils.FillTroopUIData(uiPage.transform, tagTroop);

            uiPage.SetActive(true);
            UILabel lbl;
            foreach(var item in dicText)
            {
                // Labels are found by the key's path relative to Texture_BG.
                lbl = data.GetUIObject("Texture_BG").transform.Find(item.Key).GetComponent<UILabel>();
                if (lbl != null)
                { 
                    lbl.text = item.Value;
                }
            }

            if (rotate)
            {
                // Rotation
                blackBg.SetActive(false);
                // The rotation path hides the background, starts at 0.6 scale and flips from 180
                // degrees on Y to 0; it then grows to `to` with no settle step.
                uiPage.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                Rotation1();
                EventDelegate.Add(tweenRotate.onFinished, OnStep1Finished);
            }
            else
            {
                ScaleBig();
                EventDelegate.Add(tweenScale.onFinished, OnStep1Finished);
            }
        }

        /// <summary>
        /// Second step: after the rotation, the angles are snapped to exactly zero and ScaleBig
        /// runs; after the grow, ScaleBack runs. Both paths register ClickToBack on the scale
        /// tween, so the final step follows whichever scale ends.
        /// </summary>
        void OnStep1Finished()
        {
            if (rotate)
            {
                EventDelegate.Remove(tweenRotate.onFinished, OnStep1Finished);
                uiPage.transform.localEulerAngles  =  Vector3.zero;
                ScaleBig();
                EventDelegate.Add(tweenScale.onFinished, ClickToBack);
            }
            else
            {
                EventDelegate.Remove(tweenScale.onFinished, OnStep1Finished);
                ScaleBack();
                EventDelegate.Add(tweenScale.onFinished, ClickToBack);
            }
        }

        void ClickToBack()
        {
            blackBg.SetActive(true);

            // Restarts the effect from full opacity so its fade and sprite animation replay on
            // every show.
            effect.GetComponent<UISpriteAnimation>().Reset();
            effect.GetComponent<UISprite>().alpha = 1;
            effect.GetComponent<TweenAlpha>().ResetToBeginning();
            effect.GetComponent<TweenAlpha>().enabled = true;
            effect.SetActive(true);

            // Unregistered here so a later PlayEffect does not run this step twice.
            EventDelegate.Remove(tweenScale.onFinished, ClickToBack);
        }

        void OnClick(GameObject go)
        {
            if ("SelfCollider" == go.name)
            {
                dicText.Clear();
                if (hideObj)
                {
                    var tran = hideObj.transform.parent.Find("Selected");
                    if (tran)
                    {
						tran.gameObject.SetActive(true);
					}
                    hideObj.SetActive(true);
                }
                // The page's own object is destroyed, while an object given by
                // ChangeDataGameObject is only hidden so it can be reused.
                if (uiPage == gameObject)
                {
                    DestroyPage();
                }
                else
                {
                    uiPage.SetActive(false);
                }
			}
		}
	}
}
