/*
 * Trigger zones named "Left" or "Right" react only when the main character's object enters. Each
 * records its side on the CameraController. When the opposite side is already flagged, it calls
 * Right2Left or Left2Right and clears that opposite flag.
 */
using UnityEngine;

namespace CalriVex
{
    public class CameraTrigger : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            // Both the layer and the object name must match, so other characters on that layer are
            // ignored.
            if (other.gameObject.layer == LayerMask.NameToLayer("Character")
                && Game.GetInstance().mainShape.obj.name == other.name)
            {
                CameraController cameraController = Game.GetInstance().GetCameraController();
                if(name == "Left")
                {
                    cameraController.isLeftTrigger = true;
                    // After entering Right then Left, Right2Left runs and only isLeftTrigger stays
                    // set, ready for the next switch.
                    if(cameraController.isRightTrigger){
                        cameraController.Right2Left();
                        cameraController.isRightTrigger = false;
                    }
                }
                else if("Right" == name)
                {
                    cameraController.isRightTrigger = true;
                    if(cameraController.isLeftTrigger)
                    {
                        cameraController.Left2Right();
                        cameraController.isLeftTrigger = false;
                    }
                }
            }
        }
    }
}
