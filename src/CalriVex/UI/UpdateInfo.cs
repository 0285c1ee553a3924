/*
 * A minimal page: InitPage binds its UI data to the game object, and DestroyPage or OnClick
 * destroys that object.
 */
using UnityEngine;

namespace CalriVex
{
    public class UpdateInfo : UIPage
    {
        private UniWebView webview;

        public UpdateInfo()
        {
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        private void OnClick(GameObject go)
        {
            DestroyPage();
        }
    }

}
