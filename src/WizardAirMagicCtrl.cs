/*
 * A chain-lightning effect. Init places it at the cast point, stores the target list with its
 * matching damage list, and subscribes to each target's death so dead targets drop out of both
 * lists. If Launch doesn't come within timeFix seconds, a timeout coroutine tears the effect down.
 * Launch damages each remaining target, plays a spark on each, and builds a strip mesh from the
 * origin through the targets' centres. Update then fades the mesh along transparentCurve over
 * 1/animSpeed seconds and calls Destroy, which unsubscribes and returns the object to its pool or
 * destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WizardAirMagicCtrl : MonoBehaviour
{
    public float timeFix;
    public PoolSet fxPool;

    public string effectFx;
    public string layerName;
    public int order;
    public Gradient color;
    public float width = 1.0f;
    public MeshFilter meshFilt;
    public MeshRenderer meshRend;

    public GameObject lighningObj;
    public float animSpeed;
    public AnimationCurve transparentCurve;
    public ParticleSystem spawnParticles;
    public ParticleSystem lightningSparks;

    /// <summary>
    /// Parallel to damage: damage[i] belongs to units[i]. Init keeps the caller's lists, not
    /// copies, so removals here also change the caller's lists.
    /// </summary>
    private List<IDamagable> units;
    private List<float> damage;
    private bool applied;
    private Coroutine fixerCoroutine;
    private int transparentId;
    private Coroutine texOffestChange;
    private float actAnimTime;

    private void TargetLost(IDamagable targ)
    {
        // A target that isn't in the list is ignored.
        int i = units.IndexOf(targ);
        if (i >= 0)
        {
            units.RemoveAt(i);
            damage.RemoveAt(i);
        }
    }

    public void Init(Vector2 _source, List<IDamagable> _units, List<float> _damage)
    {
        damage = _damage;
        transform.position = _source;
        transform.rotation = Const.QUAT_IDENT;

        units = _units;
        foreach (var targ in units)
        {
            if (targ != null)
                targ.OnDeadEvtReg(TargetLost);
        }

        applied = false;
        gameObject.SetActive(true);

        lighningObj.SetActive(false);
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        // Timeout for a cast that never launches; Launch stops it.
        fixerCoroutine = StartCoroutine(LaunchFix());

        lightningSparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        spawnParticles.Play();
    }

    public void Launch()
    {
        //Launch particle
        spawnParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        //Create mesh
        Vector2[] points = new Vector2[units.Count + 1];
        // The origin is split into two points 0.2 apart so the strip starts with width; target i
        // goes to meshLocalPoints[i + 2], relative to the origin. For example, with 3 targets
        // points has 4 entries and meshLocalPoints has 5.
        Vector2[] meshLocalPoints = new Vector2[points.Length + 1];
        points[0] = transform.position;
        meshLocalPoints[0] = new Vector2(-0.1f, 0);
        meshLocalPoints[1] = new Vector2(0.1f, 0);

        lighningObj.SetActive(true);
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i] != null)
            {
                // The death callback is removed before Damage, so a death caused by this hit can't
                // call TargetLost and shift indices during this loop.
                Vector2 center = units[i].GetComp<Collider2D>().bounds.center;

                //Lighning to mesh
                units[i].OnDeadEvtUnReg(TargetLost);
                units[i].Damage(damage[i]);

                points[i + 1] = center;
                meshLocalPoints[i + 2] = center - points[0];

                //Magic Spark
                PartFxPlayer fx = fxPool.inst.GetObject(effectFx).GetComp<PartFxPlayer>();
                fx.transform.position = center;
                fx.Play();
            }
        }

        // Frees the previous mesh so repeated launches of a reused object don't pile up meshes.
        Destroy(meshFilt.mesh);
        meshFilt.mesh = CreateMesh(meshLocalPoints);
        meshRend.sortingLayerName = layerName;
        meshRend.sortingOrder = order;
        transparentId = Shader.PropertyToID("transparent");

        applied = true;

        lightningSparks.Play();

        actAnimTime = 0;
        if (texOffestChange != null)
        {
            StopCoroutine(texOffestChange);
            texOffestChange = null;
        }
        // Randomises the texture offset twice, 0.35/animSpeed seconds apart; with animSpeed 2 that
        // is 0.175 s.
        texOffestChange = StartCoroutine(TexOffestChange(0.35f / animSpeed));

        lightningSparks.Play();

        // Once launched, the fade in Update ends the effect instead of the timeout.
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
    }

    /// <summary>
    /// Builds a strip: each point becomes two vertices, half the width to either side of its
    /// averaged neighbour direction. U runs from 0 to 1 along the strip, and the colour is sampled
    /// from the gradient at the same U. Each gap between neighbouring points gives two triangles,
    /// so 5 points give 10 vertices and 8 triangles.
    /// </summary>
    Mesh CreateMesh(Vector2[] points)
    {
        Vector3[] vertices = new Vector3[points.Length * 2];
        Vector2[] uv = new Vector2[vertices.Length];
        Color[] colors = new Color[vertices.Length];

        int numTris = 2 * (points.Length - 1);
        int[] triangles = new int[numTris * 3];

        int vIndex = 0;
        int triIndex = 0;
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 forward = Vector2.zero;
            // End points use only their one adjacent segment; the modulo never wraps because of
            // these bounds checks.
            if (i < points.Length - 1)
                forward += points[(i + 1) % points.Length] - points[i];
            if (i > 0)
                forward += points[i] - points[(i - 1 + points.Length) % points.Length];
            // If neighbouring points coincide, forward stays zero and both vertices sit on the
            // point.
            forward.Normalize();
            Vector2 left = new Vector2(-forward.y, forward.x);
            vertices[vIndex] = (points[i] + left * width * .5f);
            vertices[vIndex + 1] = (points[i] - left * width * .5f);

            // With 5 points, point 2 gets 2/4 = 0.5.
            float completionPercent = i / (float)(points.Length - 1);
            uv[vIndex] = new Vector2(completionPercent, 0);
            uv[vIndex + 1] = new Vector2(completionPercent, 1);

            Color pointColor = color.Evaluate(completionPercent);
            colors[vIndex] = pointColor;
            colors[vIndex + 1] = pointColor;

            if (i < points.Length - 1)
            {
                triangles[triIndex] = vIndex;
                triangles[triIndex + 1] = (vIndex + 2) % vertices.Length;
                triangles[triIndex + 2] = vIndex + 1;

                triangles[triIndex + 3] = vIndex + 1;
                triangles[triIndex + 4] = (vIndex + 2) % vertices.Length;
                triangles[triIndex + 5] = (vIndex + 3) % vertices.Length;
            }

            vIndex += 2;
            triIndex += 6;
        }

        Mesh mesh = new Mesh();

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.colors = colors;

        return mesh;
    }

    private IEnumerator LaunchFix()
    {
        yield return new WaitForSeconds(timeFix);
        // The handle is cleared first so Destroy doesn't stop the coroutine that is running it.
        fixerCoroutine = null;
        Destroy();
    }

    public void Destroy()
    {
        if (units != null && units.Count > 0)
        {
            foreach (var targ in units)
            {
                if (targ != null)
                    targ.OnDeadEvtUnReg(TargetLost);
            }
        }
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        IPoolable poolItem = GetComponent<IPoolable>();
        if (poolItem != null)
        {
            poolItem.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator TexOffestChange(float time)
    {
        int cnt = 2;
        for (int i = 0; i < cnt; i++)
        {
            meshRend.material.SetFloat("textOffset", UnityEngine.Random.Range(0.0f, 1.0f));
            yield return new WaitForSeconds(time);
        }
        texOffestChange = null;
    }

    private void Update()
    {
        // applied is set by Launch. actAnimTime grows by animSpeed per second, so animSpeed 4 ends
        // the fade in 0.25 s.
        if (applied)
        {
            float dTime = Time.deltaTime * animSpeed;
            actAnimTime += dTime;
            if (actAnimTime >= 1)
            {
                // Clears applied before Destroy so this branch runs once.
                meshRend.material.SetFloat(transparentId, 0);
                applied = false;
                Destroy();
            }
            else
            {
                meshRend.material.SetFloat(transparentId, transparentCurve.Evaluate(actAnimTime));
            }
        }
    }
}
