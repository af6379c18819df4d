/*
 * Shows one reusable hint object from an asset, running its animation as a coroutine on the
 * InGameUI instance, since a ScriptableObject cannot run one itself. Each Show stops the previous
 * run. The hint follows the target or stays at the camera's position. Without onDone it loops
 * until Hide; with onDone set, that action runs after one play.
 */
using System;
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "Tutorial", menuName = "Settings/Tutorial")]
public class TutorialSO : ScriptableObject
{
    public GameObject hintPrefab;
    // one play of the hint animation, in realtime seconds
    public float animTime = 1.5f;

    private GameObject hint;
    private MonoBehaviour host;
    private Coroutine routine;

    public void Show(int step, Transform target, Vector2 offset = default(Vector2), Action onDone = null)
    {
        StopHint();
        if (hint == null)
        {
            hint = Instantiate(hintPrefab);
        }
        hint.SetActive(true);
        Debug.Log("Tutorial hint " + step + " at " + (target != null ? target.name : "screen") + " " + offset);
        host = InGameUI.inst;
        routine = host.StartCoroutine(PlayHint(target, offset, onDone));
    }

    IEnumerator PlayHint(Transform target, Vector2 offset, Action onDone)
    {
        Vector3 pos = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
        // z is zeroed so that a hint with no target sits at the camera's x and y.
        pos.z = 0;
        while (true)
        {
            for (float t = 0; t < animTime; t += Time.unscaledDeltaTime)
            {
                if (target != null)
                {
                    pos = target.position;
                }
                hint.transform.position = pos + (Vector3)offset;
                yield return null;
            }
            if (onDone != null)
            {
                // Cleared before onDone, so a Show or Hide called from inside onDone does not stop
                // this running coroutine.
                routine = null;
                onDone();
                yield break;
            }
        }
    }

    public void Hide()
    {
        StopHint();
        if (hint != null && hint.activeSelf)
        {
            hint.SetActive(false);
            Debug.Log("Tutorial hint hidden");
        }
    }

    void StopHint()
    {
        if (routine != null && host != null)
        {
            host.StopCoroutine(routine);
        }
        routine = null;
    }
}
