/*
 * Every frame, sets each listed material's alpha from the aerial camera's distance to this object,
 * treating an inactive camera as maxDistance away.
 */
using UnityEngine;

/// <seealso cref="MonoBehaviour" />
public class DistanceFadeObject : MonoBehaviour
{
	public Camera aerialCamera;
	public Material[] materials;

	public float minAlpha;
	public float maxAlpha = 1.0f;

	public float minDistance = 3000.0f;
	public float maxDistance = 7500.0f;

	private void Update()
	{
		float dist = this.maxDistance;
		if (this.aerialCamera.gameObject.activeSelf)
		{
			dist = Vector3.Distance(this.aerialCamera.transform.position, this.transform.position);
		}
		foreach (Material mat in this.materials)
		{
			Color c = mat.color;
			// Mathf.Lerp clamps t, so with the defaults 5250 gives (5250-3000)/4500 = 0.5 and
			// alpha 0.5, while under 3000 gives minAlpha.
			c.a = Mathf.Lerp(this.minAlpha, this.maxAlpha, (dist - this.minDistance) / (this.maxDistance - this.minDistance));
			mat.SetColor("_Color", c);
		}
	}
}
