/*
 * Foreground piece that scrolls with the world and is chained together by the foreground
 * container. A MIDDLE piece may turn on one of its hidden sub-decorations when it wakes.
 */
using UnityEngine;
using System;

public class Foreground : Movable {
	public ForegroundContainer.ForegroundType type;
	public Transform subDecors;

	public bool markedToDestroy = false;

	public override void resetToDefaultState (AbstractContainer container)
	{

	}

	protected override void Awake(){
		base.Awake ();
		// Takes the renderer from the first child when the root has none, so slot 0 is never left
		// empty for later sprite swaps.
		if (spriteRenderer [0] == null) {
			spriteRenderer [0] = t.GetChild (0).GetComponent<SpriteRenderer> ();
		}
		if (type == ForegroundContainer.ForegroundType.MIDDLE) {
			selectSubDecor ();
		}
	}

	void selectSubDecor(){
		// Random.Range(0,100) yields 0–99, so only the rolls 76–99 pass. That gives a 24% chance
		// of showing one randomly chosen child.
		if(UnityEngine.Random.Range(0,100)>75){
			subDecors.GetChild(UnityEngine.Random.Range(0, subDecors.childCount)).gameObject.SetActive(true);
		}
	}

	public override void enableColliders ()
	{
	}
}
