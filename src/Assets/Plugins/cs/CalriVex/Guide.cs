/*
 * Runs step-by-step UI tutorials. Detect loads the steps for a target and type, creates GuidePage
 * and sets the static isGuide. Update then handles the current step each frame: it waits up to
 * fMaxTime for the step's page and button, lifts the button onto the Topmost layer, limits the
 * step camera's input to that layer, and positions the arrow, text and head. When
 * UIButton.strLastClickName matches the step's button name, the step is reported to the server,
 * layers and masks are restored and nCurrentStep advances. After the last step, onFinish runs and
 * Clear restores the saved camera masks and destroys the page.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CalriVex
{
    public class Guide : Singleton<Guide>
    {
        /// <summary>
        /// Seconds Update keeps waiting for a missing page or button before it abandons the guide.
        /// </summary>
        private const float fMaxTime = 6.0f;

        /// <summary>
        /// True while a guide runs. Update does nothing while it is false.
        /// </summary>
        public static bool isGuide;
        byte cGuidType;
        GameObject currentPage;
        GameObject currentBtn;
        public GuideData currentGuideData;
        /// <summary>
        /// Layer the button had before it was moved to Topmost. It is restored when the step ends
        /// or in Clear.
        /// </summary>
        int nLastBtnLayer;
        /// <summary>
        /// Step camera whose culling and event masks are changed for the current step. The
        /// originals are kept in the two fields below.
        /// </summary>
        Camera lastCamera;
        int nLastCullMask;
        int nLastEventMask;
        /// <summary>
        /// Hire3DPage and BattleCardUI cameras, muted during steps on the main UI camera. Each mask
        /// is saved only when a new camera instance is seen, so later steps do not overwrite the
        /// original with the 0 set here.
        /// </summary>
        UICamera hireCamera;
        LayerMask nHireEventMask;
        UICamera cardCamera;
        LayerMask nCardEventMask;
        /// <summary>
        /// UIPanel added to the button for one step and destroyed when the step ends.
        /// </summary>
        UIPanel panel;
        public int nCurrentStep;
        /// <summary>
        /// True once the current step's button is set up, so setup runs once per step.
        /// </summary>
        bool fReset;
        GuidePage guidePage;
        OnGuideFinish onFinish;
        /// <summary>
        /// Seconds spent waiting for the page or button. It is reset when the button is found and
        /// on each Detect.
        /// </summary>
        float fFuckTimer;

        public Guide()
        {
            isGuide = false;
            fReset = false;
            cGuidType = 0;
        }

        /// <summary>
        /// Looks up a guide by its ID only to read its nTargetID. Detect then reloads the data by
        /// target ID and type.
        /// </summary>
        public bool DetectByGuideID(int nID, BaseDef.GUIDE_TYPE type, OnGuideFinish finishDo = null)
        {
            currentGuideData = Singleton<GuideDataReader>.GetInstance().GetGuideDataByGuideID(nID, type);
            if (currentGuideData != null)
            {
                return Detect(currentGuideData.nTargetID, type, finishDo);
            }
            return false;
        }

        /// <summary>
        /// Returns true and starts a guide only when data exists, has steps and its type byte
        /// equals type.
        /// </summary>
        public bool Detect(int nID, BaseDef.GUIDE_TYPE type, OnGuideFinish finishDo = null)
        {
            if (Platform.GetInstance().pType == PlatformType.PT_RK && nID == 11)
            {
                NetManager.getInstance().SendLoadingInfo(2, 2);
            }
            // Cleared first so a failed Detect does not keep an earlier callback.
            onFinish = null;
            currentGuideData = Singleton<GuideDataReader>.GetInstance().GetGuideData(nID, type);
            if (currentGuideData != null && currentGuideData.listGuidData.Count > 0 && currentGuideData.cGuideType == (byte)type)
            {
                onFinish = finishDo;
                guidePage = UIFactory.Creator<GuidePage>("UI/", "GuidePage");
                guidePage.gameObject.layer = LayerMask.NameToLayer("2DUI");
                nCurrentStep = 0;
                cGuidType = currentGuideData.cGuideType;
                // Cleared so that a click made before the guide started cannot complete step 0.
                UIButton.strLastClickName = "";
                fReset = false;
                isGuide = true;
            }
            else
            {
                // A failed Detect also sets isGuide false, which halts Update for any guide
                // already in progress.
                isGuide = false;
            }
            fFuckTimer = 0.0f;
            return isGuide;
        }

        public void Update()
        {
            if (isGuide)
            {
                // A guide page destroyed from outside ends the guide through Clear.
                if (guidePage == null)
                {
                    Clear();
                    return;
                }
                if (nCurrentStep < currentGuideData.listGuidData.Count)
                {
                    guidePage.gameObject.layer = LayerMask.NameToLayer("2DUI");
                    GuideData.GuideDataItem pData = currentGuideData.listGuidData[nCurrentStep];
                    // Page lookup phase. Once the page is found, button setup starts in the next
                    // frame's else branch.
                    if (currentPage == null || currentPage.name != pData.strUIPage)
                    {
                        currentPage = CloverUtils.GetUIObjByName(pData.strUIPage);
                        if (currentPage == null)
                        {
                            fFuckTimer += Time.deltaTime;
                            // After 6 seconds without the page, the guide is abandoned.
                            if (fFuckTimer > fMaxTime)
                            {
                                fFuckTimer = 0.0f;
                                Clear();
                                Debug.LogError("引导个J8");
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Button setup runs once per step until fReset is cleared by a matching
                        // click.
                        if (!fReset)
                        {
                            // Button lookup under the page; a missing button feeds the same
                            // 6-second timer.
                            Transform ctrans = currentPage.transform.Find(pData.strBtnPath);
                            if (ctrans == null)
                            {
                                currentBtn = null;
                                fFuckTimer += Time.deltaTime;
                                if (fFuckTimer > fMaxTime)
                                {
                                    fFuckTimer = 0.0f;
                                    Clear();
                                    Debug.LogError("引导个J8");
                                    return;
                                }
                            }
                            else
                            {
                                currentBtn = ctrans.gameObject;
                                fFuckTimer = 0.0f;
                            }
                            if (currentBtn != null)
                            {
                                guidePage.DelyActive(pData.fDely);
                                bool isUIGlass = false;
                                Camera uicamera = null;
                                // A button on the 3DUI layer places the arrow by projecting from a
                                // 3D camera instead of the button's own position.
                                if (currentBtn.layer == LayerMask.NameToLayer("3DUI"))
                                {
                                    isUIGlass = true;
                                }
                                guidePage.SetActive(true);
                                fReset = true;
                                // Extra UIPanel at depth 13 on the highlighted button.
                                panel = currentBtn.AddComponent(typeof(UIPanel)) as UIPanel;
                                panel.depth = 13;
                                lastCamera = GameObject.Find(pData.strCamera).camera;
                                // Steps on the main UI camera mute the Hire3DPage and BattleCardUI
                                // cameras. Other steps mute the main UI camera and pick a 3D
                                // camera for the arrow, with BattleCardUI overriding Hire3DPage if
                                // both exist. Clear later sets the main camera to 2DUI events
                                // rather than a saved value.
                                if (pData.strCamera == "UIRoot/Camera")
                                {
                                    GameObject hire3d = CloverUtils.GetUIObjByName("Hire3DPage");
                                    if (hire3d)
                                    {
                                        UICamera hireCam = hire3d.transform.Find("Camera").GetComponent<UICamera>();
                                        if (hireCamera != hireCam)
                                        {
                                            hireCamera = hireCam;
                                            nHireEventMask = hireCam.eventReceiverMask;
                                        }
                                        hireCam.eventReceiverMask = 0;
                                    }
                                    hire3d = CloverUtils.GetUIObjByName("BattleCardUI");
                                    if (hire3d)
                                    {
                                        UICamera cardCam = hire3d.transform.Find("3DUI/3DUICamera").GetComponent<UICamera>();
                                        if (cardCamera != cardCam)
                                        {
                                            cardCamera = cardCam;
                                            nCardEventMask = cardCam.eventReceiverMask;
                                        }
                                        cardCam.eventReceiverMask = 0;
                                    }
                                }
                                else
                                {
                                    GameObject.Find("UIRoot/Camera").GetComponent<UICamera>().eventReceiverMask = 0;
                                    GameObject hire3d = CloverUtils.GetUIObjByName("Hire3DPage");
                                    if (hire3d)
                                    {
                                        uicamera = hire3d.transform.Find("Camera").camera;
                                    }
                                    hire3d = CloverUtils.GetUIObjByName("BattleCardUI");
                                    if (hire3d)
                                    {
                                        uicamera = hire3d.transform.Find("3DUI/3DUICamera").camera;
                                    }
                                }
                                // Saves the step camera's masks. It then adds Topmost to its
                                // culling mask and limits its events to Topmost, so only the
                                // lifted button receives input.
                                nLastCullMask = lastCamera.cullingMask;
                                nLastEventMask = (int)lastCamera.GetComponent<UICamera>().eventReceiverMask;
                                lastCamera.cullingMask = 1 << LayerMask.NameToLayer("Topmost") | nLastCullMask;
                                lastCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Topmost");
                                nLastBtnLayer = currentBtn.layer;
                                currentBtn.layer = LayerMask.NameToLayer("Topmost");
                                // Turning an active button off and on re-runs its components'
                                // OnDisable and OnEnable under the new layer and panel. Inactive
                                // buttons stay inactive.
                                if (currentBtn.activeSelf)
                                {
                                    currentBtn.SetActive(false);
                                    currentBtn.SetActive(true);
                                }
                                if (!isUIGlass)
                                {
                                    // Without a configured arrowPos, the "14_01" arrow is moved
                                    // onto the button. For Back and Close buttons the whole
                                    // pointer is also shifted 42 units left, except on
                                    // NewHirePage.
                                    if (pData.arrowPos == Vector3.zero)
                                    {
                                        if (currentBtn.name == "Back" || currentBtn.name == "Close")
                                        {
                                            if (currentPage.name != "NewHirePage")
                                            {
                                                guidePage.point.transform.Find("14_01").position = currentBtn.transform.position;
                                                guidePage.point.transform.localPosition -= new Vector3(42, 0, 0);
                                            }
                                            else
                                            {
                                                guidePage.point.transform.Find("14_01").position = currentBtn.transform.position;
                                            }
                                        }
                                        else
                                        {
                                            guidePage.point.transform.Find("14_01").position = currentBtn.transform.position;
                                        }
                                    }
                                    else
                                    {
                                        // With a configured arrowPos, the pointer goes there and
                                        // the arrow sits at a fixed local offset.
                                        guidePage.point.transform.localPosition = pData.arrowPos;
                                        guidePage.point.transform.Find("14_01").localPosition = new Vector3(-33, -143, 0);
                                    }
                                }
                                else
                                {
                                    if (pData.arrowPos != Vector3.zero)
                                    {
                                        guidePage.point.transform.localPosition = pData.arrowPos;
                                        guidePage.point.transform.Find("14_01").localPosition = new Vector3(-33, -143, 0);
                                    }
                                    else
                                    {
                                        if (uicamera)
                                        {
                                            // Projects the button through the 3D camera to the
                                            // screen, drops z, then converts back through the UI
                                            // camera so the arrow lands over the 3D button.
                                            Vector3 temp = uicamera.WorldToScreenPoint(currentBtn.transform.position);
                                            temp.z = 0;
                                            temp = Game.GetInstance().GetUICamera().ScreenToWorldPoint(temp);
                                            guidePage.point.transform.Find("14_01").position = temp;
                                        }
                                        else
                                        {
                                            Debug.LogError("fuckCamera");
                                        }
                                    }
                                }
                                // Text, its position and the head position come straight from the
                                // step data.
                                guidePage.text.transform.localPosition = pData.textPos;
                                guidePage.text.text = pData.strText;
                                guidePage.head.transform.localPosition = pData.girlPos;
                            }
                            else
                            {
                                Debug.LogError("没有" + pData.strBtn + "对应的按钮,引导中断,我对不起党对不起谁国家");
                            }
                        }
                    }
                    // Hides the dark overlay on these zero-based steps of targets 11, 1109 and
                    // 1115; every other step shows it.
                    if ((currentGuideData.nTargetID == 11 && nCurrentStep == 4) ||
                        (currentGuideData.nTargetID == 1109 && (nCurrentStep == 7 || nCurrentStep == 8 || nCurrentStep == 9)) ||
                        (currentGuideData.nTargetID == 1115 && (nCurrentStep == 4 || nCurrentStep == 6)))
                    {
                        if (guidePage != null)
                            guidePage.black.SetActive(false);
                    }
                    else
                    {
                        if (guidePage != null)
                            guidePage.black.SetActive(true);
                    }
                    // Step 6 of guide 8 also requires DBAPage.HitTarget to be "T2". Until it is,
                    // the click stays recorded and is checked again each frame.
                    if (currentGuideData.nGuideID == 8 && nCurrentStep == 6 && UIButton.strLastClickName == pData.strBtn)
                    {
                        if (DBAPage.HitTarget == "T2")
                        {
                            Debug.Log("第" + (nCurrentStep + 1) + "步," + UIButton.strLastClickName);
                            // Sends the one-based number of the step just finished; finishing
                            // index 6 sends 7.
                            NetManager.getInstance().SendGuideStep((ushort)currentGuideData.nGuideID, (ushort)(nCurrentStep + 1));
                            UIButton.strLastClickName = "";
                            ++nCurrentStep;
                            if (currentBtn != null)
                            {
                                // Undoes this step's layer, mask and panel changes and also
                                // destroys the button's Rigidbody. The hire and card cameras stay
                                // muted until Clear.
                                currentBtn.layer = nLastBtnLayer;
                                lastCamera.cullingMask = nLastCullMask;
                                lastCamera.GetComponent<UICamera>().eventReceiverMask = nLastEventMask;
                                UnityEngine.Object.Destroy(panel);
                                UnityEngine.Object.Destroy(currentBtn.rigidbody);
                                currentBtn = null;
                            }
                            guidePage.SetActive(false);
                            fReset = false;
                        }
                    }
                    else if (pData.strBtn == UIButton.strLastClickName)
                    {
                        // Normal step completion: the same report, restore and advance as the
                        // special case above.
                        Debug.Log("第" + (nCurrentStep + 1) + "步," + UIButton.strLastClickName);
                        NetManager.getInstance().SendGuideStep((ushort)currentGuideData.nGuideID, (ushort)(nCurrentStep + 1));
                        UIButton.strLastClickName = "";
                        ++nCurrentStep;
                        if (currentBtn != null)
                        {
                            currentBtn.layer = nLastBtnLayer;
                            lastCamera.cullingMask = nLastCullMask;
                            lastCamera.GetComponent<UICamera>().eventReceiverMask = nLastEventMask;
                            UnityEngine.Object.Destroy(panel);
                            UnityEngine.Object.Destroy(currentBtn.rigidbody);
                            currentBtn = null;
                        }
                        guidePage.SetActive(false);
                        fReset = false;
                    }
                }
                else
                {
                    // All steps done: the callback runs before Clear.
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                    Clear();
                }
            }
        }

        /// <summary>
        /// Ends any guide. It restores the button layer, the step camera masks and the saved hire
        /// and card masks, sets the main UI camera to 2DUI events, destroys the guide page and
        /// resets step and data. lastCamera is not cleared, so a later Clear applies the same saved
        /// masks again.
        /// </summary>
        public void Clear()
        {
            isGuide = false;
            if (currentBtn != null)
            {
                currentBtn.layer = nLastBtnLayer;
                UnityEngine.Object.Destroy(panel);
                UnityEngine.Object.Destroy(currentBtn.rigidbody);
                currentBtn = null;
            }
            if (lastCamera)
            {
                lastCamera.cullingMask = nLastCullMask;
                lastCamera.GetComponent<UICamera>().eventReceiverMask = nLastEventMask;
            }
            if (hireCamera)
            {
                hireCamera.eventReceiverMask = nHireEventMask;
            }
            hireCamera = null;
            if (cardCamera)
            {
                cardCamera.eventReceiverMask = nCardEventMask;
            }
            cardCamera = null;
            GameObject.Find("UIRoot/Camera").GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2DUI");
            if (guidePage)
            {
                guidePage.DestroyPage();
            }
            // Logs how many steps were completed before the guide ended.
            Debug.Log("引导完毕,一共" + nCurrentStep + "步");
            nCurrentStep = 0;
            currentGuideData = null;
        }
    }
}
