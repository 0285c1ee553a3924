/*
 * Singleton that builds a statue in the scene for each worship entry, sends the main shape to
 * stand in front of one statue, and tracks the worship entries and a notice cooldown. Colossus
 * must run before Go2Colossus, because each call appends the standing point that Go2Colossus
 * indexes with cPos. Entries in worshipList are found by their type byte. Update has to be called
 * each frame so that canNotice turns back on after the wait.
 */
using CalriVex;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
    public class Worship : Singleton<Worship>
    {
        public bool initOK;
        public byte cPos;

        /// <summary>
        /// Only element 0 is read. It sets the statue's rotation, and that rotation decides the
        /// direction of the standing point.
        /// </summary>
        public Vector3[] euler = { new Vector3(0.0f, 233.56f, 0.0f) };

        public List<Vector3> wayPoint;

        public List<BaseDef.TagWorshipInfo> worshipList;

        public bool canNotice = true;

        private float nWaitTime = 3.0f;
        private float timer = 0.0f;
        public Worship()
        {
            wayPoint = new List<Vector3>();
            worshipList = new List<BaseDef.TagWorshipInfo>();
        }
        public void Colossus(BaseDef.TagWorshipInfo info)
        {
            // The type is offset by one after a literal 0, so type 0 looks up props_paiming_01.
            Vector3 point = GameObject.Find("Scene00/Paiming/props_paiming_0" + (info.type + 1) + "/point").transform.position;

            string modelName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerModelID(info.mLevel, info.cSex);

            GameObject model = GameObject.Instantiate(ResourcesManager.GetInstance().Load(modelName + "_H")) as GameObject;
            model.transform.position = point;
            model.transform.eulerAngles = euler[0];
            // This has to follow the rotation set above so that forward points the way the statue
            // faces. Points are appended in call order, so cPos indexes by the order of the
            // Colossus calls, not by type.
            wayPoint.Add(point + model.transform.forward * 2.0f);   // 膜拜时站在雕像前
            model.animation.Play("Idle02");

            GameObject wp = ResourcesManager.GetInstance().Load(modelName + "_wp") as GameObject;
            if (wp != null)
            {
                // The prefab's authored position and rotation are read before instantiation and
                // then reapplied as local values under the model, so they act as offsets from the
                // statue.
                Vector3 localPos = wp.transform.position;

                Vector3 localEuler = wp.transform.eulerAngles;

                wp = GameObject.Instantiate(wp) as GameObject;
                wp.transform.parent = model.transform;
                wp.transform.localPosition = localPos;
                wp.transform.localEulerAngles = localEuler;
            }

            GameObject light = ResourcesManager.GetInstance().Load("Model/Worship_T_" + info.type) as GameObject;
            Vector3 localEulerAngles = light.transform.eulerAngles;
            Vector3 localScale = light.transform.localScale;
            light = GameObject.Instantiate(light) as GameObject; ;
            light.transform.parent = model.transform;
            // The light sits at 2.6 above the model and the name label below it at 2.15.
            light.transform.localPosition = new Vector3(0.0f, 2.6f, 0.0f);
            light.transform.localEulerAngles = localEulerAngles;
            light.transform.localScale = localScale;


            GameObject text = ResourcesManager.GetInstance().Load("UI/Name") as GameObject;
            text = GameObject.Instantiate(text) as GameObject;
            text.transform.parent = model.transform;
            text.transform.localPosition = new Vector3(0.0f, 2.15f, 0.0f);
            text.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            text.GetComponent<TextMesh>().text = info.name;
        }

        public void Go2Colossus()
        {
            // If cPos is not below the number of recorded points, nothing happens.
            // OpenWorshipConfirmUI is handed to AutoMoveTo as its callback.
            if (cPos < wayPoint.Count)
            {
                Game.GetInstance().mainShape.AutoMoveTo(wayPoint[cPos], Game.GetInstance().mainShape.OpenWorshipConfirmUI);
            }          
        }

        public BaseDef.TagWorshipInfo GetTagTypeWorshipInfo(byte type)
        {
            // Returns the first entry with a matching type, or null when none matches.
            for (int i = 0, iCount = worshipList.Count; i < iCount; ++i)
            {
                if (worshipList[i].type == type)
                {
                    return worshipList[i];
                }
            }
            return null;
        }

        public void UpdateWorshipTimes(byte type ,ushort count)
        {
            for (int i = 0; i < worshipList.Count; i++)
            {
                if (worshipList[i].type == type)
                {
                    // Assigning through the list element compiles only because TagWorshipInfo is a
                    // reference type, which the null return above also shows. Only the first match
                    // is updated, and an unknown type adds nothing.
                    worshipList[i].count = count;
                    return;
                }
            }
        }

        public bool CandoAnyWorship()
        {
            // Returns false whenever the Worship feature is not open, whatever the entries say.
            if (CloverUtils.IsOpen("Worship", false))
            {
                for (int i = 0; i < worshipList.Count; ++i)
                {
                    if (worshipList[i].canWorship) return true;
                }
            }
            return false;
        }

        public void Update()
        {
            if (!canNotice)
            {
                // The timer advances only while notices are off. After 3 seconds, or about 180
                // frames at 60 fps, it resets to 0 and re-enables notices.
                timer += Time.deltaTime;
                if (timer >= nWaitTime)
                {
                    timer = 0.0f;
                    canNotice = true;
                }
            }
        }

    }
}
