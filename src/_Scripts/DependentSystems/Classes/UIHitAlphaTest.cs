using UnityEngine;

/// <summary>
/// This script allows you to use precise alpha hit testing on textures, rather than simple 'rectangle' checks.
/// </summary>

[RequireComponent(typeof(UIWidget))]
public class UIHitAlphaTest : MonoBehaviour
{
	[Range(0.01f, 1.0f)] public float threshold = 0.5f;
	private System.Collections.Generic.List<UIWidget> childs = new System.Collections.Generic.List<UIWidget>();
	
	private Vector3 t1p1 = Vector3.zero, t1p2 = Vector3.zero, t1p3 = Vector3.zero, t2p1 = Vector3.zero, t2p2 = Vector3.zero, t2p3 = Vector3.zero;
	private Vector2 t1uv1 = Vector2.zero, t1uv2 = Vector2.zero, t1uv3 = Vector2.zero, t2uv1 = Vector2.zero, t2uv2 = Vector2.zero, t2uv3 = Vector2.zero;
	
	void Start ()
	{
		var thisWidget = GetComponent<UIWidget> ();
		thisWidget.hitCheck = HitCheck;
		childs.Add (thisWidget);
		// The list is filled once in Start, so widgets added later are never tested.
		childs.AddRange (thisWidget.GetComponentsInChildren<UIWidget> ());
	}

	/// <summary>
	/// Does the position hit an opaque enough pixel of this widget or one of its children?
	/// </summary>
	bool HitCheck (Vector3 worldPos)
	{
		for (int i = 0; i < childs.Count; i++)
		{
			var current = childs [i];
			Vector3 localPos = current.cachedTransform.InverseTransformPoint (worldPos);
			var tex2D = current.mainTexture as Texture2D;
			// Vertices come in quads of four. Each quad is split into triangles (j, j+1, j+2) and
			// (j+2, j+3, j), so the verts and uvs counts must be multiples of four.
			for (int j = 0; j < current.geometry.verts.Count; j += 4)
			{
				t1p1 = current.geometry.verts[j];
				t1p2 = current.geometry.verts[j+1];
				t1p3 = current.geometry.verts[j+2];
				t2p1 = current.geometry.verts[j+2];
				t2p2 = current.geometry.verts[j+3];
				t2p3 = current.geometry.verts[j];
				t1uv1 = current.geometry.uvs[j];
				t1uv2 = current.geometry.uvs[j+1];
				t1uv3 = current.geometry.uvs[j+2];
				t2uv1 = current.geometry.uvs[j+2];
				t2uv2 = current.geometry.uvs[j+3];
				t2uv3 = current.geometry.uvs[j];
				bool f = CheckTriangle (localPos, t1p1, t1p2, t1p3, t1uv1, t1uv2, t1uv3, tex2D);
				bool s = CheckTriangle (localPos, t2p1, t2p2, t2p3, t2uv1, t2uv2, t2uv3, tex2D);
				
				if (f || s)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Check the specified point over the specified triangle, UV and texture.
	/// </summary>
	bool CheckTriangle (Vector3 pos, Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3, Texture2D tex)
	{
		Vector3 f = Vector3.Cross (v3 - v1, v2 - v1);
		
		// Degenerate triangles can't be hit
		if (f.sqrMagnitude < 0.01f)
			return false;
		
		// Project the intersection position onto the triangle, effectively lining the two positions up on the same plane.
		pos -= Vector3.Dot (pos - v1, f) * f;
		// This assumes v1 to v2 runs along y and v2 to v3 runs along x. Example: v1=(0,0),
		// v2=(0,100), v3=(100,100), pos=(25,50) gives x=0.25 and y=0.5.
		float x = (pos.x - v2.x) / (v3.x - v2.x);
		float y = (pos.y - v1.y) / (v2.y - v1.y);
		if (x < 0f || x > 1f || y < 0f || y > 1f)
			return false;
		Vector2 texCoord = new Vector2 (uv2.x + (uv3.x - uv2.x) * x, uv1.y + (uv2.y - uv1.y) * y);
		// GetPixel needs a readable texture. Alpha is compared against the threshold.
		return (tex.GetPixel ((int)(texCoord.x * tex.width), (int)(texCoord.y * tex.height)).a >= threshold);
	}
}
