/*
 * Runs the character-creation screen, where the player picks one of two sexes and a name before
 * the new character is requested. A sex can be picked with the UI buttons or by tapping one of two
 * 3D models in the scene, and both routes end in OnClick. InitPage ends by selecting the first
 * sex, so cSex starts at 1 and an empty name field gets a random name. Choosing a sex swaps the
 * arrows and effects, plays that model's "show" clip, and after half a second types out a
 * description in SetDesc. Confirm checks the name and calls Enter, and the static isSure flag
 * ignores repeat confirms for 3.5 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class CreateRolePage : UIPage
    {
        /// <summary>
        /// Selected sex: 0 before any choice, 1 after Sex1 and 2 after Sex2; it indexes player as
        /// cSex - 1 and offsets the description string ID.
        /// </summary>
        private byte cSex = 0;
        /// <summary>
        /// Static, so all page instances share it; the constructor clears it so a new page never
        /// starts locked.
        /// </summary>
        public static bool isSure = false;
        private UIInput input;
        private UILabel des;
        /// <summary>
        /// Filled in InitPage from Player1 then Player2, matching cSex 1 and 2.
        /// </summary>
        public UnityEngine.Animation[] player = new UnityEngine.Animation[2];
        private Animation animWind;
        private GameObject fx001;
        private GameObject fx002;
        private GameObject fx003;
        private GameObject sex1;
        private GameObject sex2;
        private GameObject fxArrow0;
        private GameObject fxArrow1;

        public CreateRolePage()
            : base()
        {
            isSure = false;
        }

        public override void InitPage()
        {
            data.InitDM(this.gameObject);

            player[0] = GameObject.Find("Player1").GetComponent<Animation>();
            player[1] = GameObject.Find("Player2").GetComponent<Animation>();


            input = data.GetUIElem<UIInput>("Input");
            des = data.GetUIElem<UILabel>("Des");
            animWind = data.GetUIObject("Wind").GetComponent<Animation>();
            fx001 = data.GetUIObject("fx001");

            fx002 = data.GetUIObject("fx002");

            fx003 = data.GetUIObject("fx003");


            fx002.SetActive(false);

            fx003.SetActive(false);

            sex1 = data.GetUIObject("Sex1");
            UIEventListener.Get(sex1).onClick = OnClick;

            sex2 = data.GetUIObject("Sex2");
            UIEventListener.Get(sex2).onClick = OnClick;

            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Random")).onClick = OnClick;

            fxArrow0 = data.GetUIObject("SelectMan");
            fxArrow1 = data.GetUIObject("SelectWoman");

            GameObject p1 = GameObject.Find("P1");
            GameObject p2 = GameObject.Find("P2");

            // Without P1 or P2 in the scene, the arrow keeps its position from the page layout.
            if (p1 != null)
            {
                // Projects the marker's world position to the screen so the arrow sits over the
                // model.
                fxArrow0.transform.position = CloverUtils.World2Screen(p1.transform.position);
            }
            if (p2 != null)
            {
                fxArrow1.transform.position = CloverUtils.World2Screen(p2.transform.position);
            }

            SetSex("Sex1");
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Reacts only to a new press: on Android and iPhone to the start of a single-finger touch,
        /// elsewhere to the left mouse button going down.
        /// </summary>
        void Update()
        {
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    KeyListener(Input.GetTouch(0).position);
                    return;
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    KeyListener(Input.mousePosition);
                    return;
                }
            }
        }

        /// <summary>
        /// Casts from the main camera through the press point, up to 100 units, against only the
        /// "Real Time" layer. A hit on Player1 or Player2 is passed to OnClick as the matching sex
        /// button, so tapping a model acts like pressing its button.
        /// </summary>
        private void KeyListener(Vector3 pos)
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hitInfo;
            LayerMask mask = (1 << LayerMask.NameToLayer("Real Time"));


            if (Physics.Raycast(ray, out hitInfo, 100, mask))
            {
                if (hitInfo.transform.name == "Player1")
                {
                    OnClick(sex1);
                }
                else if (hitInfo.transform.name == "Player2")
                {
                    OnClick(sex2);
                }
            }
        }

        private void Enter()
        {
            Game.GetInstance().mainShape.CreateNewPlayer(this.input.value, this.cSex);
            NetManager.getInstance().SendGuideStep(99, 1);
        }

        /// <summary>
        /// The two branches do the same work, with the arrows and fx002/fx003 swapped. A random
        /// name is filled in only when the field is empty, so switching sex keeps a typed name. Any
        /// old typewriter effect is removed and the text cleared. SetDesc is then scheduled through
        /// Invoke by its name as a string, so renaming that method would stop the description
        /// appearing without an error.
        /// </summary>
        private void SetSex(string sex)
        {
            if ("Sex1" == sex)
            {
                fxArrow0.SetActive(true);
                fxArrow1.SetActive(false);
                fx002.SetActive(true);

                fx003.SetActive(false);
                cSex = 1;
                des.text = "";
                PlaySelectAnim();
                animWind.gameObject.SetActive(true);
                animWind.Play();

                if (input.value.Length == 0)
                {
                    input.value = Singleton<RandomName>.GetInstance().GetRandomName(cSex);
                }
                TypewriterEffect tw = des.GetComponent<TypewriterEffect>();
                if (tw != null)
                {
                    GameObject.Destroy(tw);
                }
                Invoke("SetDesc", 0.5f);
            }
            else if ("Sex2" == sex)
            {
                fxArrow0.SetActive(false);
                fxArrow1.SetActive(true);
                fx002.SetActive(false);

                fx003.SetActive(true);

                cSex = 2;
                des.text = "";
                PlaySelectAnim();
                animWind.gameObject.SetActive(true);
                animWind.Play();
                if (input.value.Length == 0)
                {
                    input.value = Singleton<RandomName>.GetInstance().GetRandomName(cSex);
                }
                TypewriterEffect tw = des.GetComponent<TypewriterEffect>();
                if (tw != null)
                {
                    GameObject.Destroy(tw);
                }
                Invoke("SetDesc", 0.5f);
            }
        }

        /// <summary>
        /// Serves all four buttons and the model taps, choosing the action by the clicked object's
        /// name.
        /// </summary>
        public void OnClick(GameObject go)
        {
            if ("Sex1" == go.name || "Sex2" == go.name)
            {
                SetSex(go.name);
            }
            else if ("Confirm" == go.name)
            {
                // Ignored until ResetFlag clears the flag 3.5 seconds after a successful confirm.
                if (true == isSure)
                {
                    return;
                }
                // Checks run in order: sex chosen, name present, the IsQNMLGB check, then length.
                // The first check that fails shows its tip from the string table and stops.
                if (cSex == 0)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 160), null, 0, true, 0.8f);
                    return;
                }
                else if (string.IsNullOrEmpty(input.value))
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 161), null, 0, true, 0.8f);
                    return;
                }
                else if (Singleton<QNMLGB>.GetInstance().IsQNMLGB(input.value))
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 173), null, 0, true, 0.8f);
                    return;
                }
                else if (input.value.Length > 7)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 600), null, 0, true, 0.8f);
                    return;
                }
                else
                {
                    isSure = true;
                    PlaySelectAnim();
                    Invoke("ResetFlag", 3.5f);
                    this.Enter();
                }
            }
            else if ("Random" == go.name)
            {
                if (cSex == 0)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 160), null, 0, true, 0.8f);
                    return;
                }
                input.value = Singleton<RandomName>.GetInstance().GetRandomName(cSex);
            }
        }

        private void ResetFlag()
        {
            isSure = false;
        }

        private void SetDesc()
        {
            // The string ID follows the sex: cSex 1 gives 3726 and cSex 2 gives 3727.
            des.text = StringUtil.GetInstance().GetString(14, 3725u + cSex);
            // A fresh typewriter effect types the text from the start at 80 characters per second.
            TypewriterEffect ti = des.gameObject.AddComponent<TypewriterEffect>();
            ti.charsPerSecond = 80;
            fx001.gameObject.SetActive(true);
            fx001.GetComponent<TweenPosition>().enabled = true;
            fx001.GetComponent<TweenAlpha>().enabled = true;
            // Rewinding both tweens replays the fx001 effect from its start on every selection.
            fx001.GetComponent<TweenPosition>().ResetToBeginning();
            fx001.GetComponent<TweenAlpha>().ResetToBeginning();
            // SetFx001Active removes itself from the list when it runs, so each registration fires
            // once and hides fx001 after the fade ends.
            EventDelegate.Add(fx001.GetComponent<TweenAlpha>().onFinished, SetFx001Active);
        }

        private void SetFx001Active()
        {
            EventDelegate.Remove(fx001.GetComponent<TweenAlpha>().onFinished, SetFx001Active);
            fx001.gameObject.SetActive(false);
        }



        /// <summary>
        /// Requires cSex to be 1 or 2, which selects player[0] or player[1]; a "show" clip already
        /// playing is not restarted.
        /// </summary>
        private void PlaySelectAnim()
        {
            if (player[cSex - 1].IsPlaying("show") == false)
            {
                player[cSex - 1].Play("show");
            }
        }

        /// <summary>
        /// A model with no clip playing, for example after "show" ends, falls back to "stad".
        /// </summary>
        void FixedUpdate()
        {
            for (int i = 0; i < player.Length; ++i)
            {
                if (player[i].isPlaying == false)
                {
                    player[i].Play("stad");
                }
            }
        }
    }
}
