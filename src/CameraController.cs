/*
 * Moves a Cinemachine follow target from horizontal pointer drags and animates it toward positions
 * passed to ShowPosition. It also shakes the camera through the Perlin noise amplitude and eases
 * the camera size toward a target. LateUpdate joins these together: while isCameraBusy it drives
 * the target toward targetPosition, and otherwise it places it at startDragCamPos plus the drag
 * offset. Start must run before Shake, because it fetches the noise component and subscribes the
 * drag handlers to pointerEvents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this singleton only when it is empty, and OnDestroy clears it only if this
    /// instance owns it.
    /// </summary>
    public static CameraController inst = null;

    public Camera cam;
    public PointerEvents pointerEvents;
    public Cinemachine.CinemachineVirtualCamera camCM;
    public CameraSizer camFixer;
    public Transform camTarget;

    public LayerMask unitsLayers;
    public float unitsCheckRadius;
    public float moveSpeed;
    [Space(5)]
    [Header("shaker")]
    public float shakeMaxDist;
    public float shakeKoef;
    public CurveSO shakeForceCurve;
    [Space(5)]
    public float resizeUpSpeed;
    public float resizeDownSpeed;
    public float minCamSize;
    public float maxCamSize;
    public float camMoveKoef;

    public bool isCameraBusy = false;
    public bool disableUserCtrl = false;
    public bool controlledByUser = false;
    bool camSide;
    Coroutine busy;

    Vector2 targetPosition;
    Vector2 userDeltaPos;
    Vector2 startDragPos;
    Vector3 startDragCamPos;
    Vector2 dragPos;

    Coroutine shaking;
    float actEffect;
    float actTime;

    Cinemachine.CinemachineBasicMultiChannelPerlin shakeModule;

    float camTargetSize;

    /// <summary>
    /// Cancels any pending show before starting a new one, so only one coroutine ever holds busy.
    /// </summary>
    public void ShowPosition(Vector2 position, float time)
    {
        SetCamFree();
        busy = StartCoroutine(ShowPositionCoroutine(position, time));
    }

    /// <summary>
    /// Scales the force by distance from the camera. Beyond shakeMaxDist it is zero, within 1 unit
    /// it is full, and in between it is divided by the distance: force 2 at distance 4 with
    /// shakeKoef 1 gives 0.5.
    /// </summary>
    public void Shake(float force, Vector2 source, float time)
    {
        float effMultiplier = 1f;
        float dist = Vector2.Distance(cam.transform.position, source);
        if (dist < shakeMaxDist)
        {
            if (dist > 1)
            {
                effMultiplier /= dist;
            }
        }
        else
        {
            effMultiplier = 0f;
        }
        StarShaking(force * shakeKoef * effMultiplier, time);
    }

    public void Shake(float force, float time)
    {
        StarShaking(force * shakeKoef, time);
    }

    /// <summary>
    /// Restarting the coroutine does not reset actEffect or actTime, so a new shake stacks on
    /// whatever remains of the current one.
    /// </summary>
    void StarShaking(float effect, float time)
    {
        if (shaking != null)
        {
            StopCoroutine(shaking);
            shaking = null;
        }
        shaking = StartCoroutine(ShakeCoroutine(effect, time));
    }

    /// <summary>
    /// Runs t from 1 to 0 over actTime unscaled seconds, so time scale and pause do not affect it.
    /// Amplitude follows initEffect times the clamped curve value at t. actTime shrinks in step
    /// with t, so a shake with 0.5 s left plus a new 1 s shake runs 1.5 s.
    /// </summary>
    IEnumerator ShakeCoroutine(float effect, float time)
    {
        actEffect += effect;
        float initEffect = actEffect;
        float t = 1;
        actTime += time;
        float startTime = actTime;
        float animSpeed = 1 / actTime;
        while (t > 0)
        {
            t = Mathf.MoveTowards(t, 0, animSpeed * Time.unscaledDeltaTime);
            actTime = startTime * t;
            actEffect = initEffect * Mathf.Clamp01(shakeForceCurve.Evaluate(t));
            shakeModule.m_AmplitudeGain = actEffect;
            yield return new WaitForEndOfFrame();
        }
        actTime = 0f;
        shakeModule.m_AmplitudeGain = 0f;
        shaking = null;
    }

    public bool GetCamSide()
    {
        return camSide;
    }

    /// <summary>
    /// The true side uses rotation 0 and the false side turns 180 degrees about Y. OnDrag mirrors
    /// the drag sign to match.
    /// </summary>
    public void SetCamSide(bool side)
    {
        camSide = side;
        camCM.transform.rotation = camSide ? Quaternion.Euler(0f, 0f, 0f) : Quaternion.Euler(0f, 180f, 0f);
    }

    public void SetCamSize(float val)
    {
        // Converts to the 16:9 height before clamping, so 32 gives 18. Only the target is set
        // here; LateUpdate eases toward it.
        val = Mathf.Clamp(val / 16 * 9, minCamSize, maxCamSize);
        camTargetSize = val;
    }

    public void ResetCamSize()
    {
        camTargetSize = minCamSize;
    }

    public void SetCamFree()
    {
        if (busy != null)
        {
            StopCoroutine(busy);
            busy = null;
        }
        isCameraBusy = false;
    }

    /// <summary>
    /// When the user is not dragging, the drag base takes the camera's x and the target snaps there
    /// first. The busy flag drops after time real seconds even if the target has not arrived;
    /// LateUpdate also drops it on arrival.
    /// </summary>
    IEnumerator ShowPositionCoroutine(Vector2 position, float time)
    {
        isCameraBusy = true;
        if (!controlledByUser)
        {
            startDragCamPos.x = cam.transform.position.x;
            camTarget.position = startDragCamPos;
        }
        targetPosition = position;
        yield return new WaitForSecondsRealtime(time);
        isCameraBusy = false;
        busy = null;
    }

    public void DisableUserCtrl()
    {
        disableUserCtrl = true;
        controlledByUser = false;
    }

    public void EnableUserCtrl()
    {
        disableUserCtrl = false;
    }

    /// <summary>
    /// Pressing cancels any ShowPosition in progress so the user takes over at once.
    /// </summary>
    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        if (disableUserCtrl)
            return;
        dragPos = eventData.position;
        startDragPos = dragPos;
        controlledByUser = true;
        if (isCameraBusy)
            SetCamFree();
        userDrag = false;
    }

    bool userDrag;

    /// <summary>
    /// Runs on the first OnDrag after a press and sets the drag base from the camera's current x.
    /// </summary>
    void InitDrag()
    {
        startDragCamPos.x = cam.transform.position.x;
        userDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!controlledByUser)
            return;

        dragPos = eventData.position;
        // Only horizontal movement is used, and it is measured from the press point rather than
        // the last frame.
        float delta = (dragPos - startDragPos).x;

        if (!userDrag)
        {
            InitDrag();
        }

        if (camSide)
        {
            userDeltaPos.x = -delta;
        }
        else
        {
            userDeltaPos.x = delta;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        userDrag = false;
        controlledByUser = false;
    }

    private void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
    }

    private void Start()
    {
        shakeModule = camCM.GetCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();

        // These subscriptions are removed in OnDestroy.
        pointerEvents.OnInitDragEvt += OnInitializePotentialDrag;
        pointerEvents.OnDragEvt += OnDrag;
        pointerEvents.OnEndDragEvt += OnEndDrag;

        camTargetSize = minCamSize;
    }

    private void OnDestroy()
    {
        if (inst == this)
        {
            inst = null;
        }

        if (pointerEvents != null)
        {
            pointerEvents.OnInitDragEvt -= OnInitializePotentialDrag;
            pointerEvents.OnDragEvt -= OnDrag;
            pointerEvents.OnEndDragEvt -= OnEndDrag;
        }
    }

    private void LateUpdate()
    {
        // While busy, the drag base follows the target and the drag offset is zeroed, so a later
        // drag starts from where the move left off.
        if (isCameraBusy)
        {
            camTarget.position = Vector2.MoveTowards(camTarget.position, targetPosition, Time.unscaledDeltaTime * moveSpeed);
            // Exact comparison works because MoveTowards lands exactly on the target once within
            // one step.
            if (camTarget.position.x == targetPosition.x)
            {
                if (camTarget.position.y == targetPosition.y)
                {
                    isCameraBusy = false;
                }
            }
            startDragCamPos = camTarget.position;
            userDeltaPos = Const.V2_ZERO;
        }
        else
        {
            // Turns the pixel offset into a screen fraction. On a full-screen camera 1920 px wide,
            // 192 px gives 0.1, times camMoveKoef.
            camTarget.position = startDragCamPos + cam.ScreenToViewportPoint(userDeltaPos) * camMoveKoef;
        }

        if (camTargetSize != camFixer.targetCamSize)
        {
            float speed = camTargetSize > camFixer.targetCamSize ? resizeUpSpeed : resizeDownSpeed;
            // Lerp by dt times speed closes a fixed share of the gap per frame. With speed 5 and
            // dt 0.02 that share is 10%, so the size approaches the target gradually.
            camFixer.SetSize(Mathf.Lerp(camFixer.targetCamSize, camTargetSize, Time.unscaledDeltaTime * speed));
        }
    }
}
