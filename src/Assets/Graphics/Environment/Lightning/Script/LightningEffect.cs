/*
 * Plays random lightning strikes in an endless loop. After an initial 0.5 s, each cycle waits
 * until every lightning tween has finished, then pauses a random time between timeBetwenStrikes.x
 * and timeBetwenStrikes.y seconds. It then plays one random lightning together with the overlay,
 * which first copies that lightning's duration and ease curve.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LightningEffect : MonoBehaviour {

	public Vector2 timeBetwenStrikes;
	[Space]
	public DOTweenAnimation[] lightnings;
	[Space]
	public DOTweenAnimation lightOverlay;
	

	IEnumerator LigtningEffectCoroutine() {

		yield return new WaitForSeconds(0.5f);

		while (true) {

			for (int i = 0; i < lightnings.Length; i++) {
				if (lightnings[i] != null && lightnings[i].tween != null) {
					while (lightnings[i].tween.IsPlaying()) {
						yield return new WaitForEndOfFrame();
					}

				}
			}


			yield return new WaitForSeconds(Random.Range(timeBetwenStrikes.x, timeBetwenStrikes.y));

			var randomLightID = Random.Range(0, lightnings.Length);

			lightOverlay.duration = lightnings[randomLightID].duration;
			lightOverlay.easeCurve = lightnings[randomLightID].easeCurve;

			lightnings[randomLightID].DOPlay();
			lightOverlay.DOPlay();

			yield return new WaitForEndOfFrame();
		}
	}

	Coroutine myCoroutine;

	public void StartEffect() {
		myCoroutine = StartCoroutine(LigtningEffectCoroutine());
	}

	public void StopEffect() {
		// Ends only the loop; any lightning or overlay tween already playing runs on to its end.
		StopCoroutine(myCoroutine);
	}
}
