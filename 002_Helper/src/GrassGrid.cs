/*
 * Keeps a square window of 2-unit grass cells around the player camera and rebuilds it whenever
 * the camera enters a new cell. Update sizes the window from Radius, keeps the cells that are
 * still inside, destroys the rest and fills new ones with FillCell. FillCell scatters jittered
 * points, filters them by noise and Density, raycasts for flat ground and asks GetRef for a prefab
 * from the mask layers. A static set lets CurrentZoneIndex activate only the grid whose ZoneIndex
 * matches.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class WeightPrefab
{
	public GameObject Prefab;
	/// <summary>
	/// Weight is truncated to a slot count in the 100-slot pool that FillPrefabs builds.
	/// </summary>
	public float Weight = 100f;
}

public class GrassGrid : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; CurrentZoneIndex walks it to toggle every grid.
	/// </summary>
	public static HashSet<GrassGrid> InstancesMap = new HashSet<GrassGrid>();

	private Transform camTransform;
	private static int windRotationPowerPropertyID = -1;
	/// <summary>
	/// -1 means no zone has been chosen yet; it returns to -1 when the last grid is destroyed.
	/// </summary>
	private static int currentZoneIndex = -1;
	
	private static float CellSize = 2f;
	private static int PerlinDim = 64;
	private float[,] PerlinBuf = new float[PerlinDim, PerlinDim];

	/// <summary>
	/// A sentinel far from any real cell, so the first Update always counts as a camera move.
	/// </summary>
	private int m_CamCellX = -999999;
	private int m_CamCellZ = -999999;
	private int CellArrDim;
	private uint m_Random;
	private CellData[,] cells;
	
	public int ZoneIndex;

	internal class CellData
	{
		public GameObject gameObject;
		public Transform transform;
		public CellData(GameObject gameObject)
		{
			this.gameObject = gameObject;
			transform = gameObject.transform;
		}
	}

	public float Radius = 20f;
	public float Step;
	public float Density;
	public float WindPower = 0.2f;
	public GameObject CollisionObj;
	private Collider Collision;

	private Transform myTransform;
	public List<GrassMaskMapping> landscape = new List<GrassMaskMapping>();
	
	[HideInInspector, SerializeField]
	public List<WeightPrefab> maskPrefabs_red = new List<WeightPrefab>();
	private GameObject[] maskPrefabs_red100;
	[HideInInspector, SerializeField]
	public List<WeightPrefab> maskPrefabs_green = new List<WeightPrefab>();
	private GameObject[] maskPrefabs_green100;
	[HideInInspector, SerializeField]
	public List<WeightPrefab> maskPrefabs_blue = new List<WeightPrefab>();
	private GameObject[] maskPrefabs_blue100;

	public static int CurrentZoneIndex
	{
		set
		{
			if(value != -1 && currentZoneIndex != value)
			{
				currentZoneIndex = value;
				foreach (GrassGrid grass in InstancesMap)
				{
					grass.IsGrassVisible = grass.ZoneIndex == currentZoneIndex;
				}
			}
		}
	}

	public bool IsGrassVisible
	{
		set
		{
			gameObject.SetActive(value);
		}
	}

	uint GetRandom()
	{
		// 16-bit linear congruential step with results in 0..65535, e.g. from 0 it yields 1, then
		// 29568.
		m_Random = ((m_Random * 29567 + 1) & 65535);
		return m_Random;
	}

	bool IsInside(int x, int y, int cx, int cy, int r)
	{
		return (Math.Abs(x - cx) <= r && Mathf.Abs(y - cy) <= r);
	}

	/// <summary>
	/// Bilinear sample of the wrapping table: the bits above ofs2 pick a lattice point, and the low
	/// ofs2 bits times mul (1/2^ofs2) give the fraction, e.g. uc=37 with ofs2=4 gives u0=2 and
	/// uf=5/16.
	/// </summary>
	float GetPerlinTex(uint uc, uint vc, int ofs2, float mul)
	{
		uint u0 = (uc >> ofs2);
		uint v0 = (vc >> ofs2);
		float uf = (uc - (u0 << ofs2)) * mul;
		float vf = (vc - (v0 << ofs2)) * mul;
		float c00 = PerlinBuf[v0 & 63, u0 & 63];
		float c01 = PerlinBuf[v0 & 63, (u0 + 1) & 63];
		float c10 = PerlinBuf[(v0 + 1) & 63, u0 & 63];
		float c11 = PerlinBuf[(v0 + 1) & 63, (u0 + 1) & 63];
		float c0 = (1 - uf) * c00 + uf * c01;
		float c1 = (1 - uf) * c10 + uf * c11;
		return (1 - vf) * c0 + vf * c1;
	}

	float GetPerlinNoise(float x, float y)
	{
		// Gives 28.5 table units per world unit; adding 65536 keeps moderate negative coordinates
		// positive before the uint cast.
		float mulcoef = 57f / CellSize;
		uint u = (uint)(65536 + x * mulcoef);
		uint v = (uint)(65536 + y * mulcoef);

		float c = 0;
		// The octave weights sum to 1.0, so with table values in 0..1 the result also stays in
		// 0..1.
		c += 0.5f*GetPerlinTex(u, v, 4, 1.0f / 16);
		c += 0.25f*GetPerlinTex(u, v, 3, 1.0f / 8);
		c += 0.13f*PerlinBuf[(v >> 2) & 63, (u >> 2) & 63];
		c += 0.07f*PerlinBuf[(v >> 1) & 63, (u >> 1) & 63];
		c += 0.05f*PerlinBuf[(v) & 63, (u) & 63];

		return c;
	}

	/// <summary>
	/// Fills 100 slots in list order, clamping so the total never passes 100; unfilled slots stay
	/// null, e.g. weights 60 and 70 give 60 slots and 40 slots.
	/// </summary>
	private void FillPrefabs(List<WeightPrefab> src, ref GameObject[] dst)
	{
		dst = new GameObject[100];
		int count = 0;
		for (int i = 0; i < src.Count; i++)
		{
			int count_i = (int)src[i].Weight;
			if (count_i < 0)
				count_i = 0;
			if (count_i > 100 - count)
				count_i = 100 - count;
			for (int j = 0; j < count_i; j++)
			{
				dst[count + j] = src[i].Prefab;
			}
			count += count_i;
		}
	}
	
	void Start()
	{
		m_Random = 0;
		// fill buffers
		for (int i = 0; i < PerlinDim; i++)
		{
			for (int j = 0; j < PerlinDim; j++)
			{
				PerlinBuf[i, j] = (float)GetRandom() / 65535f;
			}
		}

		// Needs FPSPlayer.Instance by Start; until camTransform is set, Update does nothing.
		camTransform = FPSPlayer.Instance.CachedTransform;
		
		for (int i = 0, iMax = landscape.Count; i < iMax; i++)
		{
			landscape[i].GetData();
		}
	}

	void Awake()
	{
		if (windRotationPowerPropertyID == -1) {
			windRotationPowerPropertyID = Shader.PropertyToID("_Wind_RotationCS_Power");
		}
		myTransform = transform;
		InstancesMap.Add(this);
		var settings = GlobalPlayerData.S.Settings;

		Radius = settings.GrassVisibilityDistance;
		IsGrassVisible = settings.IsGrassVisible && settings.GrassVisibilityDistance > 0;
	}
	
	void OnDestroy()
	{
		InstancesMap.Remove(this);
		// Resetting lets the next CurrentZoneIndex assignment apply even if it repeats the old
		// zone.
		if (InstancesMap.Count == 0)
			currentZoneIndex = -1;
	}

	// Update is called once per frame
	void Update()
	{
		if (maskPrefabs_red.Count == 0 && maskPrefabs_green.Count == 0 && maskPrefabs_blue.Count == 0)
			return;

		if (camTransform == null)
			return;

		// Half-width in cells, clamped to 1..32; e.g. Radius 20 gives 10 and a 21x21 window.
		int iVisibleCells = Mathf.FloorToInt(Radius / CellSize);
		iVisibleCells = Math.Min(iVisibleCells, 32); // not more then 65x65 cells
		iVisibleCells = Math.Max(iVisibleCells, 1);
		int cellMapDim = iVisibleCells * 2 + 1;

		// create missing cells
		if (cellMapDim != CellArrDim)
		{
			// A size change destroys every cell and starts an empty array; resetting m_CamCellX
			// below forces the move path to run and refill it.
			if (cells != null)
			{
				for (int i = 0; i < CellArrDim; i++)
				{
					for (int j = 0; j < CellArrDim; j++)
					{
						if (cells[i, j] != null)
						{
							Destroy(cells[i, j].gameObject);
						}
					}
				}
			}

			CellArrDim = cellMapDim;
			cells = new CellData[CellArrDim, CellArrDim];
			m_CamCellX = -99999;
		}

		if(CollisionObj != null && Collision == null)
			Collision = CollisionObj.collider;
		
		// The pools are built once, on the first Update that gets here; later edits to the lists
		// are not picked up.
		if(maskPrefabs_red100 == null)
		{
			FillPrefabs(maskPrefabs_red, ref maskPrefabs_red100);
			FillPrefabs(maskPrefabs_green, ref maskPrefabs_green100);
			FillPrefabs(maskPrefabs_blue, ref maskPrefabs_blue100);
		}
		
		Shader.SetGlobalVector(windRotationPowerPropertyID, new Vector4(Mathf.Cos(0.5f),
			Mathf.Sin(0.5f),
			WindPower,
			0f));

		Vector3 cam_pos = camTransform.position;
		int cam_cellx = Mathf.FloorToInt(cam_pos.x / CellSize);
		int cam_cellz = Mathf.FloorToInt(cam_pos.z / CellSize);

		// nothing changed?
		if (m_CamCellX == cam_cellx && m_CamCellZ == cam_cellz)
		{
			return;
		}

		// remove unused cells
		var old_map = new CellData[CellArrDim, CellArrDim];
		for (int i = 0; i < CellArrDim; i++)
		{
			for (int j = 0; j < CellArrDim; j++)
			{
				old_map[i, j] = cells[i, j];
				cells[i, j] = null;
			}
		}

		int old_start_x = m_CamCellX - iVisibleCells;
		int old_start_y = m_CamCellZ - iVisibleCells;

		for (int i = 0; i < CellArrDim; i++)
		{
			for (int j = 0; j < CellArrDim; j++)
			{
				if (old_map[i, j] != null)
				{
					// Kept cells shift by the camera's move, e.g. a step of +1 in x moves column j
					// to j-1 and destroys old column 0.
					if (IsInside(old_start_x + j, old_start_y + i, cam_cellx, cam_cellz, iVisibleCells))
					{
						// reposition cell
						cells[old_start_y + i - (cam_cellz - iVisibleCells), old_start_x + j - (cam_cellx - iVisibleCells)] = old_map[i, j];
					}
					else
					{
						// remove cell
						Destroy(old_map[i, j].gameObject);
					}
					old_map[i, j] = null;
				}
			}
		}

		m_CamCellX = cam_cellx;
		m_CamCellZ = cam_cellz;

		// add missing cells
		for (int i = 1; i < (CellArrDim - 1); i++)
		{
			// Only inner indices are newly filled; border rows and columns hold cells only when
			// shifted in from the old window.
			for (int j = 1; j < (CellArrDim - 1); j++)
			{

				if (cells[i, j] == null)
				{
					cells[i, j] = new CellData(new GameObject(string.Format("cell_{0}_{1}", m_CamCellX - iVisibleCells + j, m_CamCellZ - iVisibleCells + i)));
					FillCell(cells[i, j], m_CamCellX - iVisibleCells + j, m_CamCellZ - iVisibleCells + i);
				}
			}
		}

	}

	/// <summary>
	/// The first landscape layer with mask data at pos (alpha not 255) decides. One draw in
	/// 0..65535 is compared with channel*257, which maps 255 to 65535 and splits the range by the
	/// ascending thresholds, e.g. r=127, g=255: below 32639 is red, otherwise green. A second draw
	/// picks slot rnd%100, which may be null.
	/// </summary>
	GameObject GetRef(Vector3 pos)
	{
		uint rnd;
		foreach(var layer in landscape)
		{
			Color32 TypeID = layer.GetTypeID(pos);
			if (TypeID.a != 255)
			{
				GameObject[] maskPool;
				rnd = GetRandom();
				if (rnd < TypeID.r*257)
				{
					maskPool = maskPrefabs_red100;
				}
				else if (rnd < TypeID.g*257)
				{
					maskPool = maskPrefabs_green100;
				}
				else if (rnd < TypeID.b*257)
				{
					maskPool = maskPrefabs_blue100;
				}
				else
				{
					return null;
				}
				rnd = GetRandom();

				return maskPool[rnd % 100];
			}
		}

		return null;
	}

	void FillCell(CellData cellObject, int cx, int cz)
	{
		float x0 = cx * CellSize;
		float y0 = cz * CellSize;
		Vector3 shift = new Vector3(0, -1, 0);
		cellObject.transform.position = new Vector3(x0 + CellSize * 0.5f, 0, y0 + CellSize * 0.5f);
		cellObject.transform.SetParent(myTransform, true);

		float step = Step;
		// Step is floored at 0.1; e.g. Step 0.5 gives a 4x4 grid of 16 candidate points.
		if (step <= 0.1f)
			step = 0.1f;

		int cell_dim = (int)(CellSize / step);
		float randomCoeff = 0.75f * step;
		const float d = 0.15f; // radius for scrub middle normal calculation
		float ofs = 1.0f / (2 * d);
		
		// Seeding from the cell coordinates makes placement repeat for the same cell.
		m_Random = (uint)(cz * 51717 + cx * 701);

		for (int iy = 0; iy < cell_dim; iy++)
		{
			for (int ix = 0; ix < cell_dim; ix++)
			{
				RaycastHit hitMiddle, hitLeft, hitRight, hitBottom, hitTop;
				float dist = 1000;
				int cullingMask = 1024;
				
				float angle = Mathf.PI * 2 * GetRandom() / 65535f;
				Vector3 pos = new Vector3(x0 + (ix+0.5f) * step, 500f, y0 + (iy+0.5f) * step);
				pos.x += randomCoeff*Mathf.Cos(angle);
				pos.z += randomCoeff*Mathf.Sin(angle);
				float chance = GetPerlinNoise(pos.x, pos.z);
				
				// A higher Density lowers the bar; e.g. Density 0.3 keeps points whose noise
				// exceeds 0.7.
				if (chance > (1 - Density))
				{
					bool middle, left, right, bottom, top;
					if (Collision != null)
					{
						middle = Collision.Raycast(new Ray(pos, shift), out hitMiddle, dist);
						left = Collision.Raycast(new Ray(new Vector3(pos.x - d, pos.y, pos.z), shift), out hitLeft, dist);
						right = Collision.Raycast(new Ray(new Vector3(pos.x + d, pos.y, pos.z), shift), out hitRight, dist);
						bottom = Collision.Raycast(new Ray(new Vector3(pos.x, pos.y, pos.z - d), shift), out hitBottom, dist);
						top = Collision.Raycast(new Ray(new Vector3(pos.x, pos.y, pos.z + d), shift), out hitTop, dist);
					}
					else
					{
						middle = Physics.Raycast(pos, shift, out hitMiddle, dist, cullingMask);
						left = Physics.Raycast(new Vector3(pos.x - d, pos.y, pos.z), shift, out hitLeft, dist, cullingMask);
						right = Physics.Raycast(new Vector3(pos.x + d, pos.y, pos.z), shift, out hitRight, dist, cullingMask);
						bottom = Physics.Raycast(new Vector3(pos.x, pos.y, pos.z - d), shift, out hitBottom, dist, cullingMask);
						top = Physics.Raycast(new Vector3(pos.x, pos.y, pos.z + d), shift, out hitTop, dist, cullingMask);
					}

					// All five rays must hit; the four side rays sit d=0.15 around the point.
					if (middle && left && right && bottom && top)
					{
						float dzh = (hitLeft.distance - hitRight.distance);
						float dxh = (hitBottom.distance - hitTop.distance);
						// correct y
						pos.y -= hitMiddle.distance;
						// Height differences across the 0.3-unit span must stay under 0.15, so
						// slopes steeper than about 26.6 degrees get no grass.
						if (Mathf.Abs(dzh) < d && Mathf.Abs(dxh) < d)
						{
							GameObject refGrass = GetRef(pos);
							if (refGrass)
							{
								// Applied right to left: tip -90 degrees about X, spin randomly
								// about Y, then tilt by the measured slope on Z and X.
								Quaternion norm = Quaternion.AngleAxis(-90, new Vector3(1, 0, 0));

								// do random rotation
								float angle000 = 360f * GetRandom() / 65535f;
								Quaternion azim = Quaternion.AngleAxis(angle000, new Vector3(0, 1, 0));
								// ofs (1/0.3) turns the height difference into a slope, and Atan
								// gives its angle in degrees.
								float angle_z = 180 * Mathf.Atan(dzh * ofs) / Mathf.PI;
								float angle_x = 180 * Mathf.Atan(dxh * ofs) / Mathf.PI;
								Quaternion slope_x = Quaternion.AngleAxis(-angle_x, new Vector3(1, 0, 0));
								Quaternion slope_z = Quaternion.AngleAxis(angle_z, new Vector3(0, 0, 1));

								GameObject o = (GameObject) Instantiate(refGrass, pos, slope_x * slope_z * azim * norm);
								o.transform.SetParent(cellObject.transform, true);
							}
						}
					}
				}
			}
		}
	}
}
