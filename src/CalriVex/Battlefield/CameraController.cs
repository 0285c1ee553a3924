/*
 * Drives the battle camera. FixedUpdate runs, in priority order, the opening fade to black, a
 * timed shake and bullet-time tracking of a projectile. LateUpdate runs a troop closeup, smooth
 * following of a transform, or framing of the battlefield centre. Death shots and scripted moves
 * are chains of position, rotation and field-of-view tweens, where each tween's finish callback
 * starts the next stage and the last one clears the busy flags. isCloseup is shared by Closeup and
 * Die: while it is set, new closeups and death shots are ignored and both follow modes in
 * LateUpdate stand still.
 */
namespace CalriVex
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Bullet-time shot. Init aims a projectile at its target and places the camera beside it. Each
    /// UpdateBulletTime call then waits out delay seconds, and after that flies the bullet along
    /// its forward axis and pulls the camera after it.
    /// </summary>
    public class BulletTime
    {
        public BulletTime()
        {
            // Three seconds of hold before anything moves; timer counts up toward it.
            delay = 3.0f;
            timer = 0.0f;
        }

        public void Init(Camera camera0, GameObject bullet, Vector3 target)
        {
            this.camera0 = camera0;
            this.bullet = bullet;
            this.target = target;

            // The direction is taken before the camera moves. It also becomes the bullet's forward
            // axis, which UpdateBulletTime later uses as its flight direction.
            Vector3 dir = target - bullet.transform.position;
            bullet.transform.forward = dir.normalized;

            // Lifting the direction by 20 to 50 units and scaling it by a random 0 to 0.6 puts the
            // camera above and partway along the flight line. For dir (10,0,0), a lift of 30 and a
            // factor of 0.5 shift the camera by (5,15,0).
            dir.y += Random.Range(20f, 50f);
            camera0.transform.position += dir * Random.Range(0, 0.6f);
            camera0.transform.LookAt(bullet.transform);

            // Resetting the timer lets a reused instance start a fresh hold.
            timer = 0.0f;
        }

        public void UpdateBulletTime()
        {
            // This is called from FixedUpdate, where Time.deltaTime reports the fixed step, so the
            // hold and the speeds below are in seconds.
            if (timer <= delay)
            {
                timer += Time.deltaTime;
            }
            else
            {
                bullet.transform.Translate((bullet.transform.forward * this.bulletSpeed) * Time.deltaTime, Space.World);
                // The camera turns to the bullet before it moves, so each step closes in along the
                // current line of sight at cameraSpeed, slower than the bullet's 12 units per
                // second.
                camera0.transform.LookAt(bullet.transform);
                camera0.transform.Translate((camera0.transform.forward * cameraSpeed) * Time.deltaTime, Space.World);
            }
        }

        private float delay;                // 开始延时
        private float timer;                // 定时器
        private float bulletSpeed = 12.0f;  // 子弹飞行速度
        private float cameraSpeed = 8.0f;   // 摄像机飞行速度

        private Camera camera0;
        private GameObject bullet;
        private Vector3 target;
    }

    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Seconds of real time that must pass between two accepted Closeup calls.
        /// </summary>
        private const float closeupCd = 3.0f; // 两次特写之间的冷却时间
        /// <summary>
        /// Rate per second for both the fade timer in UpdateCGCameraFade and the closeup approach
        /// in UpdateCloseup.
        /// </summary>
        private const float cgAnimSwitchSpeed = 3.0f;
        /// <summary>
        /// Field of view restored after a death shot and set when the opening fade turns.
        /// </summary>
        private const float FOV = 40.0f;

        /// <summary>
        /// Unity creates the component itself. These defaults start it with following, closeup,
        /// bullet time, the opening fade and scripted moves all switched off.
        /// </summary>
        private CameraController()
        {
            isLeftTrigger = false;
            isRightTrigger = false;
            isCloseup = false;
            lastCloseupTime = 0.0f;
            isBulletTime = false;
            bulletTime = new BulletTime();
            smoothFollow = false;                   // 默认关闭摄像机跟随
            followTroop = false;
            isUpdateY = false;
            offset = Vector3.zero;
            cOffsetOp = 0;
            cgAnim = false;                         // 战斗开始镜头渐变
            cgAnimTimer = 0.0f;
            cgAnimSwitch = false;

            isMoveTo = false;                       // 摄像机定点移动开关
            isMoveBack = false;
            fTimer = 0;
        }

        /// <summary>
        /// 战斗开始渐变动画
        /// </summary>
        public void BeginBattleCgAnim()
        {
            // Needs a scene object named ScreenFader with a GUITexture. It is stretched over the
            // whole screen and made transparent so UpdateCGCameraFade can darken it from clear.
            this.guiTexture = GameObject.Find("ScreenFader").GetComponent<GUITexture>() as GUITexture;
            this.guiTexture.enabled = true;
            this.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
            this.guiTexture.color = Color.clear;
            // The fade only starts in FixedUpdate once the camera's own animation has stopped
            // playing.
            cgAnim = true;
            cgAnimTimer = 0.0f;
            cgAnimSwitch = false;
        }

        void FixedUpdate()
        {
            // Outside battle the camera is left alone. In battle, the opening fade and then a
            // shake each take the whole step and hold back bullet time.
            if (Game.GetInstance().GetGameState() != GameState.BATTLE)
            {
                return;
            }
            else if (cgAnim && !animation.isPlaying)
            {
                this.UpdateCGCameraFade();
                return;
            }

            if (isShake)
            {
                this.UpdateShake();
                return;
            }
            
            if (isBulletTime)
            {
                bulletTime.UpdateBulletTime();
            }
        }

        void LateUpdate()
        {
            // A closeup started by Closeup takes over the frame. Die sets isCloseup without
            // setting targetTroop, so during a death shot this branch is skipped, and the
            // isCloseup checks below keep both follow modes from fighting the tweens.
            if (isCloseup && targetTroop != null)
            {
                this.UpdateCloseup();
                return;
            }

            if (this.smoothFollow && !isCloseup)
            {
                // Smooth follow eases the yaw and height toward the target's, places the camera
                // distance units behind the target along the eased yaw, and aims 1.8 units above
                // the target's origin. rotationDamping has no initializer, so unless it is set
                // elsewhere the factor is zero and the yaw never changes.
                if (this.sfTarget != null)
                {
                    // 摄像机旋转
                    float wantedRotationAngle = sfTarget.eulerAngles.y;
                    // 摄像机高度
                    float wantedHeight = sfTarget.position.y + height;
                    // 摄像机位置
                    float currentRotationAngle = transform.eulerAngles.y;
                    float currentHeight = transform.position.y;
                    currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
                    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

                    Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

                    // The position is rebuilt from the target each frame, so only height and yaw
                    // are smoothed; the horizontal distance snaps.
                    transform.position = sfTarget.position;
                    transform.position -= currentRotation * Vector3.forward * distance;

                    Vector3 vec = transform.position;
                    vec.y = currentHeight;
                    transform.position = vec;

                    vec = sfTarget.transform.position + new Vector3(0, 1.8f, 0);
                    transform.LookAt(vec);
                }
            }
            else if (this.followTroop && !isCloseup)
            {
                // Nothing moves until the battlefield reports that it is initialised and has a
                // non-zero centre.
                if (!Battlefield.GetInstance().init)
                {
                    return;
                }
                
                Vector3 newPos = transform.position;
                Vector3 center = Battlefield.GetInstance().GetCenter();
                if (center == Vector3.zero)
                {
                    return;
                }
                // The camera sits distance units behind the centre in z and, below, distance units
                // to its side in x.
                newPos.z = center.z - distance;

                if (this.isUpdateY)
                {
                    // Once UpdateCameraAngles has switched this on, height is pinned to the battle
                    // height stored by FollowTroop and a slow sway is added on top.
                    newPos = new Vector3(center.x + distance, this.cameraInit4Battle.y, newPos.z);

                    // When cOffsetOp is 0 the offset drifts by (1,0,2) times 0.25 per second, and
                    // when it is 1 it drifts back. The direction flips past x = ±0.5, so after the
                    // first leg the sway runs 4 seconds each way between about ±0.5 in x and ±1 in
                    // z.
                    if (cOffsetOp == 0)
                    {
                        offset += new Vector3(1, 0, 2) * Time.deltaTime * 0.25f;
                        if (offset.x > 0.5f)
                        {
                            cOffsetOp = 1;
                        }
                    }
                    else if (cOffsetOp == 1)
                    {
                        offset -= new Vector3(1, 0, 2) * Time.deltaTime * 0.25f;
                        if (offset.x < -0.5f)
                        {
                            cOffsetOp = 0;
                        }
                    }

                    newPos += offset;

                    // Lerping by 5·deltaTime each frame closes most of the gap quickly. The other
                    // branch uses deltaTime alone and keeps the current height, so it trails
                    // further behind.
                    transform.position = Vector3.Lerp(transform.position, newPos, 5.0f * Time.deltaTime);
                }
                else
                {
                    newPos = new Vector3(center.x + distance, newPos.y, newPos.z);
                    transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// Each call moves the angles 5·deltaTime of the way to BattlefieldInitEuler, so they only
        /// settle if this is called every frame. It also switches troop following into its
        /// fixed-height mode.
        /// </summary>
        public void UpdateCameraAngles()
        {
            this.isUpdateY = true;
            transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, BattlefieldInitEuler, 5.0f * Time.deltaTime);
        }

        /// <summary>
        /// 镜头震动
        /// </summary>
        public void Shake(float fStart, float fLast)
        {
            // fStart is the wait before shaking and fLast is how long the shake lasts after that,
            // both in seconds as counted by UpdateShake.
            fShakeStartTime = fStart;
            fShakeLastTime = fLast;
            fShakeTimer = 0.0f;
            isShake = true;
            // Zero marks that the resting position has not been captured yet.
            shakeTarget = Vector3.zero;
        }

        /// <summary>
        /// 镜头震动
        /// </summary>
        private void UpdateShake()
        {
            if (fShakeTimer >= fShakeStartTime)
            {
                // The main camera's position is captured on the first shaking step and every
                // jitter is drawn around it, so the offsets do not pile up.
                if (shakeTarget == Vector3.zero)
                {
                    shakeTarget = Camera.main.transform.position;
                }
                // Jitters up to 2 units in x and z but never in height; StartFire is called on
                // every shaking step.
                Camera.main.transform.position = shakeTarget + new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
                Battlefield.GetInstance().StartFire();

                // With fStart 0.5 and fLast 1, steps from 0.5 s onward shake, and the first step
                // at or past 1.5 s is the last one: it clears the flag and calls StopFire.
                if (fShakeTimer >= (fShakeStartTime + fShakeLastTime))
                {
                    isShake = false;
                    Battlefield.GetInstance().StopFire();
                }
            }
            // The timer advances after the checks, so the first step of a shake sees zero.
            fShakeTimer += Time.deltaTime;
        }

        public void SetFollowTroop(bool value)
        {
            this.followTroop = value;
        }

        public bool IsCloseup() // 是否在特写中
        {
            return this.isCloseup;
        }

        /// <summary>
        /// 获取组件，没有则添加
        /// </summary>
        private T GetCameraComponent<T>() where T : Component
        {
            // Reuses an existing tween on the camera, so repeated shots retarget one component
            // instead of adding new ones.
            T c = base.camera.GetComponent<T>();
            if (c == null)
            {
                c = base.camera.gameObject.AddComponent(typeof(T)) as T;
            }
            return c;
        }

        public void Die(Troop troop, float fFOV = 25.0f)
        {
            // A death shot is ignored while any closeup or death shot is running.
            if (isCloseup)
            {
                return;
            }
            isCloseup = true;

            // Over Speed4Die seconds the camera moves to 24 units right of and 24 units back from
            // the troop, at battle height, while the field of view narrows from 40 to fFOV. The
            // position tween's finish starts the return.
            TweenPosition tp = this.GetCameraComponent<TweenPosition>();
            this.oldCameraPos = base.camera.transform.position;
            tp.from = oldCameraPos;
            tp.to = new Vector3(troop.position.x + 24.0f, this.cameraInit4Battle.y, troop.position.z - 24.0f);
            tp.duration = Speed4Die;
            tp.delay = 0.0f;
            tp.enabled = true;
            tp.ResetToBeginning();
            // OnTPFinish4Die removes itself when it runs, so the return tween finishing does not
            // start another return.
            EventDelegate.Add(tp.onFinished, OnTPFinish4Die);

            TweenFOV tf = this.GetCameraComponent<TweenFOV>();
            tf.from = FOV;
            tf.to = fFOV;
            tf.duration = Speed4Die;
            tf.delay = 0.0f;
            tf.enabled = true;
            tf.ResetToBeginning();
        }

        private Vector3 oldCameraPos;
        /// <summary>
        /// Fixed battle pose. Its y is the camera height used by the scripted return, FollowTroop
        /// and the opening shot, and the euler angles are the pose those moves turn to.
        /// </summary>
        private Vector3 BattlefieldInitPos = new Vector3(155.4073f, 16.3f, 45.53157f);
        private Vector3 BattlefieldInitEuler = new Vector3(23.4f, 318.9999f, 0f);

        private void OnTPFinish4Die()
        {
            TweenPosition tp = this.GetCameraComponent<TweenPosition>();
            EventDelegate.Remove(tp.onFinished, OnTPFinish4Die);

            // After a one-second hold, the camera tweens back to the saved x and z at battle
            // height, and the field of view widens from its current value back to 40.
            tp.from = base.camera.transform.position;
            tp.to = new Vector3(oldCameraPos.x, this.cameraInit4Battle.y, oldCameraPos.z);
            tp.duration = Speed4Die;
            tp.delay = 1.0f;
            tp.enabled = true;
            tp.ResetToBeginning();

            TweenFOV tf = this.GetCameraComponent<TweenFOV>();
            tf.from = base.camera.fieldOfView;
            tf.to = FOV;
            tf.duration = Speed4Die;
            tf.delay = 1.0f;
            tf.enabled = true;
            tf.ResetToBeginning();

            // isCloseup is cleared only when the field-of-view tween ends. OnDieFinish unhooks
            // itself first, so later FOV tweens do not reach it.
            EventDelegate.Add(tf.onFinished, OnDieFinish);
        }

        private void OnDieFinish()
        {
            EventDelegate.Remove(this.GetCameraComponent<TweenFOV>().onFinished, OnDieFinish);
            isCloseup = false;
        }

        /// <summary>
        /// 相机移动至指定位置
        /// </summary>
        /// <param name="target">移动目标</param>
        /// <param name="euler">摄像机欧拉角</param>
        /// <param name="fMoveTime">移动时间</param>
        /// <param name="fRemainTime">停留时间</param>
        public void MoveToLinear(Vector3 target, Vector3 euler, float fMoveTime, float fRemainTime)
        {
            // Starts a scripted shot: it marks the camera as commanded, pauses troop following,
            // and saves the current pose whose x and z the return leg uses.
            isCMDCamera = true;
            this.Speed4Move = fMoveTime;
            this.fTime4Remain = fRemainTime;
            isMoveTo = true;
            this.moveToTarget = target;
            this.moveToEuler = euler;
            isMoveBack = false;
            followTroop = false;
            this.oldCameraPos = base.camera.transform.position;
            this.oldCameraEuler = base.camera.transform.eulerAngles;
            this.fTimer = 0.0f;

            TweenPosition tp = base.camera.GetComponent<TweenPosition>();
            if (tp == null)
            {
                tp = base.camera.gameObject.AddComponent(typeof(TweenPosition)) as TweenPosition;
            }
            tp.from = oldCameraPos;
            tp.to = target;
            tp.delay = 0.0f;
            tp.duration = Speed4Move;
            tp.enabled = true;
            tp.ResetToBeginning();

            // Called directly rather than from the tween's finish, so the rotation tween runs
            // alongside the move and both end together.
            this.OnTPFinish();
        }

        private void OnTPFinish()
        {
            if (isMoveTo)
            {
                TweenRotation tr = base.camera.GetComponent<TweenRotation>();
                if (tr == null)
                {
                    tr = base.camera.gameObject.AddComponent(typeof(TweenRotation)) as TweenRotation;
                }
                tr.from = this.oldCameraEuler;
                tr.to = this.moveToEuler;
                tr.delay = 0.0f;
                tr.duration = Speed4Move;
                tr.enabled = true;
                tr.ResetToBeginning();
                // The rotation tween's finish drives the return leg in OnTRFinish.
                EventDelegate.Add(tr.onFinished, OnTRFinish);
            }
        }

        private void OnTRFinish()
        {
            // The return leg reuses the same rotation tween, so its finish calls this again; by
            // then isMoveTo is false and nothing happens.
            if (isMoveTo)
            {
                isMoveTo = false;
                // From here IsArrivedTarget reports true until the next MoveToLinear.
                isMoveBack = true;

                TweenPosition tp = base.camera.GetComponent<TweenPosition>();
                if (tp == null)
                {
                    tp = base.camera.gameObject.AddComponent<TweenPosition>();
                }
                tp.from = base.camera.transform.position;
                tp.to = new Vector3(oldCameraPos.x, BattlefieldInitPos.y, oldCameraPos.z);
                // Both return tweens wait fTime4Remain seconds at the target, then take fMoveTime
                // seconds to reach the saved x and z at battle height and the fixed battle angles.
                tp.delay = fTime4Remain;
                tp.duration = Speed4Move;
                tp.enabled = true;
                tp.ResetToBeginning();

                TweenRotation tr = base.camera.GetComponent<TweenRotation>();
                if (tr == null)
                {
                    tr = base.camera.gameObject.AddComponent<TweenRotation>();
                }
                tr.from = base.camera.transform.eulerAngles;
                tr.to = BattlefieldInitEuler;
                tr.delay = fTime4Remain;
                tr.duration = Speed4Move;
                tr.enabled = true;
                tr.ResetToBeginning();

                // Fires when the return tweens end; with a remain time of 2 and a move time of 1,
                // that is after 3 seconds.
                base.Invoke("OnCMDCameraReset", (fTime4Remain + Speed4Move));
            }
        }

        private void OnCMDCameraReset()
        {
            // Hands the camera back to troop following and drops the commanded flag.
            this.followTroop = true;
            isCMDCamera = false;
        }

        /// <summary>
        /// Public flag that is set while a MoveToLinear shot runs, until OnCMDCameraReset clears
        /// it.
        /// </summary>
        public bool isCMDCamera;

        public void Closeup(Troop troop)
        {
            if (isCloseup)
            {
                return;
            }
            // Real time since startup ignores time scale, so the 3-second cooldown holds even when
            // the game is slowed. Calls made inside the cooldown are dropped, not queued.
            if ((Time.realtimeSinceStartup - lastCloseupTime) > closeupCd)
            {
                lastCloseupTime = Time.realtimeSinceStartup;
                targetTroop = troop;
                target = troop.position;
                // The target sits xOffset to the side of the troop and back in z by |xOffset /
                // tan(yaw)|; at a yaw of 45 degrees that is 23 units back. The height drops by
                // 1/4.5 of the gap to the troop: a camera at 16.3 and a troop at 0 give about
                // 12.68.
                target.x += xOffset;
                target.z -= Mathf.Abs(xOffset / Mathf.Tan(camera.transform.eulerAngles.y * Mathf.Deg2Rad));
                target.y = camera.transform.position.y - (camera.transform.position.y - target.y) / 4.5f;

                positionInit = camera.transform.position;
                rotationInit = camera.transform.rotation;
                dir = troop.position - camera.transform.position;
                isCloseup = true;
            }
        }

        void UpdateCloseup()
        {
            // Each frame covers 3·deltaTime of the remaining distance, slowing as it nears. Within
            // 0.2 units the closeup ends, the camera stays where it is, and the follow modes
            // resume on the next frame.
            camera.transform.position = Vector3.Lerp(camera.transform.position, target, Time.deltaTime * cgAnimSwitchSpeed);
            camera.transform.LookAt(targetTroop.position);

            if (Vector3.Distance(camera.transform.position, target) < 0.2f)
            {
                isCloseup = false;
                targetTroop = null;
            }
        }

        public void BulletTimeplayback(GameObject bullet, Vector3 target)
        {
            // Bullet time then runs from FixedUpdate whenever no fade or shake is active.
            bulletTime.Init(base.camera, bullet, target);
            isBulletTime = true;
        }

        public void SmoothFollow(Transform target)
        {
            this.sfTarget = target;
            this.smoothFollow = true;
            // Snaps the camera height units above the target; LateUpdate moves it behind the
            // target from the next frame on.
            base.camera.transform.position = target.transform.position + Vector3.up * this.height;
        }

        public void FollowTroop(float dist)
        {
            this.distance = dist;
            // The battle height comes from the fixed pose, not from the current camera. isUpdateY
            // stays as it was until UpdateCameraAngles sets it.
            this.cameraInit4Battle = Battlefield.GetInstance().GetAllCenter();
            this.cameraInit4Battle.y = BattlefieldInitPos.y;
            this.cameraInit4BattleRotation = base.camera.transform.rotation;
            this.followTroop = true;
        }

        private void UpdateCGCameraFade()
        {
            // The timer rises at 3 per second while the overlay darkens from clear to black. Once
            // it reaches 1 the direction flips and, behind full black, the camera jumps 43 units
            // above the fixed pose with a 60-degree pitch and a field of view of 40.
            if (cgAnimTimer >= 1)
            {
                cgAnimSwitch = true;
                camera.transform.position = BattlefieldInitPos + new Vector3(0, 43, 0);
                Vector3 euler = BattlefieldInitEuler;
                euler.x = 60;
                this.gameObject.transform.eulerAngles = euler;
                camera.fieldOfView = FOV;
            }
            else if (cgAnimTimer < 0)
            {
                // When the timer falls below zero, the overlay is hidden and the battlefield is
                // told the opening shot is over. Clearing cgAnim lets FixedUpdate move on to shake
                // and bullet time.
                cgAnim = false;
                this.guiTexture.enabled = false;
                Battlefield.GetInstance().OnCGEnd();
                return;
            }

            // Color.Lerp clamps its factor, so an overshoot past 1 still shows plain black.
            guiTexture.color = Color.Lerp(Color.clear, Color.black, cgAnimTimer);

            if (cgAnimSwitch == false)
            {
                // With a 0.02 s fixed step each step adds 0.06, so each half of the fade takes
                // about 17 steps.
                cgAnimTimer += Time.deltaTime * cgAnimSwitchSpeed;
            }
            else
            {
                cgAnimTimer -= Time.deltaTime * cgAnimSwitchSpeed;
            }
        }

        public bool IsArrivedTarget()
        {
            // True from the end of the outbound rotation until the next MoveToLinear, including
            // while the return leg plays.
            return !isMoveTo && isMoveBack;
        }

        private Vector3 moveToTarget;
        private Vector3 moveToEuler;
        private bool isMoveTo;
        private float Speed4Move;
        private float fTime4Remain;

        private bool isMoveBack;
        private Vector3 oldCameraEuler;
        private float fTimer;
        public bool isLeftTrigger;
        public bool isRightTrigger;

        /// <summary>
        /// Sideways distance of a closeup target from the troop, used by Closeup.
        /// </summary>
        private float xOffset = 23.0f;
        private Vector3 positionInit;
        private Quaternion rotationInit;
        private bool isCloseup;
        private float lastCloseupTime;
        private Vector3 dir;
        /// <summary>
        /// Duration in seconds of each stage of a death shot.
        /// </summary>
        private float Speed4Die = 0.55f;

        /// <summary>
        /// Closeup destination and subject; targetTroop is null whenever no Closeup is running.
        /// </summary>
        private Vector3 target;
        private Troop targetTroop;

        private bool isBulletTime;
        private BulletTime bulletTime;

        public bool smoothFollow;
        public Transform sfTarget;
        public float distance = 9.68f;
        public float height = 1.99f;
        /// <summary>
        /// Per-second factor for the smooth-follow yaw easing; heightDamping below does the same
        /// for height.
        /// </summary>
        public float rotationDamping;
        public float heightDamping = 5.0f;

        public bool followTroop;
        public Vector3 cameraInit4Battle;
        public Quaternion cameraInit4BattleRotation;
        private bool isUpdateY;

        private bool isShake;
        private Vector3 offset;
        /// <summary>
        /// Direction of the follow sway: 0 moves the offset forward and 1 moves it back.
        /// </summary>
        private byte cOffsetOp;
        private Vector3 shakeTarget;
        private float fShakeTimer;
        private float fShakeStartTime;
        private float fShakeLastTime;

        private bool cgAnim;  // 摄像机渐变淡入淡出动画开关 用来战斗开始时播放动画的
        private float cgAnimTimer;
        private bool cgAnimSwitch;
        private GUITexture guiTexture;
        
        public void Left2Right()
        {
            // Uses a TweenRotation already on this object. This method and Right2Left swing the
            // local yaw between 50 and 74 degrees at a fixed pitch.
            TweenRotation tr = base.GetComponent<TweenRotation>();

            tr.from = new Vector3(355.46f, 50, 0);
            tr.to = new Vector3(355.46f, 74, 0);
            tr.enabled = true;
            tr.ResetToBeginning();
        }

        public void Right2Left()
        {
            TweenRotation tr = base.GetComponent<TweenRotation>();

            tr.from = new Vector3(355.46f, 74, 0);
            tr.to = new Vector3(355.46f, 50, 0);
            tr.enabled = true;
            tr.ResetToBeginning();
        }

        public void Set2LeftCamera()
        {
            // This method and Set2RightCamera snap to the same two end poses without a tween.
            this.transform.localEulerAngles = new Vector3(355.46f, 50, 0);
        }

        public void Set2RightCamera()
        {
            this.transform.localEulerAngles = new Vector3(355.46f, 74, 0);
        }
    }
}
