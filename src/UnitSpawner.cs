/*
 * Spawns a team's units from five cooldown-limited slots and mirrors spawns over the network. A
 * slot's Spawn checks cooldown, locks and energy, then takes units from a pool and adds them to
 * the team. It registers each unit with a NetSpawner and sends a MessagePack spawn event holding
 * key, level and net id. Receivers handle that event in InstSpawn, which reuses a known net object
 * or takes a new one from the pool. Init must run before any spawn because it creates the slots
 * and the network hooks.
 */
using System;
using UnityEngine;
using MessagePack;

public class UnitSpawner : MonoBehaviour
{
	[MessagePackObject]
	public class SpawnEventData
	{
		/// <summary>
		/// Sender and receiver must use the same keys for the spawn event to deserialize.
		/// </summary>
		[Key("0")]
		public string key;
		[Key("1")]
		public int lvl;
		[Key("2")]
		public string netId;
	}

	public class Spawner
	{
		public float actCooldown;
		public float cooldown;

		public UnitSpawnButUI ui;

		public UnitSpawner unitSpawner;

		public bool disabled;

		public void DisableSpawner(bool state)
		{
			disabled = state;
			if (ui != null)
				ui.Done();
		}

		public bool Spawn(UnitData preset)
		{
			if (actCooldown > 0 || unitSpawner.lockSpawner || disabled)
				return false;

			var set = (UnitSettings)preset.settings;

			if (unitSpawner.team.SpendEnergy(set.price))
			{
				for (int a = 0; a < set.spawnCnt; a++)
				{
					UnitController unit = unitSpawner.unitsPool.inst.GetObject(set.unitKey, unitSpawner.armyHolder).GetComp<UnitController>();
					NetObject unitNet;

					unit.settings = set;
					unit.team = unitSpawner.team;
					unitSpawner.team.AddUnit(unit);
					unitSpawner.team.tower.HighlightOnInit();

                    if (unitSpawner.netSpawner != null)
                    {
						string key = unit.settings.unitKey;
						// The registration name is the unit key, '_' and the level, such as "a_2".
						// LostObjResolver reads key and level back from ids in this form.
						string netId = key + "_" + unit.settings.level;
						unitNet = unitSpawner.netSpawner.RegisterObj(unit.gameObject, netId);

						if (unitSpawner.netObj != null)
                        {
							SpawnEventData evt = new SpawnEventData() { key = key, lvl = unit.settings.level, netId = unitNet.id };
							unitSpawner.netObj.SendEvent((byte)SpawnEvents.spawn, MessagePackSerializer.Serialize<SpawnEventData>(evt), false);
						}
					}

					unit.Init();
				}

				// The cooldown starts only after a successful purchase, and one price buys
				// set.spawnCnt units.
				cooldown = set.buildTime;
				actCooldown = cooldown;
			}
			else//Not enough energy
				return false;

			return true;
		}
	}

	public string spawnerKey;
	public PoolSet unitsPool;

	public BoolEventSO gameOver;
	public BoolEventSO paused;
	public Spawner[] spawners = new Spawner[5];

	public Transform armyHolder;

	public AllArmySettings allArmy;

	public Team team;

	public bool lockSpawner;

	NetSpawner netSpawner;

	NetObject netObj;
	
	void Update()
	{
		if (lockSpawner || paused.value) return; 

		float time = Time.deltaTime;

		for (int a = 0; a < spawners.Length; a++)
		{
			if (spawners[a].actCooldown > 0)
			{
				spawners[a].actCooldown -= time;
				if (spawners[a].ui != null)
					spawners[a].ui.UpdateProgress(spawners[a].actCooldown / spawners[a].cooldown);

				if (spawners[a].actCooldown <= 0)
				{
					if (spawners[a].ui != null)
						spawners[a].ui.Done();
				}
			}
		}
	}

	public UnitController InstSpawnLocal(UnitSettings unitSet)
    {
		var obj = Instantiate(unitSet.prefab);

		var unit = obj.GetComponent<UnitController>();

		unit.settings = unitSet;
		unit.team = team;
		team.AddUnit(unit);
		team.tower.HighlightOnInit();

		unit.Init();

		return unit;
	}

