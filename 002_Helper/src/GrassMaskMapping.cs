/*
 * Turns a mask texture into per-pixel grass-type thresholds laid over the parent MeshCollider's
 * bounds, and looks them up by world position for GrassGrid. GetTypeID returns alpha 255, meaning
 * no data, until GetData succeeds or when pos falls outside the mask.
 */
using UnityEngine;

public class GrassMaskMapping : MonoBehaviour
{
	private GameObject parentObj;
	public Texture2D Mask;

	private Color32[] maskBuf;
	private int maskWidth, maskHeight;
	private Vector2 boundMin;
	private Vector2 boundScale;
	private Matrix4x4 world2local;

	public void GetData()
	{
		maskBuf = null;
		
		if (gameObject.transform)
			parentObj = gameObject.transform.parent.gameObject;
		
		if (parentObj == null || Mask == null)
			return;

		MeshCollider mc = parentObj.GetComponent<MeshCollider> ();
		if (mc == null || mc.sharedMesh == null)
			return;

		world2local = gameObject.transform.worldToLocalMatrix;

		Vector3 bmin = -mc.sharedMesh.bounds.extents;
		Vector3 bmax = mc.sharedMesh.bounds.extents;
		if (bmax.x <= 0 || bmax.z <= 0)
			return;

		maskBuf = Mask.GetPixels32();
		// Alpha 0 marks a valid pixel; nonzero channels become ascending thresholds in r, g, b
		// order: one gives 255, two give 127 and 255, three give 85, 170 and 255.
		for (int pixel = 0, len = maskBuf.Length; pixel < len; pixel++)
		{
			maskBuf[pixel].a = 0;
			int p = 0;
			if (maskBuf[pixel].r > 0)
				p++;
			if (maskBuf[pixel].g > 0)
				p++;
			if (maskBuf[pixel].b > 0)
				p++;
			
			int c = 1;
			if (maskBuf[pixel].r > 0)
				maskBuf[pixel].r = (byte) ((c++)*255/p);
			if (maskBuf[pixel].g > 0)
				maskBuf[pixel].g = (byte) ((c++)*255/p);
			if (maskBuf[pixel].b > 0)
				maskBuf[pixel].b = (byte) ((c++)*255/p);
		}

		maskWidth = Mask.width;
		maskHeight = Mask.height;

		boundMin = new Vector2(bmin.x, bmin.z);
		boundScale = new Vector2(maskWidth / (bmax.x*2), maskHeight / (bmax.z*2));
	}

	public Color32 GetTypeID(Vector3 pos)
	{
		if(maskBuf == null)
			return new Color32(0, 0, 0, 255);

		Vector3 local_pos = world2local.MultiplyPoint(pos);
		// The bounds are taken as centered on the local origin; pixel = (local - min) * pixels per
		// unit.
		int x = (int)((local_pos.x - boundMin.x)*boundScale.x);
		int y = (int)((local_pos.z - boundMin.y)*boundScale.y);
		if (x < 0 || x >= maskWidth || y < 0 || y >= maskHeight)
			return new Color32(0, 0, 0, 255);
	
		Color32 res = maskBuf[y*maskWidth + x];
		return res;
	}
}
