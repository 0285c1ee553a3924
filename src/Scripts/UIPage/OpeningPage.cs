/*
 * Two minimal pages: EndingPage binds its data on init and destroys its object on teardown.
 * OpeningPage does the same and also schedules OnStop five seconds after init.
 */
using System;
using USocket.Messages;
namespace CalriVex
{
    public class EndingPage : UIPage
    {
        public EndingPage()
        {
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
        }

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public class OpeningPage : UIPage
    {
        public OpeningPage()
        {
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
            Invoke("OnStop", 5);
        }

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// Has an empty body, so the scheduled call does nothing.
        /// </summary>
        private void OnStop()
        {
        }
    }
}
