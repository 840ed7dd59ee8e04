/*
 * Fades shadow sprites by their distance to a tracked transform. It is meant for shadows lying
 * below the tracker, such as under the player.
 */
using UnityEngine;

public class ShadowDimmer : MonoBehaviour {
	public int minAlpha;
	public int maxAlpha = 255;

	[Space]
	public float shadowRange = 5;
	public float shadowThreshold = 0.35f;

	[Space]
	public Transform shadowTracker;

	[Space]
	public SpriteRenderer[] shadows;

	/// <summary>
	/// Only shadows lower than the tracker are updated. The others keep their last colour.
	/// </summary>
	void Update () {
		for (int i = 0; i < shadows.Length; i++) {
			if(shadows[i].transform.position.y < shadowTracker.position.y){
			float distanceFromPlayer = Vector2.Distance(shadows[i].transform.position, shadowTracker.position);
			if(distanceFromPlayer>=shadowThreshold){
				// Alpha is worked out on a 0–255 scale and then divided by 255. Example: maxAlpha
				// 255, range 5, threshold 0.35 and distance 2.85 give 51*(5-2.5)=127.5, which is
				// alpha 0.5. The result is never below minAlpha.
				float alpha = Mathf.Max(minAlpha, (maxAlpha / shadowRange) * (shadowRange - (distanceFromPlayer - shadowThreshold)));
				shadows[i].color = new Color(1f,1f,1f,alpha/255);
			}
			else{
				// Closer than the threshold, the shadow is fully opaque.
				shadows[i].color = new Color(1f,1f,1f,1f);
			}
			}
		}
	}
}
