/*
 * Plays the first part of the opening cutscene. InitPage puts a black cover under the UI camera
 * and hides the page. One second later, DelyActive shows the page and removes the cover after
 * another second. At 10.25 seconds, Stop destroys this page and creates the OpeningEndCG panel,
 * which runs its own timer.
 */
using UnityEngine;

namespace CalriVex
{
    public class OpeningStartCG : UIPage
    {

        public GameObject black;

        void Awake()
        {
            Invoke("DelyActive", 1f);
            Invoke("Stop", 10.25f);
        }

        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);

            GameObject uiCamera = GameObject.Find("UIRoot/Camera/");

            if (uiCamera)
            {
                black = ResourcesManager.GetInstance().Load("UI/CG/CG_Black") as GameObject;
                // AddChild makes a copy of the loaded prefab in the scene, so black now refers to
                // the copy that DelyActive destroys.
                black = NGUITools.AddChild(uiCamera, black);
            }
            this.gameObject.SetActive(false);
        }

        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }

        private void DelyActive()
        {
            this.gameObject.SetActive(true);

            Destroy(black, 1f);
        }

        public void Stop()
        {
            DestroyPage();

            UIFactory.Creator<OpeningEndCG>("UI/CG/", "CG_02_Panel", true, true, false);
        }
    } 
}
