/*
 * Assembles a large boss unit from prefab parts and runs its movement, targeting, damage, loot,
 * phase-two cinematic and death. Create loads the base prefab, and BuildBossModel instantiates
 * legs, body, cannons and decorations from save data, tints them and parents them before the actor
 * is wrapped in a squad. Initialize must run after the model is built, because it reads the
 * assembled BossGenericMonoBehavior, initializes the cannons and starts the loot coroutine. The
 * UpdateInternal override drives a state machine held in m_animationState. Movement and turning go
 * to the legs, and firing goes to whichever cannon SetCurrentShootHandler last chose. InternalKill
 * only switches to Death, and the next UpdateInternal performs the physics break-apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using SimpleJSON;
using UnityEngine;

public class BossGeneric : Unit
{
	public enum AnimationState
	{
		None = 0,
		PrepareMoving = 1,
		Moving = 2,
		PhaseAnimation = 3,
		Shooting = 4,
		Death = 5,
		Dead = 6
	}

	public enum BossPartType
	{
		Body = 0,
		Legs = 1,
		LongCannon = 2,
		Cannon0 = 3,
		Cannon1 = 4
	}

	/// <summary>
	/// Save data used by the one-argument Create. BuildBossModel falls back to
	/// BossSaveData.EmptyData when the data passed is null.
	/// </summary>
	public static BossSaveData BossData;

	public static BossSaveData BossChallengeData;

	public static Vector3 DeathPosition;

	/// <summary>
	/// When true, ChangeDestination skips the navmesh query and moves in a straight two-point
	/// segment to the destination.
	/// </summary>
	public static bool IsBossFighting;

	/// <summary>
	/// Stamped with Time.time each time FindTarget ends with a target selected.
	/// </summary>
	public float DontMoveTimer;

	/// <summary>
	/// Returned by Radius. Initialize also copies it into CylinderSize.
	/// </summary>
	public float RealRadius = 7f;

	/// <summary>
	/// Running count of loot crates spawned. Every crate whose count is a multiple of
	/// PowerUpFrequency is flagged as a power-up.
	/// </summary>
	private int TotalLootSpawned;

	/// <summary>
	/// Names of crate anchor objects not yet used. UpdateLoot keeps this list index-aligned with
	/// its list of positions, removing the same index from both.
	/// </summary>
	private List<string> m_arrayLootPositions = new List<string>();

	/// <summary>
	/// Loot squad the spawner waits on until it is empty. OnUnitSpawned can redirect it to another
	/// squad.
	/// </summary>
	private Squad m_squadToCheck;

	/// <summary>
	/// Set by BossVictoryHandler once a non-error server reply is processed. SpawnCards polls it
	/// and keeps waiting while it is false.
	/// </summary>
	private bool m_canSpawn;

	/// <summary>
	/// Fractional life accumulator, so scaled damage below one point is not lost between hits. Life
	/// is set to its truncated value.
	/// </summary>
	private float m_realLifeFloat;

	/// <summary>
	/// Time accumulated since the last pulse ended. A pulse starts only once this reaches the pause
	/// for the current life band.
	/// </summary>
	private float m_timeBetweenLifeColor;

	/// <summary>
	/// Time into the current pulse. It is reset to zero once it exceeds the pulse length.
	/// </summary>
	private float m_lifeColorTimer;

	private Color m_lifeColor;

	private BossGenericMonoBehavior m_bossMonoBehavior;

	/// <summary>
	/// Navmesh path buffer. It is created once in Initialize and replaced with a straight path
	/// while IsBossFighting.
	/// </summary>
	private NavMeshPathWrapper m_path;

	private AnimationState m_animationState;

	/// <summary>
	/// Path corners after the start point, or null when there is nowhere to go. UpdateInternal
	/// reports movement by returning whether this is non-null.
	/// </summary>
	private Vector3[] m_waypoints;

	/// <summary>
	/// Index into m_waypoints. It is reset to 0 for each new path and passed by ref so the legs can
	/// advance it.
	/// </summary>
	private int m_currentWaypoint;

	private Shell.ShellPathInfos m_shellPathInfos;

	private int m_damageIndex;

	/// <summary>
	/// Reused buffer of every unit in the squads passed to FindTarget. It is cleared on each full
	/// search to avoid reallocation.
	/// </summary>
	private readonly List<Unit> m_unitsToShoot = new List<Unit>();

	/// <summary>
	/// Time before which FindTarget returns immediately. This throttles full target searches to
	/// every 0.1 s, or 0.3 s after a blocked line of sight.
	/// </summary>
	private float m_timeNextTargetCheck;

	/// <summary>
	/// Cannon used by Shoot and whose Range FindTarget reads, so it must be set before FindTarget
	/// runs a range check.
	/// </summary>
	protected BossCannonMonoBehavior m_currentCannon;

	/// <summary>
	/// Spawn position flattened to y = 0. SetDestination keeps the boss inside a disk around it.
	/// </summary>
	private Vector3 m_initialPosition;

	/// <summary>
	/// Life value recorded at the end of the previous InternalHit, so the drop since then is the
	/// raw damage of the new hit.
	/// </summary>
	private int m_lastLife;

	public BossGenericMonoBehavior BossMonoBehavior
	{
		get
		{
			return m_bossMonoBehavior;
		}
	}

	/// <summary>
	/// Builds the boss from the static BossData.
	/// </summary>
	public static Squad Create(GameObject spawnPoint)
	{
		return Create(spawnPoint, BossData);
	}

	/// <summary>
	/// Instantiates the base prefab at the spawn point, attaches its parts and wraps it in a squad.
	/// Squad-level shooting is disabled, and the unit is told to defend an area named after the
	/// spawn point.
	/// </summary>
	public static Squad Create(GameObject spawnPoint, BossSaveData data)
	{
		GameObject actor = UnityEngine.Object.Instantiate(Resources.Load("BossGeneric/BossGeneric"), spawnPoint.transform.position, Quaternion.identity) as GameObject;
		BuildBossModel(actor, data, false);
		Squad squad = SoldiersManager.Instance.CreateASquadOf(actor, 100, spawnPoint.transform.position, null, 0, true);
		squad.DisableShoot = true;
		squad.FirstUnit.AreaToDefend = spawnPoint.name;
		return squad;
	}

	/// <summary>
	/// Loads each part prefab from the data paths and instantiates it, then registers it on the
	/// boss behaviour, tints it and parents it. With reversColors false, "_MyColor" gets
	/// PlayerColor and "_TheirColor" gets EnemyColor; with true the two are swapped. Colors are
	/// written to sharedMaterial, so every renderer sharing those materials changes too.
	/// </summary>
	public static void BuildBossModel(GameObject bossGo, BossSaveData data, bool reversColors)
	{
		BossGenericMonoBehavior bossGenericMonoBehavior = bossGo.GetComponent<BossGenericMonoBehavior>();
		if (data == null)
		{
			data = BossSaveData.EmptyData;
		}
		string legsPath = "BossGeneric/Legs/CaterpillarTracks";
		string longCannonPath = "BossGeneric/LongCannon/MissileLauncher";
		string cannon0Path = "BossGeneric/Cannon/LightCannon";
		string cannon1Path = "BossGeneric/Cannon/HeavyCannon";
		string frontDecoPath = "BossGeneric/Deco_front/FrontDeco_01";
		string backDecoPath = "BossGeneric/Deco_back/BackDeco_01";
		// The part paths come from the data, which is EmptyData when none was passed.
		legsPath = data.Legs.PrefabPath;
		longCannonPath = data.LongCannon.PrefabPath;
		cannon0Path = data.Cannon0.PrefabPath;
		cannon1Path = data.Cannon1.PrefabPath;
		frontDecoPath = data.FrontDeco.PrefabPath;
		backDecoPath = data.BackDeco.PrefabPath;
		UnityEngine.Object legsPrefab = null;
		UnityEngine.Object cannon0 = null;
		UnityEngine.Object cannon1 = null;
		UnityEngine.Object longcannon = null;
		UnityEngine.Object frontdeco = null;
		UnityEngine.Object backdeco = null;
		if (legsPrefab == null)
		{
			legsPrefab = Resources.Load(legsPath);
		}
		if (longcannon == null)
		{
			longcannon = Resources.Load(longCannonPath);
		}
		if (cannon0 == null)
		{
			cannon0 = Resources.Load(cannon0Path);
		}
		if (cannon1 == null)
		{
			cannon1 = Resources.Load(cannon1Path);
		}
		if (frontdeco == null)
		{
			frontdeco = Resources.Load(frontDecoPath);
		}
		if (backdeco == null)
		{
			backdeco = Resources.Load(backDecoPath);
		}
		GameObject legsGo = null;
		GameObject bodyGo = null;
		GameObject longcannonGo = null;
		GameObject cannon0Go = null;
		GameObject cannon1Go = null;
		GameObject frontdecoGo = null;
		GameObject backdecoGo = null;
		if (legsPrefab != null)
		{
			legsGo = UnityEngine.Object.Instantiate(legsPrefab) as GameObject;
		}
		// Unlike the other parts, the body is not chosen by the data; it always comes from
		// PrefabBody on the base prefab.
		if (bossGenericMonoBehavior.PrefabBody.gameObject != null)
		{
			bodyGo = UnityEngine.Object.Instantiate(bossGenericMonoBehavior.PrefabBody.gameObject) as GameObject;
		}
		if (longcannon != null)
		{
			longcannonGo = UnityEngine.Object.Instantiate(longcannon) as GameObject;
		}
		if (cannon0 != null)
		{
			cannon0Go = UnityEngine.Object.Instantiate(cannon0) as GameObject;
		}
		if (cannon1 != null)
		{
			cannon1Go = UnityEngine.Object.Instantiate(cannon1) as GameObject;
		}
		if (frontdeco != null)
		{
			frontdecoGo = UnityEngine.Object.Instantiate(frontdeco) as GameObject;
		}
		if (backdeco != null)
		{
			backdecoGo = UnityEngine.Object.Instantiate(backdeco) as GameObject;
		}
		if (legsGo != null)
		{
			bossGenericMonoBehavior.Legs = legsGo.GetComponent<BossLegsMonoBehavior>();
		}
		if (bodyGo != null)
		{
			bossGenericMonoBehavior.Body = bodyGo.GetComponent<BossBodyMonoBehavior>();
		}
		if (longcannonGo != null)
		{
			// Every part starts on its Basic cannon component. Phase two later swaps each one to
			// its upgraded component through GetCannonType.
			bossGenericMonoBehavior.LongCannon = GetCannonType(longcannonGo, global::BossMonoBehavior.BossPartCannonType.Basic);
		}
		// Cannons is always a two-slot array, and a slot stays null when its part is missing.
		// Later code checks each slot for null before using it.
		bossGenericMonoBehavior.Cannons = new BossCannonMonoBehavior[2];
		if (cannon0Go != null)
		{
			bossGenericMonoBehavior.Cannons[0] = GetCannonType(cannon0Go, global::BossMonoBehavior.BossPartCannonType.Basic);
		}
		if (cannon1Go != null)
		{
			bossGenericMonoBehavior.Cannons[1] = GetCannonType(cannon1Go, global::BossMonoBehavior.BossPartCannonType.Basic);
		}
		if (frontdecoGo != null)
		{
			bossGenericMonoBehavior.FrontDeco = frontdecoGo;
		}
		if (backdecoGo != null)
		{
			bossGenericMonoBehavior.BackDeco = backdecoGo;
		}
		Color color = ((!reversColors) ? GameTools.PlayerColor : GameTools.EnemyColor);
		Color color2 = ((!reversColors) ? GameTools.EnemyColor : GameTools.PlayerColor);
		// The body is tinted without a null check, so the base prefab must supply PrefabBody with
		// a Visual renderer.
		bossGenericMonoBehavior.Body.Visual.renderer.sharedMaterial.SetColor("_TheirColor", color2);
		if (bossGenericMonoBehavior.Legs != null)
		{
			bossGenericMonoBehavior.Legs.Visual.renderer.sharedMaterial.SetColor("_TheirColor", color2);
		}
		if (bossGenericMonoBehavior.LongCannon != null)
		{
			bossGenericMonoBehavior.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", color2);
		}
		if (bossGenericMonoBehavior.Cannons[0] != null)
		{
			bossGenericMonoBehavior.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", color2);
		}
		if (bossGenericMonoBehavior.Cannons[1] != null)
		{
			bossGenericMonoBehavior.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", color2);
		}
		if (bossGenericMonoBehavior.FrontDeco != null)
		{
			bossGenericMonoBehavior.FrontDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", color2);
		}
		if (bossGenericMonoBehavior.BackDeco != null)
		{
			bossGenericMonoBehavior.BackDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", color2);
		}
		bossGenericMonoBehavior.Body.Visual.renderer.sharedMaterial.SetColor("_MyColor", color);
		if (bossGenericMonoBehavior.Legs != null)
		{
			bossGenericMonoBehavior.Legs.Visual.renderer.sharedMaterial.SetColor("_MyColor", color);
		}
		if (bossGenericMonoBehavior.LongCannon != null)
		{
			bossGenericMonoBehavior.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", color);
		}
		if (bossGenericMonoBehavior.Cannons[0] != null)
		{
			bossGenericMonoBehavior.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", color);
		}
		if (bossGenericMonoBehavior.Cannons[1] != null)
		{
			bossGenericMonoBehavior.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", color);
		}
		if (bossGenericMonoBehavior.FrontDeco != null)
		{
			bossGenericMonoBehavior.FrontDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", color);
		}
		if (bossGenericMonoBehavior.BackDeco != null)
		{
			bossGenericMonoBehavior.BackDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", color);
		}
		bool flag = false;
		if (!flag)
		{
			// The upgrade types are stored here and read in AnimationPresentationPhase2 to pick
			// the phase-two cannon components.
			bossGenericMonoBehavior.UpgradeCannon0 = data.Cannon0.Upgrade;
			bossGenericMonoBehavior.UpgradeCannon1 = data.Cannon1.Upgrade;
			bossGenericMonoBehavior.UpgradeLongCannon = data.LongCannon.Upgrade;
		}
		// The body is first placed under the boss root. When legs exist, it is moved to the legs'
		// PositionBody anchor and, at the end, reparented to the legs so it follows their
		// transform.
		bodyGo.transform.parent = bossGo.transform;
		if (legsGo != null)
		{
			legsGo.transform.parent = bossGo.transform;
			legsGo.transform.localPosition = Vector3.zero;
			bodyGo.transform.position = bossGenericMonoBehavior.Legs.PositionBody.position;
		}
		else
		{
			bodyGo.transform.localPosition = Vector3.zero;
		}
		if (longcannonGo != null)
		{
			longcannonGo.transform.parent = bodyGo.transform;
			longcannonGo.transform.position = bossGenericMonoBehavior.Body.PositionMainCanon.position;
		}
		if (cannon0Go != null)
		{
			cannon0Go.transform.parent = bodyGo.transform;
			cannon0Go.transform.position = bossGenericMonoBehavior.Body.PositionCanons[0].position;
			// The two side cannons sit at their own body anchors and face opposite ways: cannon0
			// is turned 180 degrees about Y and cannon1 is not turned.
			cannon0Go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		}
		if (cannon1Go != null)
		{
			cannon1Go.transform.parent = bodyGo.transform;
			cannon1Go.transform.position = bossGenericMonoBehavior.Body.PositionCanons[1].position;
			cannon1Go.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		if (cannon1Go != null)
		{
			// Every cannon component on cannon1 gets a negated angle sign and a 180-degree
			// rotation offset.
			BossCannonMonoBehavior[] components = cannon1Go.GetComponents<BossCannonMonoBehavior>();
			foreach (BossCannonMonoBehavior bossCannonMonoBehavior in components)
			{
				bossCannonMonoBehavior.AngleSign = -1f;
				bossCannonMonoBehavior.RotationOffsetAngle = 180;
			}
		}
		if (frontdecoGo != null)
		{
			frontdecoGo.transform.parent = bodyGo.transform;
			frontdecoGo.transform.position = bossGenericMonoBehavior.Body.PositionFrontDeco.position;
			frontdecoGo.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		if (backdecoGo != null)
		{
			backdecoGo.transform.parent = bodyGo.transform;
			backdecoGo.transform.position = bossGenericMonoBehavior.Body.PositionBackDeco.position;
			backdecoGo.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		if (legsGo != null)
		{
			bodyGo.transform.parent = legsGo.transform;
		}
		// Sets the shadow's shared material color to white with zero alpha.
		bossGenericMonoBehavior.Body.Shadow.renderer.sharedMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
	}

	/// <summary>
	/// Returns the first BossCannonMonoBehavior on the object whose CannonType equals the requested
	/// type. If none matches, it logs an error and returns the first Basic component instead. It
	/// returns null when the object is null or has neither. For example, asking for an upgrade type
	/// the prefab lacks still yields its Basic cannon.
	/// </summary>
	private static BossCannonMonoBehavior GetCannonType(GameObject go, BossMonoBehavior.BossPartCannonType type)
	{
		if (go == null)
		{
			return null;
		}
		BossCannonMonoBehavior[] components = go.GetComponents<BossCannonMonoBehavior>();
		foreach (BossCannonMonoBehavior bossCannonMonoBehavior in components)
		{
			if (bossCannonMonoBehavior.CannonType == type)
			{
				return bossCannonMonoBehavior;
			}
		}
		Debug.LogError("can't find a " + type + " cannon in the gameobject " + go.name);
		BossCannonMonoBehavior[] fallbackComponents = go.GetComponents<BossCannonMonoBehavior>();
		foreach (BossCannonMonoBehavior bossCannonMonoBehavior2 in fallbackComponents)
		{
			if (bossCannonMonoBehavior2.CannonType == global::BossMonoBehavior.BossPartCannonType.Basic)
			{
				return bossCannonMonoBehavior2;
			}
		}
		return null;
	}

	public AnimationState GetAnimationState()
	{
		return m_animationState;
	}

	/// <summary>
	/// Constant spacing of 2 regardless of radius.
	/// </summary>
	public override float Spacing
	{
		get
		{
			return 2f;
		}
	}

	public override float Radius
	{
		get
		{
			return RealRadius;
		}
	}

	/// <summary>
	/// Always false, whatever Destination holds.
	/// </summary>
	public override bool HasDestination
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Maps a part type to its cannon. Body and Legs are not cannons, so they log an error and
	/// return null.
	/// </summary>
	public BossCannonMonoBehavior GetBossCanon(BossPartType type)
	{
		switch (type)
		{
		case BossPartType.Cannon0:
			return m_bossMonoBehavior.Cannons[0];
		case BossPartType.Cannon1:
			return m_bossMonoBehavior.Cannons[1];
		case BossPartType.LongCannon:
			return m_bossMonoBehavior.LongCannon;
		default:
			Debug.LogError(type + " is not valid");
			return null;
		}
	}

	/// <summary>
	/// Chooses the cannon used by Shoot and FindTarget. A part with no cannon leaves
	/// m_currentCannon null, and Shoot then does nothing.
	/// </summary>
	public void SetCurrentShootHandler(BossPartType cannonType)
	{
		BossCannonMonoBehavior bossCanon = GetBossCanon(cannonType);
		m_currentCannon = bossCanon;
	}

	/// <summary>
	/// Sets up runtime state on the built model and creates the path buffer only once. It replaces
	/// the animation list with a single TankVibration and destroys the squad's collider object. It
	/// then initializes each present cannon and starts the loot spawner on the boss behaviour.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		if (m_path == null)
		{
			m_path = new NavMeshPathWrapper();
		}
		Animations = new List<UnitAnimation>();
		m_bossMonoBehavior = GameObject.GetComponent<BossGenericMonoBehavior>();
		Animations.Add(new TankVibration(0.1f, 1f));
		CylinderSize = Radius;
		UnityEngine.Object.Destroy(Squad.SquadCollider.gameObject);
		for (int i = 0; i < m_bossMonoBehavior.Cannons.Length; i++)
		{
			BossCannonMonoBehavior bossCannonMonoBehavior = m_bossMonoBehavior.Cannons[i];
			if (bossCannonMonoBehavior != null)
			{
				bossCannonMonoBehavior.Initialize(this, m_bossMonoBehavior);
			}
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.Initialize(this, m_bossMonoBehavior);
		}
		m_bossMonoBehavior.StartCoroutine(UpdateLoot());
	}

	/// <summary>
	/// Coroutine that drops loot crates one at a time at random unused anchors. The anchors are
	/// found by name in the scene, from Crate1 to Crate11, so all eleven must exist or the position
	/// lookup fails. After FirstSpawnTimer it spawns a crate, removes that anchor from both lists
	/// and waits until the watched squad is empty. It then waits SpawnTimer and repeats, stopping
	/// after the eleventh crate.
	/// </summary>
	private IEnumerator UpdateLoot()
	{
		m_arrayLootPositions = new List<string>();
		for (int i = 1; i < 12; i++)
		{
			m_arrayLootPositions.Add("Crate" + i);
		}
		List<Vector3> positionsAvailable = new List<Vector3>();
		foreach (string item in m_arrayLootPositions)
		{
			positionsAvailable.Add(GameObject.Find(item).transform.position);
		}
		BossLootMonobehavior bossLootMonobehavior = m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>();
		yield return new WaitForSeconds(bossLootMonobehavior.FirstSpawnTimer);
		while (true)
		{
			BossLootMonobehavior toSpawn = m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>();
			// The int overload of Random.Range excludes its upper bound, so the index is always a
			// valid slot in positionsAvailable.
			int randomIndex = UnityEngine.Random.Range(0, positionsAvailable.Count);
			Squad squad = BossLootUnit.Create(m_bossMonoBehavior.PrefabBossLoot, positionsAvailable[randomIndex]);
			squad.FirstUnit.GameObject.GetComponent<BossLootMonobehavior>().WorldTagName = m_arrayLootPositions[randomIndex];
			squad.ShowWarningUI = true;
			squad.PersistantWarningUI = true;
			squad.ShowWarningUITexture = "Warning_0011";
			BossLootUnit unit = squad.FirstUnit as BossLootUnit;
			m_squadToCheck = squad;
			unit.OnUnitSpawned += OnUnitSpawned;
			TotalLootSpawned++;
			// For example, with PowerUpFrequency 3, the third, sixth and ninth crates are
			// power-ups.
			unit.IsPowerUp = TotalLootSpawned % m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>().PowerUpFrequency == 0;
			m_arrayLootPositions.RemoveAt(randomIndex);
			positionsAvailable.RemoveAt(randomIndex);
			if (m_arrayLootPositions.Count == 0)
			{
				yield break;
			}
			// The check runs every 0.1 s. A null watched squad also keeps the spawner waiting.
			while (m_squadToCheck == null || m_squadToCheck.Count > 0)
			{
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>().SpawnTimer);
		}
	}

	/// <summary>
	/// Clears the event, which also drops any other subscribers, and switches the spawner's wait
	/// onto the squad passed by the event.
	/// </summary>
	private void OnUnitSpawned(BossLootUnit unit, Squad squad)
	{
		unit.OnUnitSpawned = null;
		m_squadToCheck = squad;
	}

	/// <summary>
	/// Clearing the waypoints makes UpdatePrepareMoving do nothing and UpdateInternal report no
	/// movement.
	/// </summary>
	public override void Stop()
	{
		m_waypoints = null;
	}

	/// <summary>
	/// Scales life by the global resistance bonus percent. For example, InitialLife 10000 with a
	/// bonus of 20 gives 12000, with MinimumLife 6000. It also resets the hit tracking so the first
	/// InternalHit measures from full life. Phase two later sets MinimumLife to -1.
	/// </summary>
	public override void SetTeamInformation(TeamInformation teamInfos)
	{
		m_teamInformation = new TeamInformation(teamInfos);
		InitialLife = (int)((float)InitialLife * (1f + GlobalsVariables.BossResitanceBonus / 100f));
		Life = InitialLife;
		MinimumLife = InitialLife / 2;
		m_lastLife = InitialLife;
		m_realLifeFloat = InitialLife;
	}

	public override string GetCurrentState()
	{
		return m_animationState.ToString();
	}

	/// <summary>
	/// The life pulse runs every update, even during the phase cinematic, while everything else
	/// stops during PhaseAnimation. Death is handled once: the boss stops its AI, breaks into
	/// physics pieces, spawns shadows, moves to Dead and returns true. Shooting waits for the
	/// cannon to report it has finished. PrepareMoving turns toward the next waypoint. Any other
	/// state, Dead included, asks the legs to move. The return value is whether a path is still
	/// set.
	/// </summary>
	public override bool UpdateInternal(bool stopMove)
	{
		UpdateLifeColor();
		if (m_animationState == AnimationState.PhaseAnimation)
		{
			return false;
		}
		UpdateAnimations();
		if (m_animationState == AnimationState.Death)
		{
			Animations.Add(new BossDeath(1f));
			if (Squad.AITree != null)
			{
				Squad.AITree.Stop();
			}
			// Colliders are ensured on every part before any explosion force is added, because
			// AddExplosionForce looks up a BoxCollider in the part's children to attach the
			// Rigidbody.
			if (m_bossMonoBehavior.Cannons[0] != null)
			{
				SetBoxCollider(m_bossMonoBehavior.Cannons[0].gameObject);
			}
			if (m_bossMonoBehavior.Cannons[1] != null)
			{
				SetBoxCollider(m_bossMonoBehavior.Cannons[1].gameObject);
			}
			if (m_bossMonoBehavior.LongCannon != null)
			{
				SetBoxCollider(m_bossMonoBehavior.LongCannon.gameObject);
			}
			if (m_bossMonoBehavior.Legs != null)
			{
				SetBoxCollider(m_bossMonoBehavior.Legs.Visual.gameObject);
			}
			if (m_bossMonoBehavior.FrontDeco != null)
			{
				SetBoxCollider(m_bossMonoBehavior.FrontDeco.gameObject);
			}
			if (m_bossMonoBehavior.BackDeco != null)
			{
				SetBoxCollider(m_bossMonoBehavior.BackDeco.gameObject);
			}
			SetBoxCollider(m_bossMonoBehavior.Body.Visual.gameObject);
			if (m_bossMonoBehavior.Cannons[0] != null)
			{
				AddExplosionForce(m_bossMonoBehavior.Cannons[0].gameObject);
			}
			if (m_bossMonoBehavior.Cannons[1] != null)
			{
				AddExplosionForce(m_bossMonoBehavior.Cannons[1].gameObject);
			}
			if (m_bossMonoBehavior.LongCannon != null)
			{
				AddExplosionForce(m_bossMonoBehavior.LongCannon.gameObject);
			}
			if (m_bossMonoBehavior.Legs != null)
			{
				AddExplosionForce(m_bossMonoBehavior.Legs.gameObject);
			}
			if (m_bossMonoBehavior.FrontDeco != null)
			{
				AddExplosionForce(m_bossMonoBehavior.FrontDeco);
			}
			if (m_bossMonoBehavior.BackDeco != null)
			{
				AddExplosionForce(m_bossMonoBehavior.BackDeco);
			}
			AddExplosionForce(m_bossMonoBehavior.Body.Visual);
			GameObject shadow = m_bossMonoBehavior.Body.Shadow;
			if (m_bossMonoBehavior.Cannons[0] != null)
			{
				CreateAttachShadow(shadow, m_bossMonoBehavior.Cannons[0].gameObject);
			}
			if (m_bossMonoBehavior.Cannons[1] != null)
			{
				CreateAttachShadow(shadow, m_bossMonoBehavior.Cannons[1].gameObject);
			}
			if (m_bossMonoBehavior.Legs != null)
			{
				CreateAttachShadow(shadow, m_bossMonoBehavior.Legs.gameObject);
			}
			if (m_bossMonoBehavior.LongCannon != null)
			{
				CreateAttachShadow(shadow, m_bossMonoBehavior.LongCannon.gameObject);
			}
			m_animationState = AnimationState.Dead;
			return true;
		}
		if (m_animationState == AnimationState.Shooting)
		{
			if (m_currentCannon != null)
			{
				// The cannon's UpdateInternal returns true once its shot sequence ends, which
				// frees the boss to move or target again.
				if (m_currentCannon.UpdateInternal())
				{
					m_animationState = AnimationState.None;
				}
			}
			else
			{
				m_animationState = AnimationState.None;
			}
		}
		else if (m_animationState == AnimationState.PrepareMoving)
		{
			UpdatePrepareMoving();
		}
		else
		{
			// Movement stops early when the boss is dead, when the caller asks it to stop, when
			// there are no legs, or when the legs report no progress. Idle weapon updates are
			// skipped in these cases.
			if (IsDead || stopMove)
			{
				return false;
			}
			if (m_bossMonoBehavior.Legs == null)
			{
				return false;
			}
			if (!m_bossMonoBehavior.Legs.UpdateMoving(this, ref m_waypoints, ref m_currentWaypoint))
			{
				return false;
			}
		}
		UpdateIdleWeapons();
		return m_waypoints != null;
	}

	/// <summary>
	/// Enables the first BoxCollider found in the object's children, or adds one to the object
	/// itself when there is none. A null object is ignored.
	/// </summary>
	private void SetBoxCollider(GameObject go)
	{
		if (!(go == null))
		{
			BoxCollider componentInChildren = go.GetComponentInChildren<BoxCollider>();
			if (componentInChildren == null)
			{
				go.gameObject.AddComponent<BoxCollider>();
			}
			else
			{
				componentInChildren.enabled = true;
			}
		}
	}

	/// <summary>
	/// Adds a 10-mass Rigidbody to the object holding the part's BoxCollider and pushes it from a
	/// point 5 units along +X from the boss. With radius 0, Unity applies the full 12000 force
	/// whatever the distance.
	/// </summary>
	private void AddExplosionForce(GameObject go)
	{
		if (!(go == null))
		{
			Vector3 origin = GameObject.transform.position + new Vector3(5f, 0f, 0f);
			float force = 12000f;
			float radius = 0f;
			BoxCollider componentInChildren = go.GetComponentInChildren<BoxCollider>();
			Rigidbody rigidbody = componentInChildren.gameObject.AddComponent<Rigidbody>();
			rigidbody.mass = 10f;
			rigidbody.AddExplosionForce(force, origin, radius);
		}
	}

	/// <summary>
	/// Every present side cannon and the long cannon get their idle update, including while one of
	/// them is shooting.
	/// </summary>
	private void UpdateIdleWeapons()
	{
		BossCannonMonoBehavior[] cannons = m_bossMonoBehavior.Cannons;
		foreach (BossCannonMonoBehavior bossCannonMonoBehavior in cannons)
		{
			if (bossCannonMonoBehavior != null)
			{
				bossCannonMonoBehavior.UpdateIdle();
			}
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.UpdateIdle();
		}
	}

	/// <summary>
	/// Passes the current waypoint and the direction to it, flattened to the ground plane, to the
	/// legs. PrepareMoving is set by SetDestination only after it has confirmed the legs exist.
	/// </summary>
	private void UpdatePrepareMoving()
	{
		if (m_waypoints != null && m_animationState != AnimationState.Dead && m_animationState != AnimationState.Death)
		{
			Vector3 waypoint = m_waypoints[m_currentWaypoint];
			Vector3 direction = waypoint - Position;
			direction.y = 0f;
			m_bossMonoBehavior.Legs.UpdatePrepareMoving(this, waypoint, direction);
		}
	}

	/// <summary>
	/// Limits where the boss may roam, then plans a path and enters PrepareMoving even when no path
	/// was found. For example, with DistanceMaxFromCenter 30 and a destination 40 from the spawn
	/// centre, the destination becomes a random point 5 to 30 units from the centre.
	/// </summary>
	public override bool SetDestination(ref Vector3 destination)
	{
		if (m_bossMonoBehavior.Legs == null)
		{
			return false;
		}
		float distanceMaxFromCenter = m_bossMonoBehavior.Legs.DistanceMaxFromCenter;
		float maxSqrDistance = distanceMaxFromCenter * distanceMaxFromCenter;
		if ((destination - m_initialPosition).sqrMagnitude > maxSqrDistance)
		{
			float angle = UnityEngine.Random.Range(0f, 6.28318548f);
			float distance = UnityEngine.Random.Range(5f, distanceMaxFromCenter);
			destination = m_initialPosition + new Vector3(Mathf.Cos(angle) * distance, 0f, Mathf.Sin(angle) * distance);
		}
		// A distance of 144 squared is 12 units. Closer targets are pushed to a random point 12 to
		// 24 units away, since the int overload excludes 25.
		if ((destination - Position).sqrMagnitude < 144f)
		{
			float awayAngle = UnityEngine.Random.Range(0f, 6.28318548f);
			float awayDistance = UnityEngine.Random.Range(12, 25);
			destination = Position + new Vector3(Mathf.Cos(awayAngle) * awayDistance, 0f, Mathf.Sin(awayAngle) * awayDistance);
		}
		bool result = ChangeDestination(ref destination);
		m_animationState = AnimationState.PrepareMoving;
		return result;
	}

	/// <summary>
	/// Refuses during Death or Dead. Otherwise it plans a path and stores every corner after the
	/// first, which is the current position, as waypoints. For example, corners [P, A, B] give
	/// waypoints [A, B], and the destination is rewritten to B. Fewer than two corners count as no
	/// path. Destination is updated in every case.
	/// </summary>
	public bool ChangeDestination(ref Vector3 destination)
	{
		if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
		{
			return false;
		}
		m_currentWaypoint = 0;
		m_path.ClearCorners();
		bool pathFound = false;
		if (!IsBossFighting)
		{
			pathFound = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
		}
		else
		{
			pathFound = true;
			m_path = new NavMeshPathWrapper(new Vector3[2] { Position, destination }, NavMeshPathStatus.PathComplete);
		}
		if (pathFound)
		{
			if (m_path.corners.Length >= 2)
			{
				m_waypoints = new Vector3[m_path.corners.Length - 1];
				Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
				destination = m_waypoints[m_waypoints.Length - 1];
			}
			else
			{
				m_waypoints = null;
				pathFound = false;
			}
		}
		else
		{
			m_waypoints = null;
		}
		Destination = destination;
		return pathFound;
	}

	/// <summary>
	/// Keeps the current target while it is alive, or a leader, and within the current cannon's
	/// range on the ground plane. Otherwise it searches all given units for the nearest one in
	/// range and checks the line to it against the "Not Walkable" layer. A blocked line drops the
	/// target and delays the next search to 0.3 s. Ranges are compared squared: a range of 20 means
	/// a squared distance below 400.
	/// </summary>
	public override void FindTarget(List<Squad> squadsInRange)
	{
		if (m_timeNextTargetCheck > Time.time)
		{
			return;
		}
		if (Target != null && (Target.IsLeader || !Target.IsDead))
		{
			Vector3 toTarget = Target.Position - Position;
			toTarget.y = 0f;
			if (toTarget.sqrMagnitude < m_currentCannon.Range * m_currentCannon.Range)
			{
				return;
			}
		}
		m_unitsToShoot.Clear();
		for (int i = 0; i < squadsInRange.Count; i++)
		{
			m_unitsToShoot.AddRange(squadsInRange[i].Units);
		}
		Target = null;
		Vector3 zero = Vector3.zero;
		Vector3 zero2 = Vector3.zero;
		float closestSqrDistance = float.MaxValue;
		for (int j = 0; j < m_unitsToShoot.Count; j++)
		{
			Unit unit = m_unitsToShoot[j];
			if (unit == null)
			{
				continue;
			}
			zero = unit.Position - Position;
			zero.y = 0f;
			float sqrMagnitude = zero.sqrMagnitude;
			if (sqrMagnitude < m_currentCannon.Range * m_currentCannon.Range && sqrMagnitude < closestSqrDistance)
			{
				closestSqrDistance = sqrMagnitude;
				zero2 = zero;
				Target = unit;
			}
		}
		m_timeNextTargetCheck = Time.time + 0.1f;
		if (Target != null)
		{
			Ray ray = new Ray(Position, zero2);
			if (Physics.Raycast(ray, Mathf.Sqrt(closestSqrDistance), 1 << LayerMask.NameToLayer("Not Walkable")))
			{
				Target = null;
				m_timeNextTargetCheck = Time.time + 0.3f;
			}
		}
		if (Target != null)
		{
			DontMoveTimer = Time.time;
		}
	}

	/// <summary>
	/// Sets the state directly, with no checks, for callers outside this class.
	/// </summary>
	public void SetAnimation(AnimationState animation)
	{
		m_animationState = animation;
	}

	protected void SetMaterialColor()
	{
	}

	/// <summary>
	/// Writes EnemyColor into "_TheirColor", with alpha set to the remaining life fraction, on the
	/// body, legs and cannons but not the decorations. For example, 40% life gives alpha 0.4. It
	/// uses EnemyColor even when BuildBossModel swapped the colors.
	/// </summary>
	protected void SetPaintingPercent(float remainingLifePercent)
	{
		Color enemyColor = GameTools.EnemyColor;
		enemyColor.a = remainingLifePercent;
		m_bossMonoBehavior.Body.Visual.renderer.sharedMaterial.SetColor("_TheirColor", enemyColor);
		if (m_bossMonoBehavior.Legs != null)
		{
			m_bossMonoBehavior.Legs.Visual.renderer.sharedMaterial.SetColor("_TheirColor", enemyColor);
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", enemyColor);
		}
		if (m_bossMonoBehavior.Cannons[0] != null)
		{
			m_bossMonoBehavior.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", enemyColor);
		}
		if (m_bossMonoBehavior.Cannons[1] != null)
		{
			m_bossMonoBehavior.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", enemyColor);
		}
	}

	/// <summary>
	/// Hands the target to the current cannon and enters Shooting. It then clears Target, so
	/// FindTarget must pick a target again before the next shot.
	/// </summary>
	public override void Shoot()
	{
		if (m_animationState != AnimationState.Dead && m_animationState != AnimationState.Death && Target != null && m_currentCannon != null)
		{
			m_currentCannon.ShootTarget = Target;
			m_animationState = AnimationState.Shooting;
			AudioController.Play("Fol_Boss_Gen_Body_Turn");
			Target = null;
		}
	}

	/// <summary>
	/// Stops the legs animator, sends the victory request in Challenge or Fight mode and, in Fight
	/// mode, clears the attacked player's saved boss. It recomputes the squad's centre of mass and
	/// sets Death so the next UpdateInternal breaks the boss apart. Each cannon is told that the
	/// boss was destroyed.
	/// </summary>
	protected override void InternalKill()
	{
		if (m_bossMonoBehavior.Legs != null)
		{
			Animator component = m_bossMonoBehavior.Legs.GetComponent<Animator>();
			if (component != null)
			{
				component.enabled = false;
			}
		}
		AudioController.Play("Fol_Boss_Gen_Death");
		if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
		{
			NetworkWrapper.Instance.StartCoroutine(SpawnCards());
		}
		if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
		{
			LevelAttack.PlayerToAttack.SaveBossData = null;
			SuccesManager.Instance.AddVarData("AA024", 20);
		}
		if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
		{
			DailyQuestSingleton.Instance.PushDailyQuest("M3028");
		}
		Squad.ComputeCenterOfMass();
		m_animationState = AnimationState.Death;
		if (m_bossMonoBehavior.Cannons[0] != null)
		{
			m_bossMonoBehavior.Cannons[0].BossDestroyed();
		}
		if (m_bossMonoBehavior.Cannons[1] != null)
		{
			m_bossMonoBehavior.Cannons[1].BossDestroyed();
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.BossDestroyed();
		}
		ResetColorVehicle();
	}

	/// <summary>
	/// Spawns a copy of the shadow prefab at the part's position and sets it to follow that part.
	/// </summary>
	private void CreateAttachShadow(GameObject prefab, GameObject parent)
	{
		GameObject obj = UnityEngine.Object.Instantiate(prefab, parent.transform.position, Quaternion.identity) as GameObject;
		ShadowBehavior component = obj.GetComponent<ShadowBehavior>();
		component.ParentToFollow = parent;
	}

	/// <summary>
	/// Sends the victory request for the current mode. It then waits at least 1.4 s and polls every
	/// 0.01 s until BossVictoryHandler has stored the drops before starting the card unlock at the
	/// boss position.
	/// </summary>
	private IEnumerator SpawnCards()
	{
		if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
		{
			NetworkWrapper.Instance.BossFightVictory(BossVictoryHandler, LevelAttack.PlayerToAttack.ID);
		}
		else if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
		{
			NetworkWrapper.Instance.BossVictory(BossVictoryHandler);
		}
		yield return new WaitForSeconds(1.4f);
		while (!m_canSpawn)
		{
			yield return new WaitForSeconds(0.01f);
		}
		SingletonMonoBehaviour<AudioController>.Instance.StartCoroutine(DropConfig.TryUnlockBossCard(Position));
	}

	/// <summary>
	/// Stores each returned drop under negative keys -1, -2 and so on, in reply order. Rarity is
	/// stored one lower than received, so 3 becomes 2, and TileIndex is -1. An error reply returns
	/// before m_canSpawn is set.
	/// </summary>
	private void BossVictoryHandler(global::HttpServiceJSONCall.ConnectionState connectionState, JSONNode node)
	{
		if (connectionState.Status == global::HttpServiceJSONCall.ConnectionStateStatus.Error)
		{
			return;
		}
		JSONArray asArray = node["drop"].AsArray;
		if (asArray != null)
		{
			int dropIndex = 1;
			foreach (JSONNode item in asArray)
			{
				DropInformation dropInformation = new DropInformation();
				dropInformation.ItemId = item["item_id"].Value;
				dropInformation.CardID = item["card_id"].AsInt;
				dropInformation.Rarity = item["rarity"].AsInt;
				dropInformation.Rarity--;
				dropInformation.TileIndex = -1;
				DropConfig.DropInformations.Add(-dropIndex, dropInformation);
				dropIndex++;
			}
		}
		m_canSpawn = true;
	}

	/// <summary>
	/// Scales the Life drop since the last hit by a factor interpolated from the team-0 soldier
	/// count between MinSoldierRef and MaxSoldierRef. The clamp handles the min and max percents in
	/// either order. For example, refs 10 and 50, percents 0.2 and 1.0, 30 soldiers and a 50-point
	/// hit give t 0.5, factor 0.6 and 30 damage. Hits over 99 always apply in full.
	/// </summary>
	protected override void InternalHit()
	{
		if (Life < 0)
		{
			return;
		}
		int lifeLost = m_lastLife - Life;
		int teamSoldierCount = SoldiersManager.Instance.GetTeamSoldierCount(0);
		float minSoldierPercentDamage = m_bossMonoBehavior.MinSoldierPercentDamage;
		float maxSoldierPercentDamage = m_bossMonoBehavior.MaxSoldierPercentDamage;
		float t = Mathf.InverseLerp(m_bossMonoBehavior.MinSoldierRef, m_bossMonoBehavior.MaxSoldierRef, teamSoldierCount);
		float damageFactor = Mathf.Lerp(minSoldierPercentDamage, maxSoldierPercentDamage, t);
		damageFactor = Mathf.Clamp(damageFactor, (!(minSoldierPercentDamage < maxSoldierPercentDamage)) ? maxSoldierPercentDamage : minSoldierPercentDamage, (!(minSoldierPercentDamage < maxSoldierPercentDamage)) ? minSoldierPercentDamage : maxSoldierPercentDamage);
		if (lifeLost > 99)
		{
			damageFactor = 1f;
		}
		float damage = lifeLost * damageFactor;
		m_realLifeFloat -= damage;
		Life = (int)m_realLifeFloat;
		// The painting fraction divides by the behaviour's InitialLife, not by the bonus-scaled
		// InitialLife of this unit.
		float remainingLifePercent = (float)Life / (float)m_bossMonoBehavior.InitialLife;
		SetPaintingPercent(remainingLifePercent);
		m_lastLife = Life;
	}

	/// <summary>
	/// Starts the phase-two cinematic on the boss behaviour so it runs as a coroutine.
	/// </summary>
	internal void SetPhase2()
	{
		m_bossMonoBehavior.StartCoroutine(AnimationPresentationPhase2());
	}

	/// <summary>
	/// An ease-out curve that reaches 70% of the motion at 40% of the time.
	/// </summary>
	private AnimationCurve GetEaseCurve()
	{
		AnimationCurve animationCurve = new AnimationCurve();
		animationCurve.AddKey(0f, 0f);
		animationCurve.AddKey(0.4f, 0.7f);
		animationCurve.AddKey(1f, 1f);
		return animationCurve;
	}

	/// <summary>
	/// Activates and plays each body smoke particle system, with a random 0.1 to 0.6 s gap between
	/// them.
	/// </summary>
	private IEnumerator PlaySmokes()
	{
		ParticleSystem[] particles = BossMonoBehavior.Body.Particles;
		for (int i = 0; i < particles.Length; i++)
		{
			ParticleSystem particleSystem = particles[i];
			particleSystem.gameObject.SetActive(true);
			particleSystem.Play();
			float waitSec = UnityEngine.Random.Range(0.1f, 0.6f);
			yield return new WaitForSeconds(waitSec);
		}
	}

	/// <summary>
	/// Waits for the boss to return to None, pauses every squad on both sides and blocks player
	/// input, then shows the cinematic overlay. It swaps each cannon to its upgraded component and
	/// reinitializes it, then holds PhaseAnimation so UpdateInternal skips all logic. It zooms the
	/// camera onto the boss and showcases each upgraded cannon in turn. Finally it restores the
	/// camera, UI, input and squads and sets MinimumLife to -1.
	/// </summary>
	private IEnumerator AnimationPresentationPhase2()
	{
		while (m_animationState != AnimationState.None)
		{
			yield return new WaitForSeconds(0.1f);
		}
		AudioController.Play("Fol_Boss_Gen_Transformation_Animatic");
		UI.Instance.InputsGameplay.CanMove = false;
		foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			squad.Paused = true;
		}
		foreach (Squad squadEnemy in SoldiersManager.Instance.GetSquadEnemies())
		{
			squadEnemy.Paused = true;
		}
		BehaviorTree camTree = new BehaviorTree(null, 0.016f);
		yield return new WaitForSeconds(0.05f);
		PlayTween pt = new PlayTween("CinematicMode", 0);
		camTree.AddChild(pt);
		AIManager.Instance.AddBehaviorTree(camTree);
		UI.Instance.AnchorTopLeft.SetActive(false);
		UI.Instance.AnchorTopRight.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		GameObject cameraUI = GameObject.Find("CameraUI");
		GameObject cinematicGO = UnityEngine.Object.Instantiate(Resources.Load("Micro/CinematicMode"), cameraUI.transform.position, Quaternion.identity) as GameObject;
		cinematicGO.name = "CinematicMode";
		GenericTool.SetParentNGUI(cinematicGO, cameraUI);
		GameObject cinematicModeGo = cinematicGO;
		UITweener[] cinematicModeGoTweens = null;
		if (cinematicModeGo != null)
		{
			cinematicModeGoTweens = cinematicModeGo.GetComponentsInChildren<UITweener>();
			foreach (UITweener tweenMicro in cinematicModeGoTweens)
			{
				if (tweenMicro.tweenGroup == 0)
				{
					tweenMicro.Reset();
				}
			}
		}
		if (m_bossMonoBehavior.Cannons[0] != null)
		{
			m_bossMonoBehavior.Cannons[0].EndPhase1();
		}
		if (m_bossMonoBehavior.Cannons[1] != null)
		{
			m_bossMonoBehavior.Cannons[1].EndPhase1();
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.EndPhase1();
		}
		if (m_bossMonoBehavior.Cannons[0] != null)
		{
			// GetCannonType falls back to the Basic component when the prefab has no component of
			// the upgrade type.
			m_bossMonoBehavior.Cannons[0] = GetCannonType(m_bossMonoBehavior.Cannons[0].gameObject, m_bossMonoBehavior.UpgradeCannon0);
		}
		if (m_bossMonoBehavior.Cannons[1] != null)
		{
			m_bossMonoBehavior.Cannons[1] = GetCannonType(m_bossMonoBehavior.Cannons[1].gameObject, m_bossMonoBehavior.UpgradeCannon1);
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon = GetCannonType(m_bossMonoBehavior.LongCannon.gameObject, m_bossMonoBehavior.UpgradeLongCannon);
		}
		if (m_bossMonoBehavior.Cannons[0] != null)
		{
			m_bossMonoBehavior.Cannons[0].Initialize(this, m_bossMonoBehavior);
		}
		if (m_bossMonoBehavior.Cannons[1] != null)
		{
			m_bossMonoBehavior.Cannons[1].Initialize(this, m_bossMonoBehavior);
		}
		if (m_bossMonoBehavior.LongCannon != null)
		{
			m_bossMonoBehavior.LongCannon.Initialize(this, m_bossMonoBehavior);
		}
		Focusable = false;
		Squad.Paused = true;
		m_animationState = AnimationState.PhaseAnimation;
		if (BossMonoBehavior.Legs != null)
		{
			BossMonoBehavior.Legs.SetPhase2();
		}
		UI.Instance.DisableCamera = true;
		// The camera's size, rotation and position are saved here so they can be restored after
		// the showcase.
		float previousCameraSize = UnityEngine.Camera.main.orthographicSize;
		Quaternion previousCameraRotation = UnityEngine.Camera.main.transform.localRotation;
		Vector3 previousCameraPos = UnityEngine.Camera.main.transform.localPosition;
		float time = 0.5f;
		UITweener uiTween = TweenRotation.Begin(UnityEngine.Camera.main.gameObject, time, Quaternion.Euler(20f, 45f, 0f));
		uiTween.animationCurve = GetEaseCurve();
		uiTween = TweenPosition.Begin(UnityEngine.Camera.main.gameObject, time, Position + UI.Instance.CameraOffset + new Vector3(25f, 0f, 25f));
		uiTween.animationCurve = GetEaseCurve();
		uiTween = TweenOrthoSize.Begin(UnityEngine.Camera.main.gameObject, time, 25f);
		uiTween.animationCurve = GetEaseCurve();
		yield return new WaitForSeconds(0.6f);
		m_bossMonoBehavior.StartCoroutine(PlaySmokes());
		// uiTween now holds the ortho-size tween, so these keys are added to its running curve.
		uiTween.animationCurve.AddKey(0.1f, 0.1f);
		uiTween.animationCurve.AddKey(0.2f, -0.1f);
		uiTween.animationCurve.AddKey(0.3f, 0.05f);
		uiTween.animationCurve.AddKey(0.4f, -0.12f);
		uiTween.animationCurve.AddKey(0.5f, 0.1f);
		uiTween.animationCurve.AddKey(0.6f, -0.6f);
		uiTween.animationCurve.AddKey(0.7f, 0.1f);
		yield return new WaitForSeconds(0.2f);
		// Halves the boss's Y scale over 1 s with a curve that starts and ends at 0 and alternates
		// sign in between, so the scale wobbles around its start value.
		uiTween = TweenScale.Begin(GameObject, 1f, new Vector3(GameObject.transform.localScale.x, GameObject.transform.localScale.y / 2f, GameObject.transform.localScale.z));
		uiTween.animationCurve.RemoveKey(0);
		uiTween.animationCurve.RemoveKey(0);
		uiTween.animationCurve.AddKey(0f, 0f);
		uiTween.animationCurve.AddKey(0.1f, -0.05f);
		uiTween.animationCurve.AddKey(0.2f, 0.05f);
		uiTween.animationCurve.AddKey(0.3f, -0.05f);
		uiTween.animationCurve.AddKey(0.4f, 0.05f);
		uiTween.animationCurve.AddKey(0.5f, -0.05f);
		uiTween.animationCurve.AddKey(0.6f, 0.05f);
		uiTween.animationCurve.AddKey(0.7f, -0.05f);
		uiTween.animationCurve.AddKey(0.8f, 0.05f);
		uiTween.animationCurve.AddKey(0.9f, -0.05f);
		uiTween.animationCurve.AddKey(1f, 0f);
		yield return new WaitForSeconds(1.5f);
		// Each cannon slides out along its own axis: cannon0 8 units toward -X, cannon1 8 units
		// toward +X, and the long cannon 4 units up. Each one slides back after its upgrade
		// coroutine finishes.
		Vector3 lOffset = new Vector3(-1f, 0f, 0f);
		Vector3 localPos = Vector3.zero;
		if (m_bossMonoBehavior.Cannons[0] != null && BossMonoBehavior.UpgradeCannon0 != global::BossMonoBehavior.BossPartCannonType.None)
		{
			AudioController.Play("Fol_Boss_Gen_Transformation_Turn");
			Quaternion turnToRot = Quaternion.Euler(m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.x, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y, 10f);
			TweenRotation rotTween = TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, turnToRot);
			// The replaced keys send the body to the 10-degree tilt by 30% of the tween and back
			// to its start by the end.
			rotTween.animationCurve.RemoveKey(1);
			rotTween.animationCurve.AddKey(0.3f, 1f);
			rotTween.animationCurve.AddKey(1f, 0f);
			yield return new WaitForSeconds(0.4f);
			m_bossMonoBehavior.Cannons[0].PlayUpgradeSound();
			localPos = m_bossMonoBehavior.Cannons[0].transform.localPosition;
			TweenPosition.Begin(m_bossMonoBehavior.Cannons[0].gameObject, 0.15f, localPos + lOffset * 8f);
			yield return new WaitForSeconds(0.2f);
			yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.Cannons[0].UpgradeCannon(isInGame: true));
			yield return new WaitForSeconds(0.2f);
			TweenPosition.Begin(m_bossMonoBehavior.Cannons[0].gameObject, 0.15f, localPos);
			yield return new WaitForSeconds(0.12f);
			BehaviorTree camTree2 = new BehaviorTree(null, 0.016f);
			CameraShake shaky = new CameraShake(0.15f, 1f);
			camTree2.AddChild(shaky);
			AIManager.Instance.AddBehaviorTree(camTree2);
			AudioController.Play("Fol_Boss_Gen_Transformation_Turn");
			Quaternion turnToRot2 = Quaternion.Euler(m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.x, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y, 10f);
			TweenRotation rotTween2 = TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, turnToRot2);
			rotTween2.animationCurve.RemoveKey(1);
			rotTween2.animationCurve.AddKey(0.3f, 1f);
			rotTween2.animationCurve.AddKey(1f, 0f);
		}
		yield return new WaitForSeconds(0.4f);
		// Turns the body to a world rotation of 180 degrees about Y before cannon1 is showcased.
		TweenRotationGlobal.Begin(m_bossMonoBehavior.Body.gameObject, 0.15f, Quaternion.Euler(0f, 180f, 0f));
		yield return new WaitForSeconds(0.2f);
		lOffset = new Vector3(1f, 0f, 0f);
		if (m_bossMonoBehavior.Cannons[1] != null && BossMonoBehavior.UpgradeCannon1 != global::BossMonoBehavior.BossPartCannonType.None)
		{
			m_bossMonoBehavior.Cannons[1].PlayUpgradeSound();
			localPos = m_bossMonoBehavior.Cannons[1].transform.localPosition;
			TweenPosition.Begin(m_bossMonoBehavior.Cannons[1].gameObject, 0.3f, localPos + lOffset * 8f);
			yield return new WaitForSeconds(0.6f);
			yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.Cannons[1].UpgradeCannon(isInGame: true));
			yield return new WaitForSeconds(0.2f);
			TweenPosition.Begin(m_bossMonoBehavior.Cannons[1].gameObject, 0.15f, localPos);
			yield return new WaitForSeconds(0.12f);
			BehaviorTree camTree3 = new BehaviorTree(null, 0.016f);
			CameraShake shakyOnCanon = new CameraShake(0.15f, 1f);
			camTree3.AddChild(shakyOnCanon);
			AIManager.Instance.AddBehaviorTree(camTree3);
		}
		yield return new WaitForSeconds(0.4f);
		lOffset = new Vector3(0f, 1f, 0f);
		if (m_bossMonoBehavior.LongCannon != null && BossMonoBehavior.UpgradeLongCannon != global::BossMonoBehavior.BossPartCannonType.None)
		{
			m_bossMonoBehavior.LongCannon.PlayUpgradeSound();
			localPos = m_bossMonoBehavior.LongCannon.transform.localPosition;
			TweenPosition.Begin(m_bossMonoBehavior.LongCannon.gameObject, 0.3f, localPos + lOffset * 4f);
			yield return new WaitForSeconds(0.6f);
			yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.LongCannon.UpgradeCannon(isInGame: true));
			yield return new WaitForSeconds(0.2f);
			TweenPosition.Begin(m_bossMonoBehavior.LongCannon.gameObject, 0.15f, localPos);
			yield return new WaitForSeconds(0.12f);
			BehaviorTree camTree4 = new BehaviorTree(null, 0.016f);
			CameraShake shakyOnCanon2 = new CameraShake(0.15f, 1f);
			camTree4.AddChild(shakyOnCanon2);
			AIManager.Instance.AddBehaviorTree(camTree4);
			// The curve peaks at 0.15, so the body moves 15% of the way toward zero Y height and
			// springs back.
			UITweener legsShakedScaleOnCanon = TweenScale.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, new Vector3(1f, 0f, 1f));
			legsShakedScaleOnCanon.animationCurve.RemoveKey(0);
			legsShakedScaleOnCanon.animationCurve.RemoveKey(0);
			legsShakedScaleOnCanon.animationCurve.AddKey(0f, 0f);
			legsShakedScaleOnCanon.animationCurve.AddKey(0.5f, 0.15f);
			legsShakedScaleOnCanon.animationCurve.AddKey(1f, 0f);
		}
		yield return new WaitForSeconds(0.4f);
		TweenRotation.Begin(UnityEngine.Camera.main.gameObject, 0.6f, previousCameraRotation);
		TweenPosition.Begin(UnityEngine.Camera.main.gameObject, 0.6f, previousCameraPos);
		TweenOrthoSize.Begin(UnityEngine.Camera.main.gameObject, 0.6f, previousCameraSize);
		yield return new WaitForSeconds(0.8f);
		GameObject cinematicModeGo2 = GameObject.Find("CinematicMode");
		if (cinematicModeGo2 != null)
		{
			UITweener[] cinematicModeGoTweens2 = cinematicModeGo2.GetComponentsInChildren<UITweener>();
			foreach (UITweener tweenMicro2 in cinematicModeGoTweens2)
			{
				if (tweenMicro2.tweenGroup == 1)
				{
					tweenMicro2.Reset();
				}
			}
		}
		BehaviorTree camTree5 = new BehaviorTree(null, 0.016f);
		PlayTween playIt = new PlayTween("CinematicMode", 1);
		camTree5.AddChild(playIt);
		AIManager.Instance.AddBehaviorTree(camTree5);
		UI.Instance.AnchorTopLeft.SetActive(true);
		UI.Instance.AnchorTopRight.SetActive(true);
		UI.Instance.InputsGameplay.CanMove = true;
		foreach (Squad squadEnemy2 in SoldiersManager.Instance.GetSquadEnemies())
		{
			squadEnemy2.Paused = false;
		}
		foreach (Squad squad2 in SoldiersManager.Instance.GetSquads(0))
		{
			squad2.Paused = false;
		}
		Focusable = true;
		Squad.Paused = false;
		m_animationState = AnimationState.None;
		UI.Instance.DisableCamera = false;
		// MinimumLife goes from half the initial life, set in SetTeamInformation, to -1.
		MinimumLife = -1;
	}

	/// <summary>
	/// Places the unit and records its flattened spawn point as the centre of the roaming disk used
	/// by SetDestination. It also caches the boss behaviour.
	/// </summary>
	public override void InitializePosition(Vector3 position)
	{
		GameObject.transform.position = position;
		Position = position;
		Destination = position;
		m_bossMonoBehavior = GameObject.GetComponent<BossGenericMonoBehavior>();
		m_initialPosition = position;
		m_initialPosition.y = 0f;
	}

	private void UpdateLifeColor()
	{
		if (IsDead)
		{
			return;
		}
		float lifePercent = (float)Life / (float)InitialLife;
		float pulseLength = 0.15f;
		float pulsePause = 0f;
		// The pulse only runs at or below 75% life. pulsePause is the pause between pulses and pulseLength is
		// the pulse length. At or below 10% life the defaults apply: a 0.15 s pulse with no pause.
		if (!(lifePercent > 0.75f))
		{
			if (lifePercent > 0.6f)
			{
				pulseLength = 0.25f;
				pulsePause = 1f;
			}
			else if (lifePercent > 0.4f)
			{
				pulseLength = 0.25f;
				pulsePause = 0.5f;
			}
			else if (lifePercent > 0.1f)
			{
				pulseLength = 0.15f;
				pulsePause = 0.25f;
			}
			// The pause timer keeps growing until the pulse completes, so at 50% life each cycle
			// is a 0.5 s pause followed by a 0.25 s pulse.
			m_timeBetweenLifeColor += Time.deltaTime;
			if (!(m_timeBetweenLifeColor < pulsePause))
			{
				m_lifeColorTimer += Time.deltaTime;
				// The sine term gives values from -1.5 to 0.5. C# % keeps the sign of the
				// dividend, so after the modulo and offset the grey lies between -0.05 and 0.45.
				// For example, at the start and midpoint of a pulse the value is 0.2.
				float f = (Mathf.Sin(m_lifeColorTimer * (float)Math.PI / pulseLength) * 2f - 1f) * 0.5f;
				f = f % 0.25f + 0.2f;
				m_lifeColor = new Color(f, f, f, 1f);
				MeshRenderer[] componentsInChildren = GameObject.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer meshRenderer in componentsInChildren)
				{
					// renderer.material gives each renderer its own material instance, unlike the
					// shared materials tinted elsewhere.
					meshRenderer.material.SetColor("_AddColor", m_lifeColor);
				}
				// When the pulse ends, both timers restart and the added color returns to black
				// until the next pulse.
				if (m_lifeColorTimer > pulseLength)
				{
					m_lifeColorTimer = 0f;
					m_timeBetweenLifeColor = 0f;
					componentsInChildren = GameObject.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer meshRenderer2 in componentsInChildren)
					{
						meshRenderer2.material.SetColor("_AddColor", Color.black);
					}
				}
			}
		}
	}
}
