/*
 * Runs one catapult across the network: it holds a single loaded payload, starts its flight,
 * resolves the blast and reloads after a cooldown. Init must run first, because it registers the
 * network object, wires the visual's launchedCallback and subscribes to game over. A shot goes
 * through Launch, then the visual calls Launched, which sets the payload flying, and the payload
 * calls back into Expload on impact. Local launches and blasts go out as events 1 and 2, and peers
 * replay them through ReceiveEvent with net set to true so they are not sent again. Update counts
 * the cooldown down and loads the next pooled payload when it runs out.
 */
using MessagePack;
using System;
using UnityEngine;

public class Catapult : MonoBehaviour
{
    /// <summary>
    /// Body of network event 1; the Key attributes fix the MessagePack field order, so both peers
    /// must keep them identical.
    /// </summary>
    [MessagePackObject]
    public class LaunchEvtClass
    {
        [Key("0")]
        public string payloadKey;
        [Key("1")]
        public Vector2 target;
    }

    /// <summary>
    /// Body of network event 2, carrying only the blast centre.
    /// </summary>
    [MessagePackObject]
    public class ExploadEvtClass
    {
        [Key("0")]
        public Vector2 position;
    }

    public string netId;
    public PoolSet projectilePool;
    public PayloadSettings testPayloadSet;
    public bool orientation;
    public CatapultVisual visual;
    public Team team;
    public Transform launchPos;
    public float cooldown;
    public CatapultPayload payload;
    public bool launching;

    /// <summary>
    /// Seconds left before the next reload; set to cooldown by Init and by every launch, and zero
    /// means no countdown is running.
    /// </summary>
    [NonSerialized]
    public float actCooldown;
    private bool disabled;

    private NetObject netObj;

    public void PrepareLaunch(float val)
    {
        visual.Prepare(val);
    }

    public void UnPrepareLaunch()
    {
        visual.Unprepare();
    }

    public void Launch(Vector2 target, bool net = false)
    {
        // Ignores a second launch while the arm is still moving; Launched and LoadPayload clear
        // the flag.
        if(launching)
        {
            return;
        }

        // When networked, local input may only fire the team matching myTeam; replayed launches
        // arrive with net true and skip this check.
        if(!net && team != BaseGameController.inst.myTeam && SparksNet.rt != null)
        {
            return;
        }

        // With nothing loaded the call does nothing, so the cooldown is not restarted.
        if (payload != null)
        {
            if (team.catapultBut != null)
            {
                team.catapultBut.SetReadyState(false);
            }

            payload.SetTarget(target);
            visual.Launch(0);

            // Sending only when net is false stops a replayed launch from being echoed back.
            if(!net && netObj != null)
            {
                LaunchEvtSend(payload.settings.poolKey, target);
            }

            launching = true;
            actCooldown = cooldown;
        }
    }

    /// <summary>
    /// Reached through visual.launchedCallback, assigned in Init; payload keeps its reference until
    /// Expload clears it.
    /// </summary>
    private void Launched()
    {
        payload.Launch();
        visual.ResetPayload();
        launching = false;
    }

    private void LaunchEvtSend(string key, Vector2 target)
    {
        LaunchEvtClass launchData = new LaunchEvtClass
        {
            target = target,
            payloadKey = key
        };

        netObj.SendEvent(1, MessagePack.MessagePackSerializer.Serialize(launchData), false);
    }

    /// <summary>
    /// Loads a fresh payload first, since Launch does nothing while payload is null.
    /// </summary>
    private void LaunchEvt(LaunchEvtClass launchData)
    {
        LoadPayload(projectilePool.inst.GetObject(testPayloadSet.poolKey).GetGameObject(), testPayloadSet);
        Launch(launchData.target, true);
    }

    public void Expload(CatapultPayload expPayload, Vector2 position, bool net = false)
    {
        expPayload.ExploadVisual(position);
        InGameUI.inst.camCtrl.Shake(expPayload.settings.exploadForce, position, 1);
        SceneShaker.Shake(position, expPayload.settings.exploadForce * 0.5f);

        if (!net)
        {
            // For a blast simulated locally on a peer that does not own this team, only the
            // visuals and shakes run; returning before payload is cleared lets the owner's event 2
            // pass the same payload back into Expload for physics and pooling.
            if (team != BaseGameController.inst.myTeam && SparksNet.rt != null)
            {
                return;
            }

            if (netObj != null)
            {
                ExploadEvtSend(position);
            }
        }

        payload = null;

        Collider2D[] found = Physics2D.OverlapCircleAll(position, expPayload.settings.exploadRadius, expPayload.settings.mask);

        if (found.Length > 0)
        {
            foreach(var coll in found)
            {
                var rb = coll.attachedRigidbody;
                // Falloff from 1 at the blast centre to 0 at exploadRadius, measured to the
                // nearest point of each collider's bounds: radius 4 and a gap of 1 give 0.75, so
                // 20 damage becomes 15.
                var koef = Mathf.Clamp01(1 - Vector2.Distance(position, coll.bounds.ClosestPoint(position)) / expPayload.settings.exploadRadius);

                if (rb != null && rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    // Pushes from the blast towards each body's bounds centre, with the vertical
                    // part raised by half again.
                    var forse = (Vector2)coll.bounds.center - position;
                    forse.Normalize();

                    forse *= expPayload.settings.exploadForce * koef;
                    forse.y *= 1.5f;
                    
                    rb.AddForce(forse, ForceMode2D.Impulse);
                }

                var damag = coll.GetComponent<IDamagable>();

                if (damag != null)
                {
                    damag.TrueDamage(expPayload.settings.exploadDamage * koef);
                }
            }
        }

        // Restores the original layer before the object goes back to the pool; DestroyPayload then
        // removes only the payload component.
        expPayload.gameObject.layer = expPayload.prevLayer;
        expPayload.GetComponent<IPoolable>().ReturnToPool();
        expPayload.DestroyPayload();
    }

