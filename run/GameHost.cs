using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Run
{
	/// <summary>
	/// Plays the engine's part that has no code here: the game-server stand-in on loopback, the objects the
	/// "loader" and "start" scenes and the levels hold, the folders the device would give, and the frames.
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		public readonly string Root;
		public readonly string DocumentsFolder;
		public readonly string ServerConfigFolder;
		public readonly string ServerCustomFilesFolder;
		public readonly GameServer.Server Server;
		public readonly UploadServer.Backend Uploads;

		/// <summary>Folders under <paramref name="root"/>; the server serves its config and custom files from there.</summary>
		public GameHost(string root, Action<string> serverLog = null)
		{
			Root = Path.GetFullPath(root);
			DocumentsFolder = Path.Combine(Root, "Documents");
			ServerConfigFolder = Path.Combine(Root, "Server", "Config");
			ServerCustomFilesFolder = Path.Combine(Root, "Server", "CustomFiles");
			Directory.CreateDirectory(DocumentsFolder);
			Directory.CreateDirectory(ServerConfigFolder);
			Directory.CreateDirectory(ServerCustomFilesFolder);

			EngineHost.PersistentDataPath = DocumentsFolder;
			EngineHost.DataPath = Path.Combine(Root, "Data");
			EngineHost.TemporaryCachePath = Path.Combine(Root, "Cache");
			NativePlugin.DocumentsDirectory = DocumentsFolder;

			Server = new GameServer.Server(new GameServer.ServerOptions
			{
				Port = 0,
				DataFolder = Path.Combine(Root, "Server", "Records"),
				ConfigFolder = ServerConfigFolder,
				CustomFilesFolder = ServerCustomFilesFolder,
				Log = serverLog
			});
			Server.Start();
			Uploads = new UploadServer.Backend(Path.Combine(Root, "Server", "Uploads"), serverLog);
			Uploads.Start();

			EngineHost.RegisterScene("loader", BuildLoaderScene);
			EngineHost.RegisterScene("start", BuildStartScene);
			// The levels: each mode's map's scene (one map a mode in Maps) and the base map.
			foreach (global::CommonNetwork.GameModes mode in Enum.GetValues(typeof(global::CommonNetwork.GameModes)))
			{
				MapDescription map = MapsDescriptions.S.GetFirstMapByMode(mode);
				if (map != null && !string.IsNullOrEmpty(map.SceneName))
					EngineHost.RegisterScene(map.SceneName, BuildLevelScene);
			}
			EngineHost.RegisterScene(GameClient.BaseMapName, BuildLevelScene);
		}

		/// <summary>The first scene the engine loads.</summary>
		public void Start()
		{
			Debug.Log("host: game server stand-in on 127.0.0.1:" + Server.Port);
			Debug.Log("host: upload backend stand-in on " + Uploads.Url);
			EngineHost.LoadLevel("loader");
		}

		private static void BuildLoaderScene()
		{
			Debug.Log("host: scene 'loader' loaded");
			new GameObject("GameLoader").AddComponent<GameLoader>();
		}

		private void BuildStartScene()
		{
			Debug.Log("host: scene 'start' loaded");
			AddUIRoot();

			// The server connection and the network controllers on its object; its address is set before it wakes.
			var network = new GameObject("ServerConnection");
			network.SetActive(false);
			var connection = network.AddComponent<ServerConnection>();
			SetField(connection, "_iP", "127.0.0.1");
			SetField(connection, "_port", Server.Port);
			network.AddComponent<StartupNetworkSyncronization>();
			network.AddComponent<ServerTime>();
			network.AddComponent<ServerCurrencyStatisticsManager>();
			network.AddComponent<CustomFilesManager>();
			network.AddComponent<GameEventManager>();
			network.SetActive(true);

			new GameObject("GameLauncher").AddComponent<GameLauncher>();

			// The crash and save upload client, pointed at the backend stand-in before it wakes.
			var uploads = new GameObject("Server");
			uploads.SetActive(false);
			SetField(uploads.AddComponent<global::Server>(), "_server", Uploads.Url);
			uploads.SetActive(true);
		}

		// The UI root and its camera, which the screens are added under (UICamera.list).
		private static void AddUIRoot()
		{
			var uiRoot = new GameObject("UI Root");
			uiRoot.AddComponent<UIRoot>();
			var uiCamera = new GameObject("Camera");
			uiCamera.transform.parent = uiRoot.transform;
			uiCamera.AddComponent<Camera>();
			uiCamera.AddComponent<UICamera>();
		}

		private static void BuildLevelScene()
		{
			Debug.Log("host: level '" + Application.loadedLevelName + "' loaded");
			AddUIRoot();

			// The level's objects under one root, woken together once all are placed (as a scene's objects are):
			// the player first, so the day controller finds it awake.
			var level = new GameObject("Level");
			level.SetActive(false);

			// The level's game client (the last level's went with it), first to wake: it loads the save, and the loading screen
			// the player adds shows its tip only with one.
			Child(level, "GameClient").AddComponent<GameClient>();

			// The player: its walker, collider and sound, its camera (mouse look, G and G's view-port and displace
			// cameras, the view-port model first under its camera) and under it, turning with the view, the weapon
			// camera and weapons (the fists in hand).
			var player = Child(level, "Player");
			player.layer = Layers.PlayerLayerIndex;
			player.AddComponent<FPSRigidBodyWalker>();
			player.AddComponent<CapsuleCollider>();
			player.AddComponent<AudioSource>();
			player.AddComponent<Rigidbody>();
			var ironsights = player.AddComponent<Ironsights>();
			var mainCamera = Child(player, "Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			mainCamera.AddComponent<SmoothMouseLook>();
			ironsights.HorizontalBob = mainCamera.AddComponent<Behaviour>(); // the camera's head-bob scripts
			ironsights.VerticalBob = mainCamera.AddComponent<Behaviour>();
			var viewPort = Child(mainCamera, "ViewPort Camera");
			viewPort.AddComponent<Camera>();
			Child(viewPort, "ViewPort Model").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Custom/ViewPortWithColorCorrection"));
			Child(mainCamera, "Displace Camera").AddComponent<Camera>();
			mainCamera.AddComponent<G>();
			mainCamera.AddComponent<Animation>(); // the melee swings' camera moves
			mainCamera.AddComponent<CameraKick>(); // snapped to the head on a teleport
			var weaponCamera = Child(mainCamera, "Weapon Camera");
			weaponCamera.AddComponent<Camera>();
			var weapons = Child(mainCamera, "Weapons");
			weapons.AddComponent<AudioSource>();
			weapons.AddComponent<AudioSource>();
			weapons.AddComponent<WeaponEffects>();
			var fists = Child(weapons, "Fists");
			fists.AddComponent<Animation>();
			var fistsModel = Child(fists, "Model");
			fistsModel.AddComponent<WeaponData>().WeaponMesh = fistsModel;
			fistsModel.AddComponent<Animation>();
			var fistsBehavior = fists.AddComponent<WeaponBehavior>();
			fistsBehavior.playerObj = player;
			fistsBehavior.weaponObj = weapons;
			fistsBehavior.cameraObj = mainCamera;
			// A melee swing hits 0.2 s in; it strikes mobs and the world.
			fistsBehavior.meleeSwingDelay = 0.2f;
			fistsBehavior.bulletMask = (1 << Layers.NPCsLayerIndex) | (1 << Layers.WorldCollisionLayerIndex);
			// A weapon's place, put away until the player takes one of its kind in hand.
			WeaponBehavior WeaponPlace(string name, int number, WeaponItem.Types type, Item.EquipmentTypes equipment)
			{
				var place = Child(weapons, name);
				place.SetActive(false);
				place.AddComponent<Animation>();
				var behavior = place.AddComponent<WeaponBehavior>();
				behavior.weaponNumber = number;
				behavior.WeaponType = type;
				behavior.EquipmentType = equipment;
				behavior.playerObj = player;
				behavior.weaponObj = weapons;
				behavior.cameraObj = mainCamera;
				return behavior;
			}
			// The primary weapon's place: a rifle.
			var rifleBehavior = WeaponPlace("Rifle", 1, WeaponItem.Types.ASSAULT_RIFLE, Item.EquipmentTypes.PRIMARY_WEAPON);
			rifleBehavior.bulletMask = fistsBehavior.bulletMask;
			rifleBehavior.FireAnimation = new AnimationClip { name = "RifleFire" };
			rifleBehavior.ReloadAnimation = new AnimationClip { name = "RifleReload" };
			// The fishing rod's place: a cast leaves it 0.5 s in.
			var rodBehavior = WeaponPlace("FishingRod", 2, WeaponItem.Types.FISHING_ROD, Item.EquipmentTypes.FISHING_ROD);
			rodBehavior.meleeSwingDelay = 0.5f;
			weapons.AddComponent<PlayerWeapons>().weaponOrder = new[] { fistsBehavior, rifleBehavior, rodBehavior };
			var fpsPlayer = player.AddComponent<FPSPlayer>();
			fpsPlayer.weaponCameraObj = weaponCamera;
			fpsPlayer.weaponObj = weapons;
			fpsPlayer.levelLoadFadeObj = Resources.Load<GameObject>("LevelLoadFadeObj");
			// The HUD's move stick and the drag that turns the view (off a phone, the mouse's left button): no push counts within
			// 5 UI units of the stick's centre.
			player.AddComponent<FPSGestures>().MoveStickThreshold = 5f;

			// The sky, fog and ambient light over the day (midnight, noon, midnight), the low-end device's too; a dark
			// night's darker still.
			Gradient Sky(Color night, Color noon)
			{
				var gradient = new Gradient();
				gradient.SetKeys(new[] { new GradientColorKey(night, 0f), new GradientColorKey(noon, 0.5f), new GradientColorKey(night, 1f) },
					new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
				return gradient;
			}
			var day = Child(level, "DayController").AddComponent<DayController>();
			day.SkyboxGradient = day.FogColor = day.AmbientLightColor = day.LowendSkyboxGradient = day.LowendFogColor = day.LowendAmbientLightColor =
				Sky(new Color(0.05f, 0.05f, 0.1f), new Color(0.8f, 0.85f, 0.9f));
			var darkNight = Child(level, "DarkNightSettings").AddComponent<DarkNightSettings>();
			darkNight.SkyboxGradient = darkNight.FogColor = darkNight.AmbientLightColor = Sky(new Color(0.01f, 0.01f, 0.02f), new Color(0.3f, 0.3f, 0.35f));
			// The spawner names the spawn data of the current map.
			Child(level, "MasterSpawner").AddComponent<MasterSpawner>().MyPath = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID).SpawnerDataFile;
			// A random anomaly and its generator (at its zone's centre, (0, 0, -20), and placed within 10 m of it when the
			// anomalies are regenerated): a 2 m trigger, at full growth from the start, that burns the player inside once a
			// second and hurts mobs, and that the amber (artifact 1605) senses.
			var anomaly = Child(level, "Anomaly");
			var anomalyTrigger = anomaly.AddComponent<SphereCollider>();
			anomalyTrigger.radius = 2f;
			anomalyTrigger.isTrigger = true;
			anomaly.AddComponent<AnomalyCollisionController>();
			anomaly.AddComponent<AnomalyConditionsController>();
			anomaly.AddComponent<AnomalyEffectsController>().Effects.Add(new Debuffs.BaseDebuff(Debuffs.DebuffType.DOTDAMAGE, 1f, 3f, 0f, 1f, null, false) { DamageType = Debuffs.DamageType.PHYSICAL });
			anomaly.AddComponent<AnomalyGrowCurveController>().GrowCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
			var generator = anomaly.AddComponent<RandomAnomalyGenerator>();
			anomaly.transform.position = generator.ZoneCenter = new Vector3(0f, 0f, -20f);
			generator.ArtifactReactionIDs.Add(1605);
			anomaly.AddComponent<Anomalies.RandomAnomaly>();
			// The streaming grid: 3 x 3 chunks of 100 m around the origin (Location/<level>/Prefabs/chunk_XX_ZZ).
			var grid = Child(level, "GridStreaming").AddComponent<GridStreaming>();
			grid.sceneName = Application.loadedLevelName;
			grid.width = grid.height = 3;
			grid.bounds = new Bounds(Vector3.zero, new Vector3(300f, 100f, 300f));
			SetField(grid, "scaleFactor", new Vector2(0.01f, 0.01f));
			if (Application.loadedLevelName == GameClient.BaseMapName)
			{
				Child(level, "BaseModeController").AddComponent<BaseModeController>(); // the base's gold shop
				Child(level, "Purgatory").AddComponent<UIPurgatory>(); // marks the base: its saves leave the level's spawn and fog files
			}
			// A secondary map's radiation: the virus grades' boundaries (of 100 at most).
			if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
				Child(level, "RadiationController").AddComponent<Debuffs.RadiationController>().RadiationChangePlaces.AddRange(new[] { 25f, 50f, 75f });
			var water = Child(level, "Water");
			water.AddComponent<MeshRenderer>();
			water.AddComponent<TasharenWater>();
			// The ground (world-collision layer) under the player and a pond (water layer) on it ahead, 1.5 deep (its
			// body stays when the water surface is turned off).
			var ground = Child(level, "Ground");
			ground.layer = Layers.WorldCollisionLayerIndex;
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
			var pond = Child(level, "Pond");
			pond.layer = Layers.WaterLayerIndex;
			pond.transform.position = new Vector3(0f, 0.75f, 30f);
			pond.AddComponent<BoxCollider>().size = new Vector3(20f, 1.5f, 20f);
			bool storyLevel = Application.loadedLevelName == MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.STORY).SceneName;
			if (storyLevel)
			{
				// The story level's zone exit to the base, 40 m to the left of the player's start: a 4 m trigger (layer 11, the
				// player's) whose MapLoader loads the base when the player walks into it.
				var exit = Child(level, "ZoneExit");
				exit.layer = Layers.PlayerLayerIndex;
				exit.transform.position = new Vector3(-40f, 1f, 0f);
				var exitTrigger = exit.AddComponent<BoxCollider>();
				exitTrigger.size = new Vector3(4f, 2f, 4f);
				exitTrigger.isTrigger = true;
				exit.AddComponent<MapLoader>().MapName = GameClient.BaseMapName;

				// The story's quest givers, each a trigger the player walks into: the hermit (NPC 1550) and the trader (NPC 1551).
				foreach (int npc in new[] { 1550, 1551 })
				{
					var giver = Child(level, "QuestGiver" + npc);
					giver.transform.position = new Vector3(npc == 1550 ? 8f : 0f, 0f, npc == 1550 ? 8f : -8f);
					giver.AddComponent<BoxCollider>().isTrigger = true;
					giver.AddComponent<QuestGiver>().QuestGiverID = npc;
				}
			}

			// The HUD asset's button arrays, which the prefab text gives as children.
			HUD hud = Resources.Load<HUD>("UI/Global/HUD");
			hud.ThrowableButtons = Elements<UIThrowableButton>(hud, "ThrowableButtons");
			hud.WeaponButtons = Elements<UIWeaponButton>(hud, "WeaponButtons");
			hud.QuestButtons = Elements<UIQuestButton>(hud, "QuestButtons");
			Resources.Load<Lightning>("Rain/Lightning").ThunderSounds = new[] { Resources.Load<AudioClip>("Rain/Thunder") };
			// The story intro window asset's pages and their slides, likewise.
			StoryIntroWindow intro = Resources.Load<StoryIntroWindow>("UI/Windows/StoryIntroWindow");
			foreach (UIStoryIntroData story in new[] { intro.PrimaryStoryData, intro.SecondaryStoryData })
			{
				story.Pages = Elements<UIStoryIntroPage>(story, "Pages");
				foreach (UIStoryIntroPage page in story.Pages)
					page.Slides = Elements<UITexture>(page, "Slides");
			}

			level.SetActive(true);

			// A code-locked box (code 351) 8 m off the start, behind it, away from the ground where the story's spawner lays its
			// pickups (automatic pickup would take one lying beside the box as the player steps up to it), holding two pieces of
			// cloth and a piece of firewood, in the levels whose quests take its cloth (the story's and the adventure's). Saved
			// like any box, it is placed once the level has woken and its save is loaded (by the game client) only if the save
			// restored none.
			if (!Array.Exists(WarehouseTrigger.AllWarehouses.ToArray(), w => w.Type == WarehouseTrigger.Types.CODE_LOCKED_BOX)
				&& (storyLevel || Application.loadedLevelName == MapsDescriptions.S.GetFirstMapByMode(global::CommonNetwork.GameModes.ADVENTURE).SceneName))
			{
				var box = Child(level, "CodeLockedBox").AddComponent<WarehouseTrigger>();
				box.PrefabName = "Constructions/CodeLockedBox";
				box.transform.position = new Vector3(-8f, 0f, -8f);
				box.Type = WarehouseTrigger.Types.CODE_LOCKED_BOX;
				box.Code = 351;
				box.Warehouse = new ItemsStorage();
				Item cloth = ShopsManager.S.GetAnyShopItem(2).Clone();
				cloth.Amount = 2;
				box.Warehouse.AddItem(cloth, false);
				box.Warehouse.AddItem(ShopsManager.S.GetAnyShopItem(1).Clone(), false);
			}
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		private static T[] Elements<T>(Component owner, string array) where T : Component
		{
			return owner.transform.Find(array).GetComponentsInChildren<T>(true);
		}

		private static void SetField(object target, string name, object value)
		{
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(target, value);
		}

		public void Dispose()
		{
			if (!EngineHost.HasQuit)
				EngineHost.Quit();
			Server.Stop();
			Uploads.Stop();
		}
	}
}