	public NetObject InstSpawn(string key, int lvl, string netId)
	{
		if (!lockSpawner)
		{		
			var unitSet = allArmy.GetUnit(key, lvl) as UnitSettings;
			if (unitSet == null)
				return null;

			var unitNet = netSpawner.GetNetObject(netId);
			UnitController unit = null;

			// With no known object for netId, a unit is taken from the pool and its price is
			// subtracted straight from energy. A known object is reused and added to the team only
			// if missing, so a repeated event does not list it twice.
			if (unitNet == null)
			{
				team.energy -= unitSet.price;
				unit = unitsPool.inst.GetObject(unitSet.unitKey, armyHolder).GetComp<UnitController>();
				team.AddUnit(unit);
			}
			else
			{
				unit = unitNet.GetComponent<UnitController>();

				if (!team.units.Contains(unit))
					team.AddUnit(unit);
			}

			unit.settings = unitSet;
			unit.team = team;
			team.tower.HighlightOnInit();

			if (netSpawner != null)
				unitNet = netSpawner.ReRegisterKnownObj(unit.gameObject, netId);

			unit.Init();

			return unitNet;
		}
		return null;
	}

	void GameOver(bool state)
	{
		// Clearing the game-over flag resets all cooldowns and the network spawner. The flag
		// itself becomes the spawn lock.
		if (!state)
		{
			StopAllCoroutines();
			for (int a = 0; a < spawners.Length; a++)
				spawners[a].actCooldown = 0;

			if (netSpawner != null)
				netSpawner.ResetSpawner();
		}

		lockSpawner = state;
	}

	void Awake()
	{
		gameOver.Event += GameOver;
	}

	void Start()
	{

	}

	void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		if(evtIndex == (byte)SpawnEvents.spawn)
        {
			SpawnEventData data = MessagePackSerializer.Deserialize<SpawnEventData>( evtData );
			if (data == null || string.IsNullOrEmpty(data.key) || string.IsNullOrEmpty(data.netId))
				return;
			InstSpawn( data.key, data.lvl, data.netId );
		}
	}

	private void OnDestroy()
	{
		gameOver.Event -= GameOver;

		if (netSpawner != null)
			netSpawner.LostObjResolver -= LostObjResolver;

		if (SparksNet.rt != null)
			SparksNet.rt.defaultSpawner.UnregisterObject(spawnerKey);
	}

	/// <summary>
	/// Rebuilds a unit for an unknown net id. It drops the text after the last '_' and reads the
	/// first two '_'-separated pieces as key and level, so "a_2_7" gives key "a" and level 2. An id
	/// with no '_' after its first character, or with a non-numeric level, returns null.
	/// </summary>
	private NetObject LostObjResolver(string netId, int senderPeer)
    {
		if (string.IsNullOrEmpty(netId))
			return null;

		int lastUndrScor = netId.LastIndexOf('_');
		if (lastUndrScor <= 0)
			return null;

		string key = netId.Substring(0, lastUndrScor);
		string[] keyPeaces = key.Split('_');

		if (keyPeaces.Length > 1 && int.TryParse(keyPeaces[1], out int lvl))
			return InstSpawn(keyPeaces[0], lvl, netId);

		return null;	
	}

	public void Init()
	{
		for (int a = 0; a < spawners.Length; a++)
			spawners[a] = new Spawner() { unitSpawner = this };

		// Network hooks are set up only when the network runtime exists. The resolver is
		// subscribed only when the NetSpawner component is created here.
		if (SparksNet.rt != null)
		{
			if (netObj == null)
			{
				netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, spawnerKey);
				netObj.EventReceivedEvt += ReceiveEvent;
			}

			netSpawner = GetComponent<NetSpawner>();

			if(netSpawner == null)
            {
				netSpawner = gameObject.AddComponent<NetSpawner>();
				netSpawner.spawnerName = spawnerKey;
				netSpawner.LostObjResolver += LostObjResolver;
			}
			
			netSpawner.Init();
		}
	}	
}