    private void ExploadEvtSend(Vector2 pos)
    {
        ExploadEvtClass exploadData = new ExploadEvtClass
        {
            position = pos
        };

        netObj.SendEvent(2, MessagePack.MessagePackSerializer.Serialize(exploadData), false);
    }

    private void ExploadEvt(ExploadEvtClass exploadData)
    {
        Expload(payload, exploadData.position, true);
    }

    public Vector2 GetLaunchPos()
    {
        return launchPos.position;
    }

    /// <summary>
    /// On a true game-over value, releases any loaded or in-flight payload the same way LoadPayload
    /// releases an old one.
    /// </summary>
    private void OnGameEnd(bool value)
    {
        if(value && payload != null)
        {
            payload.gameObject.layer = payload.prevLayer;
            payload.GetComponent<IPoolable>().ReturnToPool();
            payload.DestroyPayload();
            payload = null;
        }
    }

    /// <summary>
    /// Any current payload is released first, then a new CatapultPayload component is added, so
    /// each load gets its own component.
    /// </summary>
    public void LoadPayload(GameObject obj, PayloadSettings _settings)
    {
        if (payload != null)
        {
            payload.gameObject.layer = payload.prevLayer;
            payload.GetComponent<IPoolable>().ReturnToPool();
            payload.DestroyPayload();
            payload = null;
        }

        payload = obj.AddComponent<CatapultPayload>();

        obj.SetActive(true);

        payload.catapult = this;
        payload.Prepare(_settings);

        visual.SetPayload(obj.transform);
        visual.Reloaded();
        // Clears launching so a shot that never reached Launched cannot block the new payload.
        launching = false;
    }

    public void Init()
    {
        // The netObj null check keeps repeated Init calls from registering and subscribing
        // ReceiveEvent twice.
        if(SparksNet.rt != null && netObj == null)
        {
            netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, netId);
            netObj.EventReceivedEvt += ReceiveEvent;
        }

        visual.Init();
        visual.launchedCallback = Launched;
        actCooldown = cooldown;

        if (team.catapultBut != null)
        {
            team.catapultBut.SetReadyState(false);
        }

        if (payload != null)
        {
            payload.gameObject.layer = payload.prevLayer;
            payload.GetComponent<IPoolable>().ReturnToPool();
            payload.DestroyPayload();
            payload = null;
        }

        // Paired with the unsubscribe in DeInit.
        BaseGameController.inst.gameOver.Event += OnGameEnd;
    }

    public void DeInit()
    {
        BaseGameController.inst.gameOver.Event -= OnGameEnd;
    }

    public void DisableReload(bool state)
    {
        disabled = state;
    }

    private void Update()
    {
        // With cooldown 3 and frames of 0.02 s, a still-set payload halts the timer once it is at
        // or below 0.02; after Expload nulls payload the next frame takes it to zero or below.
        // DisableReload(true) freezes it entirely.
        if (actCooldown > 0)
        {
            //the cooldown ends once the launched payload has exploded
            if (!disabled && (payload == null || actCooldown > Time.deltaTime))
            {
                actCooldown -= Time.deltaTime;
            }

            if (team.catapultBut != null)
            {
                // Remaining fraction, 1 right after a launch falling to 0.
                team.catapultBut.UpdateCooldown(actCooldown / cooldown);
            }

            if (actCooldown <= 0)
            {
                LoadPayload(projectilePool.inst.GetObject(testPayloadSet.poolKey).GetGameObject(), testPayloadSet);

                if (team.catapultBut != null)
                {
                    team.catapultBut.SetReadyState(true);
                }

                actCooldown = 0;
            }
        }
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Indices match those sent by LaunchEvtSend and ExploadEvtSend.
    /// </summary>
    private void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch(evtIndex)
        {
            case 1:
                var launchData = MessagePack.MessagePackSerializer.Deserialize<LaunchEvtClass>(evtData);
                LaunchEvt(launchData);
                break;
            case 2:
                var exploadData = MessagePack.MessagePackSerializer.Deserialize<ExploadEvtClass>(evtData);
                ExploadEvt(exploadData);
                break;
            default:
                Debug.LogError("Wrong event index " + evtIndex + " in " + gameObject.name);
                break;
        }
    }
}
