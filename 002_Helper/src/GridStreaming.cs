/*
 * Streams a world split into a width-by-height grid of chunk prefabs loaded from Resources. Chunks
 * near the player are kept active, a one-cell ring around them stays loaded but hidden, and the
 * rest are unloaded. Each frame, Process turns the player position into a cell range through
 * bounds.min and scaleFactor. When that range changes, it refills ChunkManager's activate,
 * deactivate, load and unload queues and sorts them by distance; otherwise ChunkManager.Process
 * performs one queued step at most every 0.1 seconds. Loaded chunks build collision meshes in
 * fixed-size batches and reference-count their shared meshes, while per-cell registered objects
 * and, in second-map mode, pooled grass are switched on and off as the range moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GridStreaming : CachedMonoBehaviour {
	#region internal classes
	public struct GrassObjectData
	{
		public GameObject Go;
		public byte ID;
		
		public GrassObjectData( GameObject go, byte id )
		{
			Go = go;
			ID = id;
		}
	}
	/// <summary>
	/// Per-cell record for one grid chunk: its cell coordinates, its Resources path, the
	/// instantiated object, its grass items and its loading state.
	/// </summary>
	public class Chunk
	{
		public enum LoadingStates
		{
			NOT_LOADED,
			LOADING,
			LOADED
		}
		
		public int x, z;
		
		public string prefabName;
		public GameObject gameObject;
		public List<GridStreamingChunkGrassData> GrassDataList;
		
		/// <summary>
		/// Meshes taken from the prefab's MeshFilters. They are shared assets, so UnloadChunk
		/// releases them through the manager's reference count instead of destroying them.
		/// </summary>
		public BetterList<Mesh> MeshesList = new BetterList<Mesh>();
		/// <summary>
		/// Collision meshes built by DynamicMeshCollider for this chunk. The chunk owns them, and
		/// UnloadChunk destroys each one.
		/// </summary>
		public BetterList<Mesh> GeneratedMeshesList = new BetterList<Mesh>();
		
		private bool bActivated;
		public bool isActive;
		
		public LoadingStates LoadingState;
		public bool isCollider;
		public bool isSpawned;
		
		/// <summary>
		/// Number of active chunks in the 3x3 block centred on this cell, itself included, kept up
		/// to date by ChunkManager.ProcessChange. A value of nine means the chunk and all eight
		/// neighbours are active.
		/// </summary>
		public int ActivatedNeighbours;
		
		public Chunk(int x, int z, string prefabName)
		{
			this.x = x;
			this.z = z;
			this.prefabName = prefabName;
		}
		
		public void RegisterGeneratedMesh(Mesh mesh)
		{
			GeneratedMeshesList.Add(mesh);
		}
		/// <summary>
		/// Reconciles each grass item with whether it should be shown: an item is needed when grass
		/// is allowed and its squared distance to playerPos is within sqrMaxDistance. Only items
		/// whose need differs from whether they hold an object are touched, taking a pooled object
		/// or handing it back. For example, with sqrMaxDistance 2500, an item 40 units away (1600)
		/// is shown and one 60 units away (3600) is returned. Passing false returns every held
		/// object, and a null GrassDataList does nothing.
		/// </summary>
		public void ConfigureGrass(bool bAllowGrass, Vector3 playerPos, float sqrMaxDistance)
		{
			if(GrassDataList != null)
			{
				GridStreamingChunkGrassData data = null;
				CachedGrassGameObject cachedGameObject = null;
				bool bNeedGrass = false;
				for(int i = 0; i < GrassDataList.Count; ++i)
				{
					data = GrassDataList[i];
					bNeedGrass = bAllowGrass && (data.Position - playerPos).sqrMagnitude <= sqrMaxDistance;
					if(bNeedGrass != (data.CurrentGameObject != null))
					{
						if(bNeedGrass)
						{
							cachedGameObject = ChunkManager.grassManager.GetCachedGameObject(data.ID);
							cachedGameObject.Trans.position = data.Position;
							cachedGameObject.Trans.rotation = Quaternion.Euler(data.Rotation);
							cachedGameObject.Go.SetActive(true);
							data.CurrentGameObject = cachedGameObject;
						}
						else
						{
							ChunkManager.grassManager.CacheGameObject(data.CurrentGameObject);
							data.CurrentGameObject = null;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Pairs a DynamicDecal with the grid cell of its position. isCreate stays false until
	/// ChunkManager.CreateDecal has built it.
	/// </summary>
	public class Decal
	{
		public int x, z;
		public DynamicDecal dynamicDecal;
		public bool isCreate;
		
		public Decal(int x, int z, DynamicDecal dynamicDecal)
		{
			this.x = x;
			this.z = z;
			this.dynamicDecal = dynamicDecal;
		}
	}
	
	/// <summary>
	/// Builds MeshCollider objects for one chunk mesh a batch at a time, so a large collision mesh
	/// is spread over several Process ticks.
	/// </summary>
	public class DynamicMeshCollider
	{
		public Chunk chunk;
		public Mesh mesh;
		public Transform parentTransform;

		/// <summary>
		/// Count of triangle indices already turned into colliders. It advances by the size of each
		/// batch.
		/// </summary>
		private int processedTriangle;
		
		private int[] triangles;
		private Vector3[] vertices;
		
		public DynamicMeshCollider(Chunk chunk, Mesh mesh, Transform parentTransform)
		{
			this.chunk = chunk;
			this.mesh = mesh;
			this.parentTransform = parentTransform;
			
			// Read once so every batch indexes these local arrays.
			triangles = mesh.triangles;
			vertices = mesh.vertices;
		}
		
		/// <summary>
		/// Emits one collider covering up to MaxDynamicColliderTriangles indices and returns true
		/// once every index is processed. The batch size counts indices, so 1356 is 452 triangles.
		/// A mesh with 3000 indices takes batches of 1356, 1356 and 288, and only the third call
		/// returns true. An empty index array returns true without creating anything.
		/// </summary>
		public bool GenerateCollider()
		{
			int temporaryTrianglesCount = (triangles.Length - processedTriangle > MaxDynamicColliderTriangles) ? MaxDynamicColliderTriangles : triangles.Length - processedTriangle;
			if(temporaryTrianglesCount <= 0)
				return true;
			
			int[] indices = new int[temporaryTrianglesCount];
			Vector3[] temporaryVertices = new Vector3[temporaryTrianglesCount];
			
			for(int i = 0; i < temporaryTrianglesCount; ++i)
			{
				// Vertices are unrolled so each index gets its own vertex, and the batch's index
				// list is simply 0..n-1.
				temporaryVertices[i] = vertices[triangles[processedTriangle + i]];
				indices[i] = i;
			}

			Mesh temporaryMesh = new Mesh();
			temporaryMesh.vertices = temporaryVertices;
			temporaryMesh.subMeshCount = 1;
			temporaryMesh.SetIndices(indices, MeshTopology.Triangles, 0);
			temporaryMesh.name = "CollisionMesh";
			
			// The collider object is placed under the parent of the source MeshFilter's transform,
			// making it a sibling of that transform. It goes on layer 10 like the chunk and is
			// marked static.
			GameObject gameObject = new GameObject("MeshCollider");
			gameObject.transform.parent = parentTransform.transform.parent;
			gameObject.layer = 10;
			gameObject.isStatic = true;

			MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = temporaryMesh;
			// Registered so that UnloadChunk destroys this mesh together with the chunk.
			chunk.RegisterGeneratedMesh(temporaryMesh);
			
			processedTriangle += temporaryTrianglesCount;
			
			// complete
			if(processedTriangle >= triangles.Length)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Owns the chunk array and the pending work queues, and performs loading, unloading,
	/// activation, collider and decal work either directly or one item per Process call.
	/// </summary>
	public class ChunkManager
	{
		private GridStreaming gridStreaming;
		private Transform parentTransform;
		
		public int width;
		public int height;
		
		public int playerX;
		public int playerZ;
		
		public Chunk[ , ] chunks;
		
		private float lastTimeProcess;
		
		private BetterList<Chunk> doActivateList = new BetterList<Chunk>();
		private BetterList<Chunk> doLoadList = new BetterList<Chunk>();
		
		private BetterList<Chunk> doDeactivateList = new BetterList<Chunk>();
		private BetterList<Chunk> doUnloadList = new BetterList<Chunk>();
		
		private BetterList<DynamicMeshCollider> doCreateColliderList = new BetterList<DynamicMeshCollider>();
		private BetterList<Decal> doCreateDecalList = new BetterList<Decal>();
		
		/// <summary>
		/// Reference counts of shared meshes across all loaded chunks, so an asset used by several
		/// chunks is unloaded only when the last of them unloads.
		/// </summary>
		private Dictionary<Mesh, int> meshesMap = new Dictionary<Mesh, int>();
		
		public ChunkManager(GridStreaming gridStreaming, int width, int height, Transform parentTransform, string gridDataPath)
		{
			this.gridStreaming = gridStreaming;
			this.width = width;
			this.height = height;
			this.parentTransform = parentTransform;
			
			string prefabsPath = gridDataPath + "Prefabs/";
			
			chunks = new Chunk[ width, height ];
			
			// Grass data is loaded only in second-map mode; otherwise every chunk's GrassDataList
			// stays null.
			bool isSecondMap = GlobalPlayerData.S.IsSecondMapMode();
			GridStreamingGrassData gridGrassData = null;
			if(isSecondMap)
			{
				grassManager = GrassManager.S;
				gridGrassData = grassManager.LoadGridGrassData(gridDataPath);
			}
			
			for(int i = 0; i < width; ++i)
			{
				for(int j = 0; j < height; ++j)
				{
					// Paths use two-digit indices, so cell (3, 12) becomes
					// <gridDataPath>Prefabs/chunk_03_12.
					string prefabName = prefabsPath + "chunk_" + i.ToString("00") + "_" + j.ToString("00");
					Chunk chunk = new Chunk(i, j, prefabName);
					if(isSecondMap && gridGrassData != null)
					{
						gridGrassData.GetGrassData(i, j, ref chunk.GrassDataList);
					}
					chunks[ i, j ] = chunk;
				}
			}
		}

		/// <summary>
		/// Set by the constructor in second-map mode and read by Chunk.ConfigureGrass.
		/// </summary>
		public static GrassManager grassManager = null;
		
		#region sorting comparers
		
		/// <summary>
		/// Orders chunks nearest-first by squared cell distance from (playerX, playerZ). For
		/// example, with the player at (10, 10), chunk (12, 10) scores 4 and comes before (10, 13),
		/// which scores 9.
		/// </summary>
		private int SortByDistanceMinComparer(Chunk c1, Chunk c2)
		{
			int d1 = (playerX - c1.x) * (playerX - c1.x) + (playerZ - c1.z) * (playerZ - c1.z);
			int d2 = (playerX - c2.x) * (playerX - c2.x) + (playerZ - c2.z) * (playerZ - c2.z);
			return d1.CompareTo(d2);
		}
		
		/// <summary>
		/// Uses the same distance with the operands swapped, giving farthest-first order.
		/// </summary>
		private int SortByDistanceMaxComparer(Chunk c1, Chunk c2)
		{
			int d1 = (playerX - c1.x) * (playerX - c1.x) + (playerZ - c1.z) * (playerZ - c1.z);
			int d2 = (playerX - c2.x) * (playerX - c2.x) + (playerZ - c2.z) * (playerZ - c2.z);
			return d2.CompareTo(d1);
		}
		
		#endregion
		
		/// <summary>
		/// Builds the decal once and drops it from the creation queue. A decal already marked as
		/// created is left as it is.
		/// </summary>
		public void CreateDecal(Decal decal)
		{
			if(!decal.isCreate)
			{
				decal.dynamicDecal.CreateDecal();
				
				decal.isCreate = true;
				doCreateDecalList.Remove(decal);
			}
		}
		
		/// <summary>
		/// Collects renderers from the 2x2 block of chunks at x-1..x and z-1..z, because the loops
		/// stop before +1, including inactive children of loaded chunks. Only renderers whose layer
		/// is in affectedLayers and whose bounds intersect the decal bounds are kept. The decal is
		/// then queued and built later by Process.
		/// </summary>
		public void LazyCreateDecal(Decal decal)
		{
			decal.dynamicDecal.CalculateBounds();
		
			List<GameObject> objects = new List<GameObject>();
			
			for(int x = -1; x < 1; ++x)
			{
				for(int z = -1; z < 1; ++z)
				{
					int _x = decal.x + x;
					int _z = decal.z + z;
					
					if(_x < 0 || _x >= width || _z < 0 || _z >= height)
						continue;
					
					if(chunks[ _x, _z ].gameObject == null)
						continue;
					
					MeshRenderer[] renderers = chunks[ _x, _z ].gameObject.GetComponentsInChildren<MeshRenderer>(true);
					foreach(MeshRenderer renderer in renderers)
					{
						GameObject gameObject = renderer.gameObject;
						if((1 << gameObject.layer & decal.dynamicDecal.affectedLayers.value) > 0 && decal.dynamicDecal.bounds.Intersects(renderer.bounds))
						{
							objects.Add(gameObject);
						}
					}
				}
			}
			
			decal.dynamicDecal.SetAffectedObjects(objects);
			
			doCreateDecalList.Add(decal);
		}
		
		/// <summary>
		/// Drains the collider queue at once, running each DynamicMeshCollider to completion.
		/// LoadChunksNearPoint uses this so the spawn area has collision before play.
		/// </summary>
		public void CreateAllCollider()
		{
			while(doCreateColliderList.size > 0)
			{
				while(!doCreateColliderList[0].GenerateCollider()) {}
				doCreateColliderList.RemoveAt(0);
			}
		}
		
		#region chunk loading
		
		/// <summary>
		/// Loads a NOT_LOADED chunk either synchronously through Resources.Load or, when
		/// AllowAsyncLoading is set, by marking it LOADING and starting LoadChunkRoutine on the
		/// GridStreaming instance, which finishes later. A chunk already past NOT_LOADED skips
		/// loading and only runs completeChunkLoading.
		/// </summary>
		public void LoadChunk(Chunk chunk, bool bRemoveFromList = true)
		{
			if(chunk.LoadingState == Chunk.LoadingStates.NOT_LOADED)
			{
				GameObject go = null;
				if(GridStreaming.AllowAsyncLoading)
				{
					chunk.LoadingState = Chunk.LoadingStates.LOADING;
					GridStreaming._S.StartCoroutine(LoadChunkRoutine(chunk, bRemoveFromList));
					return;
				}
				else
				{
					go = Resources.Load<GameObject>(chunk.prefabName);
					onChunkLoaded(chunk, go);
				}
			}
			completeChunkLoading(chunk, bRemoveFromList);
		}

		/// <summary>
		/// Waits for the asynchronous request, then runs the same two completion steps as the
		/// synchronous path.
		/// </summary>
		private IEnumerator LoadChunkRoutine(Chunk chunk, bool bRemoveFromList)
		{
			ResourceRequest request = Resources.LoadAsync(chunk.prefabName, typeof(GameObject));
			yield return request;
			onChunkLoaded(chunk, (GameObject)request.asset);
			completeChunkLoading(chunk, bRemoveFromList);
		}
		
		/// <summary>
		/// Instantiates the prefab under the streaming transform, static and on layer 10, registers
		/// each non-null shared mesh, and queues a collider build for every MeshFilter whose name
		/// contains COLLIDER. The instance starts inactive. A missing prefab leaves the chunk
		/// without a gameObject, but loading still completes.
		/// </summary>
		private void onChunkLoaded(Chunk chunk, GameObject go)
		{
			if(go != null)
			{
				chunk.gameObject = (GameObject)Object.Instantiate(go);
				chunk.gameObject.transform.parent = parentTransform;
				chunk.gameObject.isStatic = true;
				chunk.gameObject.layer = 10;
				
				MeshFilter[] meshFilters = chunk.gameObject.GetComponentsInChildren<MeshFilter>(true);
				for(int i = 0; i < meshFilters.Length; ++i)
				{
					MeshFilter meshFilter = meshFilters[i];

					Mesh mesh = meshFilter.sharedMesh;
					
					if(mesh == null)
						continue;
					
					chunk.MeshesList.Add(mesh);
					registerLoadedMesh(mesh);
					
					if(meshFilters[i].name.Contains("COLLIDER"))
					{
						doCreateColliderList.Add(new DynamicMeshCollider(chunk, mesh, meshFilter.transform));
					}
				}
				
				chunk.gameObject.SetActive(false);
			}
			// A newly loaded tile counts as hidden and its object is inactive. Activation
			// happens through SetActiveChunk.
			chunk.isActive = false;
			doDeactivateList.Remove(chunk);
		}
		
		/// <summary>
		/// Marks the chunk LOADED, optionally drops it from the load queue, and when a loading
		/// screen exists advances it by one per chunk.
		/// </summary>
		private void completeChunkLoading(Chunk chunk, bool bRemoveFromList)
		{
			chunk.LoadingState = Chunk.LoadingStates.LOADED;
			if(bRemoveFromList)
				doLoadList.Remove(chunk);

			if(LoadingScreenController.HasInstance())
				LoadingScreenController.Instance.Percent += 1;
		}
		
		public Chunk GetChunk(int x, int z)
		{
			return chunks[ x, z ];
		}
		
		public void LoadChunk(int x, int z)
		{
			LoadChunk(chunks[ x, z ], true);
		}
		
		/// <summary>
		/// Bounds are inclusive and are not clamped here; callers pass ranges already clamped to
		/// the grid.
		/// </summary>
		public void LoadChunk(int xMin, int zMin, int xMax, int zMax)
		{
			for(int i = xMin; i <= xMax; ++i)
			{
				for(int j = zMin; j <= zMax; ++j)
				{
					LoadChunk(i, j);
				}
			}
		}
		
		/// <summary>
		/// Releases shared meshes through the reference count, destroys generated collision meshes,
		/// destroys the instance only when LOADED, and returns the chunk to NOT_LOADED and
		/// inactive. bRemoveFromList is false when the caller removes the chunk from doUnloadList
		/// itself.
		/// </summary>
		public void UnloadChunk(Chunk chunk, bool bRemoveFromList = true)
		{
			for(int i = 0; i < chunk.MeshesList.size; ++i)
			{
				unloadMesh(chunk.MeshesList.buffer[i]);
			}
			chunk.MeshesList.Clear();
			
			for(int i = 0; i < chunk.GeneratedMeshesList.Count; ++i)
			{
				Object.Destroy(chunk.GeneratedMeshesList[i]);
			}
			chunk.GeneratedMeshesList.Clear();
			
			if(chunk.LoadingState == Chunk.LoadingStates.LOADED)
				Object.Destroy(chunk.gameObject);
			
			chunk.LoadingState = Chunk.LoadingStates.NOT_LOADED;
			if(bRemoveFromList)
				doUnloadList.Remove(chunk);
			
			chunk.isActive = false;
			doDeactivateList.Remove(chunk);
		}
		
		public void UnloadChunk(int x, int z)
		{
			UnloadChunk(chunks[ x, z ], true);
		}
		
		#endregion
		
		/// <summary>
		/// Adds or removes this chunk's share of ActivatedNeighbours for each in-grid cell in its
		/// 3x3 block. A cell is spawned when its count reaches nine and unspawned when the count
		/// falls below nine while the cell itself is inactive, so an active cell keeps its spawn.
		/// Because SetActiveChunk sets isActive before calling this, a chunk being deactivated can
		/// unspawn itself.
		/// </summary>
		public void ProcessChange(MasterSpawner masterSpawner, Chunk chunk, bool add)
		{
			for(int x = -1; x <= 1; ++x)
			{
				for(int z = -1; z <= 1; ++z)
				{
					int _x = chunk.x + x;
					int _z = chunk.z + z;
					
					if(_x < 0 || _x >= width || _z < 0 || _z >= height)
						continue;
					
					Chunk _chunk = chunks[ _x, _z ];
					if(add)
						_chunk.ActivatedNeighbours++;
					else
						_chunk.ActivatedNeighbours--;
					
					if(add && _chunk.ActivatedNeighbours >= 9 && !_chunk.isSpawned)
					{
						_chunk.isSpawned = true;
						masterSpawner.LoadChunk(_x, _z);
					}
					else if(!add && _chunk.ActivatedNeighbours < 9 && !_chunk.isActive && _chunk.isSpawned)
					{
						_chunk.isSpawned = false;
						masterSpawner.UnloadChunk(_x, _z);
					}
				}
			}
		}
		
		/// <summary>
		/// Applies activation at once: a NOT_LOADED chunk being activated is loaded first, then the
		/// instance is set. The flags choose which queues drop the chunk, since Process removes the
		/// head of the queue it is walking. Every call feeds ProcessChange, so the neighbour counts
		/// rely on each chunk being switched on and off in alternation.
		/// </summary>
		public void SetActiveChunk(MasterSpawner masterSpawner, Chunk chunk, bool value, bool bRemoveActivated = true, bool bRemoveDeactivated = true)
		{
			if(chunk.LoadingState == Chunk.LoadingStates.NOT_LOADED && value)
			{
				LoadChunk(chunk, true);
			}
			
			if(chunk.gameObject != null)
				SetActive(chunk.gameObject, value);
			
			chunk.isActive = value;
				
			if(bRemoveActivated)
				doActivateList.Remove(chunk);
			
			if(bRemoveDeactivated)
				doDeactivateList.Remove(chunk);
			
			ProcessChange(masterSpawner, chunk, value);
		}
		
		public void SetActiveChunk(MasterSpawner masterSpawner, int x, int z, bool value)
		{
			SetActiveChunk(masterSpawner, chunks[ x, z ], value, true, true);
		}
		
		public void SetActiveChunk(MasterSpawner masterSpawner, int xMin, int zMin, int xMax, int zMax, bool value)
		{
			for(int i = xMin; i <= xMax; ++i)
			{
				for(int j = zMin; j <= zMax; ++j)
				{
					SetActiveChunk(masterSpawner, i, j, value);
				}
			}
		}
		
		/// <summary>
		/// Queues a NOT_LOADED chunk for loading and cancels any pending unload of it. Chunks that
		/// are loading or loaded are ignored.
		/// </summary>
		public void LazyLoadChunk(Chunk chunk)
		{
			if(chunk.LoadingState != Chunk.LoadingStates.NOT_LOADED)
				return;
			
			doLoadList.Add(chunk);
			
			doUnloadList.Remove(chunk);
		}

		public void LazyLoadChunk(int x, int z)
		{
			LazyLoadChunk(chunks[ x, z ]);
		}
		
		/// <summary>
		/// Queues a LOADED chunk for unloading and cancels any pending load. Chunks in other states
		/// are ignored.
		/// </summary>
		public void LazyUnloadChunk(Chunk chunk)
		{
			if(chunk.LoadingState != Chunk.LoadingStates.LOADED)
				return;
			
			doUnloadList.Add(chunk);
			
			doLoadList.Remove(chunk);
		}
		
		public void LazyUnloadChunk(int x, int z)
		{
			LazyUnloadChunk(chunks[ x, z ]);
		}
		
		/// <summary>
		/// Queues a change only when it differs from isActive, and cancels the opposite pending
		/// change.
		/// </summary>
		public void LazySetActiveChunk(Chunk chunk, bool value)
		{
			if(value)
			{
				if(chunk.isActive)
					return;
				
				doActivateList.Add(chunk);
				
				doDeactivateList.Remove(chunk);
			}
			else
			{
				if(!chunk.isActive)
					return;
				
				doDeactivateList.Add(chunk);
				
				doActivateList.Remove(chunk);
			}
		}
		
		public void LazySetActiveChunk(int x, int z, bool value)
		{
			LazySetActiveChunk(chunks[ x, z ], value);
		}
		
		public void LazySetActiveChunk(int xMin, int zMin, int xMax, int zMax, bool value)
		{
			for(int i = xMin; i <= xMax; ++i)
			{
				for(int j = zMin; j <= zMax; ++j)
				{
					LazySetActiveChunk(i, j, value);
				}
			}
		}
		
		/// <summary>
		/// Empties the four chunk queues; the collider and decal queues are kept.
		/// </summary>
		public void Clear()
		{
			doActivateList.Clear();
			doDeactivateList.Clear();
			
			doLoadList.Clear();
			doUnloadList.Clear();
		}
		
		/// <summary>
		/// Activation and loading run nearest-first, while deactivation and unloading run
		/// farthest-first. playerX and playerZ must be set before calling this.
		/// </summary>
		public void Sort()
		{
			doActivateList.Sort(SortByDistanceMinComparer);
			doDeactivateList.Sort(SortByDistanceMaxComparer);
			
			doLoadList.Sort(SortByDistanceMinComparer);
			doUnloadList.Sort(SortByDistanceMaxComparer);
		}
		
		/// <summary>
		/// Performs at most one unit of work per 0.1 seconds of real time, in priority order: a
		/// collider batch, an activation, a decal, a deactivation, a load, then an unload. A
		/// collider backlog therefore holds back everything else.
		/// </summary>
		public void Process()
		{
			if(Time.realtimeSinceStartup - lastTimeProcess < 0.1f)
				return;
			
			lastTimeProcess = Time.realtimeSinceStartup;
			
			if(doCreateColliderList.size > 0)
			{
				if(doCreateColliderList[0].GenerateCollider())
					doCreateColliderList.RemoveAt(0);

				return;
			}
			
			Chunk chunk;
			MasterSpawner masterSpawner = MasterSpawner.S;
			
			if(doActivateList.size > 0)
			{
				chunk = doActivateList[0];

				// Activating an unloaded chunk first triggers the load and keeps the chunk at the
				// head of the queue, so the activation itself happens on a later tick.
				if(chunk.LoadingState == Chunk.LoadingStates.NOT_LOADED)
				{
					LoadChunk(chunk);
					return;
				}
				
				// bRemoveActivated is false because RemoveAt(0) below removes the head entry
				// directly.
				SetActiveChunk(masterSpawner, chunk, true, false, true);
				
				doActivateList.RemoveAt(0);
				
				doUnloadList.Remove(chunk);
				doDeactivateList.Remove(chunk);
				
				return;
			}
			
			if(doCreateDecalList.size > 0)
			{
				Decal decal = doCreateDecalList[0];
				CreateDecal(decal);
				return;
			}
			
			if(doDeactivateList.size > 0)
			{
				chunk = doDeactivateList[0];
				SetActiveChunk(masterSpawner, chunk, false, true, false);
				doDeactivateList.RemoveAt(0);
				return;
			}
			
			if(doLoadList.size > 0)
			{
				chunk = doLoadList[0];
				LoadChunk(chunk, false);
				doLoadList.RemoveAt(0);
				return;
			}
			
			if(doUnloadList.size > 0)
			{
				chunk = doUnloadList[0];
				UnloadChunk(chunk, false);
				doUnloadList.RemoveAt(0);
				return;
			}
		}
		
		/// <summary>
		/// Unloads every queued chunk immediately instead of one per tick.
		/// </summary>
		public void ForceUnusedChunksUnload()
		{
			for(int i = 0; i < doUnloadList.size; ++i)
			{
				UnloadChunk(doUnloadList[i], false);
			}
			doUnloadList.Clear();
		}
		
		/// <summary>
		/// Activating recurses into every descendant so that inactive children are switched on too.
		/// Deactivating only the root already hides the whole hierarchy.
		/// </summary>
		public void SetActive(GameObject gameObject, bool value)
		{
			gameObject.SetActive(value);
			if(value)
			{
				for(int i = 0; i < gameObject.transform.childCount; ++i)
				{
					SetActive(gameObject.transform.GetChild(i).gameObject, value);
				}
			}
		}
		
		#region mesh cache registry

		/// <summary>
		/// Counts one more reference to a shared mesh, starting at 1 the first time it is seen.
		/// </summary>
		private void registerLoadedMesh(Mesh mesh)
		{
			if(mesh == null)
				return;
			
			if(meshesMap.ContainsKey(mesh))
			{
				meshesMap[mesh]++;
			}
			else
			{
				meshesMap.Add(mesh, 1);
			}
		}
		
		/// <summary>
		/// Drops one reference; at zero the entry is removed and the asset is released with
		/// Resources.UnloadAsset. For a mesh used by two chunks, the first unload leaves a count of
		/// 1 and the second releases the asset. An unregistered mesh only logs a warning.
		/// </summary>
		private void unloadMesh(Mesh mesh)
		{
			if(mesh == null)
				return;
			
			int response = 0;
			if(meshesMap.TryGetValue(mesh, out response))
			{
				response--;
				if(response > 0)
				{
					meshesMap[mesh] = response;
				}
				else
				{
					meshesMap.Remove(mesh);
					Resources.UnloadAsset(mesh);
				}
			}
			else
			{
				Debug.LogWarning("Grid failure - failed to remove mesh " + mesh + " reference, because it was not registered!");
			}
		}
		#endregion
	}
	#endregion
	
	/// <summary>
	/// When true, chunks load through Resources.LoadAsync in a coroutine instead of the blocking
	/// Resources.Load.
	/// </summary>
	public static bool AllowAsyncLoading = false;
	
	private static GridStreaming _S;
	/// <summary>
	/// The instance is set in Awake. If it is still null, the getter searches the scene once, and
	/// neverLoaded prevents further searches until Reset.
	/// </summary>
	public static GridStreaming S
	{
		get
		{
			if(_S == null && neverLoaded)
			{
				_S = GameObject.FindObjectOfType<GridStreaming>();
				neverLoaded = false;
			}
			return _S;
		}
	}
	
	/// <summary>
	/// Reads the field directly, so unlike S it never triggers a scene search.
	/// </summary>
	public static bool IsInitialied
	{
		get
		{
			return _S != null;
		}
	}
	
	public string sceneName = string.Empty;
	public float visibilityRadius = 100.0f;
	public int width = 64;
	public int height = 48;
	
	public bool showGrid = false;
	/// <summary>
	/// World bounds of the grid; cell coordinates are measured from bounds.min.
	/// </summary>
	[HideInInspector, SerializeField]
	public Bounds bounds;
	/// <summary>
	/// Cells per world unit on x, with y holding the z factor. A cell index is floor((world -
	/// bounds.min) * factor); for example, bounds.min.x = -500 and a factor of 0.0625 put x = 20 in
	/// cell floor(32.5) = 32.
	/// </summary>
	[HideInInspector, SerializeField]
	private Vector2 scaleFactor;
	
	private Transform playerTransform;
	
	/// <summary>
	/// Two object sets used alternately by Process, one for the current active range and one for
	/// the previous range. isOne picks which is which.
	/// </summary>
	private Hashtable gameObjectsOne;
	private Hashtable gameObjectsTwo;
	private bool bSecondMap;
	
	private ChunkManager chunkManager;
	
	/// <summary>
	/// Per-cell lists of registered objects, flattened with index x + z * width.
	/// </summary>
	[HideInInspector, SerializeField]
	public List<GridData> Data = new List<GridData>();
	
	private bool isOne = true;
	
	/// <summary>
	/// Active cell range from the last rebuild. -1 means there is none yet, which makes Process
	/// scan the whole grid.
	/// </summary>
	private int xMinActiveChunkLast = -1;
	private int xMaxActiveChunkLast = -1;
	private int zMinActiveChunkLast = -1;
	private int zMaxActiveChunkLast = -1;
	
	/// <summary>
	/// The same values for the grass range; deactivateGrass resets them to -1.
	/// </summary>
	private int xGrassMinActiveChunkLast = -1;
	private int xGrassMaxActiveChunkLast = -1;
	private int zGrassMinActiveChunkLast = -1;
	private int zGrassMaxActiveChunkLast = -1;
	
	private BetterList<Chunk> tempChunksList = new BetterList<Chunk>();
	
	public bool useDecal = true;

    public static int MaxDynamicColliderTriangles = 1356;
	
	/// <summary>
	/// Only false is acted on, returning all grass to the pool. Grass comes back through Process,
	/// which reads visibility from the player settings.
	/// </summary>
	public bool IsSecondMapGrassVisible
	{
		set
		{
			if(!value)
			{
				deactivateGrass();
			}
		}
	}
	
	/// <summary>
	/// A radius of zero returns all grass; other radii take effect through Process.
	/// </summary>
	public void OnSecondMapGrassVisibilityDistanceChanged(int newRadius)
	{
		if(newRadius == 0)
		{
			deactivateGrass();
		}
	}

	/// <summary>
	/// Makes every chunk release its grass and resets the recorded grass range, so the next grass
	/// pass scans the whole grid.
	/// </summary>
	private void deactivateGrass()
	{
		for(int i = 0; i < width; ++i)
		{
			for(int j = 0; j < height; ++j)
			{
				GridStreaming.Chunk chunk = chunkManager.chunks[i, j];
				chunk.ConfigureGrass(false, Vector3.zero, 0.0f);
			}
		}
		
		xGrassMinActiveChunkLast = -1;
		xGrassMaxActiveChunkLast = -1;
		zGrassMinActiveChunkLast = -1;
		zGrassMaxActiveChunkLast = -1;
	}
	
	/// <summary>
	/// Sets castShadows on every renderer, inactive ones included, of the chunks loaded at the
	/// time. Chunks loaded later keep their prefab setting.
	/// </summary>
	public bool AreShadowsEnabled
	{
		set {
			
			for(int x = 0; x < width; ++x)
			{
				for(int z = 0; z < height; ++z)
				{
					Chunk chunk = this.chunkManager.GetChunk(x, z);
					
					if(chunk.gameObject == null)
					{
						continue;
					}
					
					MeshRenderer[] renderers = chunk.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		
					foreach(MeshRenderer renderer in renderers)
					{
						if(renderer!=null){
							renderer.castShadows = value;
						}
					}	
				}
			}
		}
	}
	
	void Start()
	{
		playerTransform = FPSPlayer.Instance.CachedTransform;
		
		MasterSpawner.S.StartMe();
		
		// Data is rebuilt as width * height empty cells, replacing any serialized contents.
		Data = new List<GridData>();
		for(int i = 0; i < width * height; ++i)
		{
			Data.Add(new GridData());
			Data[i].ObjectsList = new List<GameObject>();
		}
					
		gameObjectsOne = new Hashtable();
		gameObjectsTwo = new Hashtable();
		
		bSecondMap = GlobalPlayerData.S.IsSecondMapMode();

		// Chunk prefabs are read from Resources under Location/<sceneName>/.
		string chunkPath = "Location/" + sceneName + "/";
		chunkManager = new ChunkManager(this, width, height, this.transform, chunkPath);
		
		// player spawning
		int AllPlayerSpawnZones;
		// Ensures this level has an entry in the spawn-zone index table, starting at -1.
		bool alreadyExist = GameClient.player.PlayerData.PlayerSpawnZoneIndexes.TryGetValue(Application.loadedLevelName, out AllPlayerSpawnZones);
		if(alreadyExist == false)
		{
			GameClient.player.PlayerData.PlayerSpawnZoneIndexes.Add(Application.loadedLevelName,-1);
		}
		
		int index = 0;
		PlayerSpawnZoneServer spawnZone = null;
		
		// A saved position is restored together with its look angles. Otherwise a random spawn
		// zone is chosen and HasSavedPosition is set to true.
		if(GameClient.player.PlayerData.HasSavedPosition)
		{
			FPSPlayer.Instance.TeleportToPosition(GameClient.player.PlayerData.SavedPosition);
			SmoothMouseLook mouseLook = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
			mouseLook.rotationX = GameClient.player.PlayerData.SavedRotation.x;
			mouseLook.rotationY = GameClient.player.PlayerData.SavedRotation.y;
		}
		else
		{
			spawnZone = MasterSpawner.S.GetRandomPlayerSpawnZone(out index, AllPlayerSpawnZones);
			GameClient.player.PlayerData.HasSavedPosition = true;
		}
		
		// loading chunks for spawn
		if(spawnZone != null)
		{
			GameClient.player.PlayerData.PlayerSpawnZoneIndexes[Application.loadedLevelName] = index;
			
			// The spawn area is loaded before SpawnPlayer runs, so chunks and colliders exist
			// where the player is placed.
			LoadChunksNearPoint(spawnZone.position);
			MasterSpawner.S.SpawnPlayer(spawnZone);
			
			FPSPlayer.Instance.LastKnownPosition = playerTransform.position;
		}
		else
		{
			LoadChunksNearPoint(playerTransform.position);
		}
	}
	
	/// <summary>
	/// Loads, builds all colliders for, and activates every chunk in the square of half-size
	/// visibilityRadius around pos, without using the lazy queues. For example, with
	/// visibilityRadius 100, bounds.min.x 0, a factor of 0.01 and pos.x 250, x runs from floor(1.5)
	/// = 1 to floor(3.5) = 3.
	/// </summary>
	public void LoadChunksNearPoint(Vector3 pos)
	{
		int xMin = Mathf.FloorToInt((pos.x - visibilityRadius - bounds.min.x) * scaleFactor.x);
		if(xMin < 0)
			xMin = 0;
		int xMax = Mathf.FloorToInt((pos.x + visibilityRadius - bounds.min.x) * scaleFactor.x);
		if(xMax >= width)
			xMax = width - 1;

		int zMin = Mathf.FloorToInt((pos.z - visibilityRadius - bounds.min.z) * scaleFactor.y);
		if(zMin < 0)
			zMin = 0;
		int zMax = Mathf.FloorToInt((pos.z + visibilityRadius - bounds.min.z) * scaleFactor.y);
		if(zMax >= height)
			zMax = height - 1;

		((ChunkManager)chunkManager).LoadChunk(xMin, zMin, xMax, zMax);
		((ChunkManager)chunkManager).CreateAllCollider();
		((ChunkManager)chunkManager).SetActiveChunk(MasterSpawner.S, xMin, zMin, xMax, zMax, true);
	}
	
	/// <summary>
	/// Returns the cell containing pos, clamped so positions outside bounds map to the nearest edge
	/// cell.
	/// </summary>
	public void GetPosition(Vector3 pos, out int x, out int z)
	{
		x = Mathf.FloorToInt((pos.x - bounds.min.x) * scaleFactor.x);
		z = Mathf.FloorToInt((pos.z - bounds.min.z) * scaleFactor.y);
		
		if(x < 0)
			x = 0;
		if(z < 0)
			z = 0;

		if(x >= width)
			x = width - 1;
		if(z >= height)
			z = height - 1;
	}

	public void ForceUnusedChunksUnload()
	{
		((ChunkManager)chunkManager).ForceUnusedChunksUnload();
	}

	/// <summary>
	/// Claims the singleton and takes the visibility radius from the player settings, overriding
	/// the inspector value.
	/// </summary>
	void Awake ()
	{
		_S = this;
		neverLoaded = false;

		visibilityRadius = GlobalPlayerData.S.Settings.VisibilityDistance;
	}
	
	void Update ()
	{
		Process();
	}
	
	/// <summary>
	/// True while S may still search the scene for an instance.
	/// </summary>
	private static bool neverLoaded = true;
	public static void Reset()
	{
		neverLoaded = true;
		_S = null;
	}

	/// <summary>
	/// Clears the singleton so that a later S access can search again, and resets the grass pool in
	/// second-map mode.
	/// </summary>
	void OnDestroy()
	{
		Reset();
		
		if(GlobalPlayerData.S.IsSecondMapMode())
		{
			GrassManager.S.Reset();
		}
	}
	
	/// <summary>
	/// Decals are registered as grid objects so they follow the active range, and building them is
	/// deferred to ChunkManager's queue.
	/// </summary>
	public void RegisterDecals(DynamicDecal decal)
	{
		if(!useDecal)
			return;
		
		RegisterGridObject(decal.gameObject, decal.bounds);
		
		int x, z;
		GetPosition(decal.gameObject.transform.position, out x, out z);
		chunkManager.LazyCreateDecal(new Decal(x, z, decal));
	}
	
	/// <summary>
	/// Adds the object to every cell its bounds overlap, clamped to the grid. For example, with
	/// bounds.min.x 0 and a factor of 0.05, an object spanning x = 10 to 40 lands in cells
	/// floor(0.5) = 0 through floor(2.0) = 2, appearing in each list.
	/// </summary>
	public void RegisterGridObject(GameObject gameObject, Bounds bounds)
	{
		int xMin = Mathf.FloorToInt((bounds.min - this.bounds.min).x * scaleFactor.x);
		if(xMin < 0)
			xMin = 0;
		int xMax = Mathf.FloorToInt((bounds.max - this.bounds.min).x * scaleFactor.x);
		if(xMax >= width)
			xMax = width - 1;
		
		int zMin = Mathf.FloorToInt((bounds.min - this.bounds.min).z * scaleFactor.y);
		if(zMin < 0)
			zMin = 0;
		int zMax = Mathf.FloorToInt((bounds.max - this.bounds.min).z * scaleFactor.y);
		if(zMax >= height)
			zMax = height - 1;
			
		for(int x = xMin; x <= xMax; x++)
		{
			for(int z = zMin; z <= zMax; z++)
			{
				GridData data = Data[x + z * width];
				if(data.ObjectsList == null)
					data.ObjectsList = new List<GameObject>();
				data.ObjectsList.Add(gameObject);
			}
		}
		
	}
	
	/// <summary>
	/// Gathers the objects of an inclusive cell range into objects, keyed by the object itself, so
	/// one listed in several cells appears once.
	/// </summary>
	void ObjectsInGrid(int xMinChunk, int zMinChunk, int xMaxChunk, int zMaxChunk, Hashtable objects)
	{
		for(int i = xMinChunk; i <= xMaxChunk; i++)
		{
			for(int j = zMinChunk; j <= zMaxChunk; j++)
			{
				GridData data = Data[i + j * width];
				for(int t = 0; t < data.ObjectsList.Count; t++)
				{
					GameObject go = data.ObjectsList[t];
					
					if(!objects.ContainsKey(go))
						objects.Add(go, go);
				}
			}
		}
	}
	
	/// <summary>
	/// The active range is the set of cells within visibilityRadius of the player on each axis.
	/// Only when it changes are the chunk queues rebuilt and grid objects toggled; when it is
	/// unchanged, ChunkManager.Process advances the queues instead. In second-map mode, grass is
	/// reconciled every frame.
	/// </summary>
	void Process()
	{
		Vector3 pos = playerTransform.position;
		Vector3 min = bounds.min;
		
		int xMin = Mathf.FloorToInt((pos.x - visibilityRadius - min.x) * scaleFactor.x);
		if(xMin < 0)
			xMin = 0;
		int xMax = Mathf.FloorToInt((pos.x + visibilityRadius - min.x) * scaleFactor.x);
		if(xMax >= width)
			xMax = width - 1;
		
		int zMin = Mathf.FloorToInt((pos.z - visibilityRadius - min.z) * scaleFactor.y);
		if(zMin < 0)
			zMin = 0;
		int zMax = Mathf.FloorToInt((pos.z + visibilityRadius - min.z) * scaleFactor.y);
		if(zMax >= height)
			zMax = height - 1;
		
		Chunk chunk;
		bool value = false;
		int i = 0;
		int j = 0;
		
		if(xMin != xMinActiveChunkLast || xMax != xMaxActiveChunkLast || zMin != zMinActiveChunkLast || zMax != zMaxActiveChunkLast)
		{
			// This is the range grown by one cell on each side and clamped. Chunks in this ring
			// stay loaded but inactive, and chunks beyond it are unloaded.
			int _xMin = xMin - 1;
			if(_xMin < 0)
				_xMin = 0;
			int _xMax = xMax + 1;
			if(_xMax >= width)
				_xMax = width - 1;
			
			int _zMin = zMin - 1;
			if(_zMin < 0)
				_zMin = 0;
			int _zMax = zMax + 1;
			if(_zMax >= height)
				_zMax = height - 1;
			
			// lazy load and activate chunks
			int xMinLazy = 0;
			int xMaxLazy = width;
			int zMinLazy = 0;
			int zMaxLazy = height;
			
			// After the first pass, the scan covers the union of the new ring and the previous
			// ring, with exclusive upper ends (hence +1 and +2), so chunks that just left the old
			// ring get queued for unloading. For example, a previous range of 5..8 and a new range
			// of 6..9 scan cells 4..10.
			if(xMinActiveChunkLast != -1)
			{
				xMinLazy = _xMin;
				if(xMinActiveChunkLast - 1 < xMinLazy)
					xMinLazy = xMinActiveChunkLast - 1;
				if(xMinLazy < 0)
					xMinLazy = 0;
				
				xMaxLazy = _xMax + 1;
				if(xMaxActiveChunkLast + 2 > xMaxLazy)
					xMaxLazy = xMaxActiveChunkLast + 2;
				if(xMaxLazy > width)
					xMaxLazy = width;
				
				zMinLazy = _zMin;
				if(zMinActiveChunkLast - 1 < zMinLazy)
					zMinLazy = zMinActiveChunkLast - 1;
				if(zMinLazy < 0)
					zMinLazy = 0;
				
				zMaxLazy = _zMax + 1;
				if(zMaxActiveChunkLast + 2 > zMaxLazy)
					zMaxLazy = zMaxActiveChunkLast + 2;
				if(zMaxLazy > height)
					zMaxLazy = height;
			}
			
			// Pending work from the previous range is discarded before the queues are refilled.
			chunkManager.Clear();
			for(i = xMinLazy; i < xMaxLazy; ++i)
			{
				value = i >= xMin && i <= xMax;
				for(j = zMinLazy; j < zMaxLazy; ++j)
				{
					chunk = chunkManager.chunks[i, j];
					
					// Inside the active range, a chunk is queued for activation. In the ring it is
					// queued for deactivation and loading, and further out for deactivation and
					// unloading.
					if(value && j >= zMin && j <= zMax)
					{
						chunkManager.LazySetActiveChunk(chunk, true);
					}
					else
					{
						chunkManager.LazySetActiveChunk(chunk, false);
						if(i >= _xMin && i <= _xMax && j >= _zMin && j <= _zMax)
						{
							chunkManager.LazyLoadChunk(chunk);
						}
						else
						{
							chunkManager.LazyUnloadChunk(chunk);
						}
					}
				}
			}
			
			int _x, _z;
			GetPosition(pos, out _x, out _z);
			chunkManager.playerX = _x;
			chunkManager.playerZ = _z;
			// Sorting needs the player's cell, which is set just above.
			chunkManager.Sort();
			
			Hashtable oldObjects;
			Hashtable newObjects;
			// The sets swap roles on each rebuild, so the previous range's objects stay in
			// oldObjects while newObjects is refilled.
			if(isOne)
			{
				oldObjects = gameObjectsTwo;
				newObjects = gameObjectsOne;
			}
			else
			{
				oldObjects = gameObjectsOne;
				newObjects = gameObjectsTwo;
			}
			
			isOne = !isOne;
			
			newObjects.Clear();
			
			ObjectsInGrid(xMin, zMin, xMax, zMax, newObjects);
			
			HashSet<GameObject> triggableObjects = MasterSpawner.S.AllTriggerableObjects;
			// Objects newly in range are enabled unless MasterSpawner lists them as triggerable.
			// Objects that left the range are disabled below.
			foreach(GameObject go in newObjects.Values)
			{
				if(	!oldObjects.ContainsKey(go) 
					&& !triggableObjects.Contains(go) )
				{
					go.SetActive(true);
				}
			}
			
			foreach(GameObject go in oldObjects.Values)
			{
				if(!newObjects.ContainsKey(go))
				{
					go.SetActive(false);
				}
			}
			
			xMinActiveChunkLast = xMin;
			xMaxActiveChunkLast = xMax;
			zMinActiveChunkLast = zMin;
			zMaxActiveChunkLast = zMax;
		}
		else
		{
			// A queued step runs only on frames where the range did not change.
			chunkManager.Process();
		}
		
		if(bSecondMap)
		{
			PlayerSettingsData data = GlobalPlayerData.S.Settings;
			// The grass range uses GrassVisibilityDistance instead of visibilityRadius and has no
			// extra ring.
			if(data.IsGrassVisible && data.GrassVisibilityDistance > 0)
			{
				float grassRadius = data.GrassVisibilityDistance;
				xMin = Mathf.FloorToInt((pos.x - grassRadius - min.x) * scaleFactor.x);
				if(xMin < 0)
					xMin = 0;
				
				xMax = Mathf.FloorToInt((pos.x + grassRadius - min.x) * scaleFactor.x);
				if(xMax >= width)
					xMax = width - 1;
				
				zMin = Mathf.FloorToInt((pos.z - grassRadius - min.z) * scaleFactor.y);
				if(zMin < 0)
					zMin = 0;
				
				zMax = Mathf.FloorToInt((pos.z + grassRadius - min.z) * scaleFactor.y);
				if(zMax >= height)
					zMax = height - 1;
				
				int xMinLazy = 0;
				int xMaxLazy = width;
				int zMinLazy = 0;
				int zMaxLazy = height;
				
				// After the first pass, the scan is the union of the new and previous grass ranges
				// with exclusive upper ends, so chunks that left the range receive false and
				// return their objects.
				if(xGrassMinActiveChunkLast != -1)
				{
					xMinLazy = xMin;
					if(xGrassMinActiveChunkLast < xMinLazy)
						xMinLazy = xGrassMinActiveChunkLast;
					if(xMinLazy < 0)
						xMinLazy = 0;
					
					xMaxLazy = xMax + 1;
					if(xGrassMaxActiveChunkLast + 1 > xMaxLazy)
						xMaxLazy = xGrassMaxActiveChunkLast + 1;
					if(xMaxLazy > width)
						xMaxLazy = width;
					
					zMinLazy = zMin;
					if(zGrassMinActiveChunkLast < zMinLazy)
						zMinLazy = zGrassMinActiveChunkLast;
					if(zMinLazy < 0)
						zMinLazy = 0;
					
					zMaxLazy = zMax + 1;
					if(zGrassMaxActiveChunkLast + 1 > zMaxLazy)
						zMaxLazy = zGrassMaxActiveChunkLast + 1;
					if(zMaxLazy > height)
						zMaxLazy = height;
				}
				
				float sqrMaxDistance = grassRadius * grassRadius;
				for(i = xMinLazy; i < xMaxLazy; ++i)
				{
					value = i >= xMin && i <= xMax;
					for(j = zMinLazy; j < zMaxLazy; ++j)
					{
						chunk = chunkManager.chunks[i, j];
						
						// Inside the square, each item is still checked against the circular
						// distance, so the corners keep no grass beyond grassRadius.
						chunk.ConfigureGrass(value && j >= zMin && j <= zMax, pos, sqrMaxDistance);
					}
				}
				
				xGrassMinActiveChunkLast = xMin;
				xGrassMaxActiveChunkLast = xMax;
				zGrassMinActiveChunkLast = zMin;
				zGrassMaxActiveChunkLast = zMax;
			}
		}
	}
	
	/// <summary>
	/// Unlike ChunkManager.SetActive, this recurses into children for both true and false.
	/// </summary>
	public void SetActive(GameObject gameObject, bool value)
	{
		gameObject.SetActive(value);
		for(int i = 0; i < gameObject.transform.childCount; ++i)
		{
			SetActive(gameObject.transform.GetChild(i).gameObject, value);
		}
	}
}
