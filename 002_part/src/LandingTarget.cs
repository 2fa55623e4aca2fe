/*
 * Shrinks 5% each frame after Fade or ten seconds; only the timeout also destroys the object ten
 * seconds later.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LandingTarget : MonoBehaviour {

	private bool fading;

	private float timeToDie;

	public void Start() {
		timeToDie = Time.time + 10;
	}

	public void Update() {
		if (fading) {
			this.transform.localScale = this.transform.localScale * 0.95f;
		} else if (Time.time > timeToDie) {
			fading = true;
			UnityEngine.Object.Destroy(this.gameObject, 10);
		}
	}

	public void Fade() {

		fading = true;
	}
}
