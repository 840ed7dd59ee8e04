/*
 * Background decoration built from a start sprite and an end sprite. Its horizontal bounds come
 * from the world positions of those two sprites instead of the combined size that Movable uses. An
 * optional child sprite can be swapped for a random choice from a list.
 */
using UnityEngine;
using System;

public class Decor : Movable {
	public SpriteRenderer startSprite;
	public SpriteRenderer endSprite;

	[Space]
	[Header("Randomized sprite")]
	public SpriteRenderer randomSprite;

	[Space]
	public Sprite[] spritesToChooseFrom;

	protected override void Awake(){
		base.Awake ();

		// Forces slot 0 of the sprite list to be the start sprite, which replaces whatever
		// base.Awake put there. Sprite swaps done through Movable.setNewSprite then act on the
		// start sprite.
		if (spriteRenderer.Count == 0) {
			spriteRenderer.Add (startSprite);
		} else {
			spriteRenderer[0] = startSprite;
		}

		// Randomizes only when the object wakes on a frame whose number is a multiple of 120, so
		// most instances keep their authored sprite.
		if (Time.frameCount % 120 == 0) {
			randomizeDecor ();
		}
	}
	
	public override void resetToDefaultState (AbstractContainer container)
	{

	}

	public void randomizeDecor(){
		if (randomSprite == null) {
			return;
		}
		// Random.Range with int bounds excludes the upper bound, so any index into the array can
		// be picked.
		int randomSpriteIndex = UnityEngine.Random.Range (0, spritesToChooseFrom.Length);
		randomSprite.sprite = spritesToChooseFrom [randomSpriteIndex];
	}

	public Vector3 getStartSpriteWorldSize(){
		return startSprite.sprite.bounds.size;
	}

	public Vector3 getEndSpriteWorldSize(){
		return endSprite.sprite.bounds.size;
	}

	/// <summary>
	/// Right edge of the end sprite in world space: its centre plus half the width of its sprite
	/// asset.
	/// </summary>
	public override float getRightBoundPosition(){
		return endSprite.transform.position.x + getEndSpriteWorldSize().x/2;
	}

	public override float getLeftBoundPosition(){
		return startSprite.transform.position.x - getStartSpriteWorldSize().x/2;
	}

	public override void enableColliders ()
	{
	}
}
