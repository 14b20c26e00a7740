/*
 * Collects Decal components and, on RegisterDecal, turns each into a dynamic decal, finds the
 * mesh-rendered objects its bounds touch through the sibling Grid, registers it with that Grid and
 * reparents it under a new "Decals" object. AddDecal must be called for each decal before
 * RegisterDecal, which then passes the distinct affected MeshRenderers of all decals to the Grid
 * in one BuildGridMeshRendereres call. GetAffectedObjects returns nothing and instead writes its
 * result into the decal's affectedObjects field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalsController : MonoBehaviour
{

    List<Decal> decals = new List<Decal>();
    Grid grid;

    public DecalsController()
    {
    }
    public void AddDecal(GameObject decalGameObject)
    {
        // The Grid is fetched lazily from the same GameObject, so either public method may be
        // called first.
        if (grid == null)
        {
            this.grid = this.GetComponent<Grid>();
        }
        Decal d = decalGameObject.GetComponent<Decal>();
        this.decals.Add(d);
    }
    public void RegisterDecal()
    {
        if (grid == null)
        {
            this.grid = this.GetComponent<Grid>();
        }

        List<MeshRenderer> affectedRenderersList = new List<MeshRenderer>();
        // Each call makes a new "Decals" object under the Grid's GameObject, and every collected
        // decal is moved into it.
        Transform decalsFolder = (new GameObject("Decals")).transform;
        decalsFolder.transform.parent = grid.gameObject.transform;
        foreach (Decal d in decals)
        {
            d.decalMode = DecalMode.Dynamic;
            // Bounds are recalculated before the search, because GetAffectedObjects reads
            // decal.bounds.
            d.CalculateBounds();
            GetAffectedObjects(d);
            if (d.affectedObjects != null)
            {
                foreach (GameObject obj in d.affectedObjects)
                {
                    foreach (MeshRenderer r in obj.GetComponents<MeshRenderer>())
                    {
                        // The Contains check keeps each renderer once even when several decals
                        // touch it.
                        if (!affectedRenderersList.Contains(r)) affectedRenderersList.Add(r);
                    }
                }
            }
            grid.RegisterDecal(d);
            d.transform.parent = decalsFolder;
        }

        grid.BuildGridMeshRendereres(affectedRenderersList.ToArray());
    }

    /// <summary>
    /// Leaves affectedObjects null when the layer mask is 0 or the Grid finds nothing in the
    /// bounds, and an empty array when objects exist but none pass the filters.
    /// </summary>
    void GetAffectedObjects(Decal decal)
    {
        int affectedLayers = (int)decal.affectedLayers;
        decal.affectedObjects = null;
        if (affectedLayers == 0)
        {
            return;
        }

        Bounds bounds = decal.bounds;
        Hashtable objs = grid.GetObjectsInBounds(bounds);
        if (objs.Count == 0)
        {
            return;
        }

        List<GameObject> list = new List<GameObject>();
        int layerBit, n;
        foreach (GameObject obj in objs.Values)
        {
            MeshRenderer[] renderers = obj.GetComponents<MeshRenderer>();
            n = renderers.Length;
            if (n == 0) continue;
            for (int k = 0; k < n; k++)
            {
                // A mask of -1 has every bit set, so the per-layer test is skipped; otherwise an
                // object on layer 8 gives layerBit 256 and passes only if bit 8 is in the mask.
                if (affectedLayers != -1)
                {
                    layerBit = 1 << obj.layer;
                    if ((layerBit & affectedLayers) == 0) continue;
                }
                if (!decal.affectOtherDecals && obj.GetComponent<Decal>() != null) continue;
                if (!decal.affectInactiveRenderers && !renderers[k].enabled) continue;
                Bounds objBounds = renderers[k].bounds;
                if (!bounds.Intersects(objBounds)) continue;
                // The test runs per renderer, so an object with two passing MeshRenderers is added
                // twice.
                list.Add(obj);
            }
        }

        // store result
        decal.affectedObjects = list.ToArray();
    }
};
