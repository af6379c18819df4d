/*
 * Turns a pointer drag on the catapult into a launch: pulling back from the press point gives a
 * vector opposite the drag, scaled by speedKoef. A drag is only tracked when it starts while the
 * local team's catapult has a payload loaded. Each drag frame clamps the vector's length and angle
 * and previews the tension on the catapult and camera; releasing fires the clamped vector, or
 * relaxes the catapult when the pull was too short. Start caches the main camera that the drag
 * handlers need.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CatapultLauncher : MonoBehaviour, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler
{
    public float speedKoef;
    public float minLaunchSpeed;
    public float maxLaunchSpeed;
    public float minLaunchAngle;
    public float maxLaunchAngle;
    public Image reloadInd;
    public LineRenderer launchPath;
    public Catapult catapult;
    public CameraController camCtrl;

    private Camera mainCam;
    private Vector2 launchVector;
    private Vector2 startDragPos;
    /// <summary>
    /// Set only by a drag that began with this team's catapult loaded; every drag handler checks
    /// it.
    /// </summary>
    private bool aim;
    /// <summary>
    /// Mirrors the angle measurement so the min and max angles are read from the side the catapult
    /// fires towards.
    /// </summary>
    public bool flip;

    private Vector3[] trailPoints = new Vector3[10];

    private Vector3[] TrailPoints(Rigidbody2D rb, Vector2 pos, Vector2 launchSpeed)
    {
        float timestep = 0.1f;
        Vector2 step = Physics2D.gravity * rb.gravityScale * timestep * timestep;
        float drag = 1f - timestep * rb.drag;
        Vector2 moveStep = launchSpeed * timestep;

        trailPoints[0] = pos;

        for (int i = 1; i < 10; i++)
        {
            moveStep += step;
            moveStep *= drag;
            pos += moveStep;
            trailPoints[i] = pos;
        }

        return trailPoints;
    }

    public void UpdateReloadInd(float val)
    {
        reloadInd.fillAmount = Mathf.Clamp01(val);
    }

    private void SetLaunchTrail(Rigidbody2D rb, Vector2 pos, Vector2 launchSpeed)
    {
        Vector3[] points = TrailPoints(rb, pos, launchSpeed);

        launchPath.SetPositions(points);

        if (!launchPath.gameObject.activeSelf)
        {
            launchPath.gameObject.SetActive(true);
            reloadInd.gameObject.SetActive(false);
        }
    }

    private void TurnOfLauncher()
    {
        if(launchPath.gameObject.activeSelf)
        {
            launchPath.gameObject.SetActive(false);
            reloadInd.gameObject.SetActive(true);
        }
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        if(catapult.team == BaseGameController.inst.myTeam && catapult.payload != null)
        {
            startDragPos = mainCam.ScreenToWorldPoint(eventData.position);
            aim = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(aim)
        {
            launchVector = (startDragPos - (Vector2)mainCam.ScreenToWorldPoint(eventData.position)) * speedKoef;

            float mag = launchVector.magnitude;
            // Angle in degrees from the firing direction, with x negated when flipped.
            float angle = Mathf.Atan2(launchVector.y, flip ? -launchVector.x : launchVector.x) * Mathf.Rad2Deg;
            
            if (mag >= minLaunchSpeed)
            {
                launchVector = Vector2.ClampMagnitude(launchVector, maxLaunchSpeed);

                // Rotates the vector onto the nearest angle limit: unflipped, minLaunchAngle 20
                // and angle 10 rotate by +10°; flipped, the sign reverses because x is mirrored.
                if (angle < minLaunchAngle)
                {
                    launchVector = Quaternion.Euler(0, 0, flip ? angle - minLaunchAngle : minLaunchAngle - angle) * launchVector;
                }
                else if (angle > maxLaunchAngle)
                {
                    launchVector = Quaternion.Euler(0, 0, flip ? angle - maxLaunchAngle : maxLaunchAngle - angle) * launchVector;
                }

                // Tension from 0 at minLaunchSpeed to 1 at maxLaunchSpeed: limits 5 and 15 with a
                // length of 10 give 0.5. The camera zoom gets the unclamped length.
                catapult.PrepareLaunch((launchVector.magnitude - minLaunchSpeed) / (maxLaunchSpeed - minLaunchSpeed));
                camCtrl.SetCamSize(mag);
            }
            else
            {
                TurnOfLauncher();
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (aim)
        {
            // Recomputes and clamps exactly as OnDrag does, from the release position.
            launchVector = (startDragPos - (Vector2)mainCam.ScreenToWorldPoint(eventData.position)) * speedKoef;

            float mag = launchVector.magnitude;
            float angle = Mathf.Atan2(launchVector.y, flip ? -launchVector.x : launchVector.x) * Mathf.Rad2Deg;

            if (mag >= minLaunchSpeed)
            {
                launchVector = Vector2.ClampMagnitude(launchVector, maxLaunchSpeed);

                if (angle < minLaunchAngle)
                {
                    launchVector = Quaternion.Euler(0, 0, flip ? angle - minLaunchAngle : minLaunchAngle - angle) * launchVector;
                }
                else if (angle > maxLaunchAngle)
                {
                    launchVector = Quaternion.Euler(0, 0, flip ? angle - maxLaunchAngle : maxLaunchAngle - angle) * launchVector;
                }

                catapult.Launch(launchVector);
            }
            else
            {
                // A pull below minLaunchSpeed relaxes the catapult instead of firing.
                catapult.UnPrepareLaunch();
            }

            camCtrl.ResetCamSize();
            TurnOfLauncher();
            aim = false;
        }
    }

    void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        // Centres the drag area on its catapult.
        transform.position = catapult.transform.position;
        mainCam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
