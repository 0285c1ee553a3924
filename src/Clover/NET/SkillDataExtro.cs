/*
 * Plain data record that ties a skill id to a troop model, an animation, several position, camera
 * and rotation vectors, move and remain times, and a shake switch with its timing; it has no
 * behaviour of its own.
 */
using UnityEngine;

namespace CalriVex
{
    public class SkillDataExtro
    {
        public int dwSkillID;
        public string strTroopModelID;
        public string strAnimID;
        public Vector3 ctPosF;
        public Vector3 cameraPosF;
        public Vector3 cameraEulerF;
        public Vector3 ctPosE;
        public Vector3 cameraPosE;
        public Vector3 cameraEulerE;
        public float fMoveTime;
        public float fRemainTime;
        public bool isShake;
        public float fShakeStartTime;
        public float fShakeLastTime;
        public float fRotationY;
        public float fRotationY_Enemy;
        public string strModel;
    }
}
