/*
 * Obstacle or hazard placed by the obstacle container. It may start with a random alternate
 * sprite, and it toggles all of its listed colliders together.
 */
using UnityEngine;

public class Obstacle : Movable {
	[Space]
	public ObstacleType type;

	[Space]
	public Sprite[] alternateLook;

	[Space]
	public BoxCollider2D[] colliders;

	/// <summary>
	/// The generator picks placement rules by this type. For example, JUMP_OVER_STACKABLE and
	/// JUMP_OVER_MULTI may get an item placed on top.
	/// </summary>
	public enum ObstacleType{
		JUMP_OVER_STACKABLE,
		JUMP_OVER_UNSTACKABLE,
		JUMP_OVER_MULTI,
		SLIDE_UNDER,
        SLIDE_AND_JUMP,
		ENEMY
	}

	public Movable attachedMovable;
	public AbstractContainer attachedMovableContainer;

	public override void resetToDefaultState (AbstractContainer container)
	{

	}

	protected override void Awake ()
	{
		base.Awake ();
		if (alternateLook != null && alternateLook.Length>0) {
			// Picks one alternate sprite at random on every wake. A null or empty array keeps the
			// authored sprite.
			setNewSprite (alternateLook [Random.Range(0, alternateLook.Length)]);
		}
	}

	/// <summary>
	/// Loops over every collider in the array. An empty array leaves nothing to change.
	/// </summary>
	public virtual void disableColliders(){
		if (colliders.Length > 0) {
			for (int i = 0; i < colliders.Length; i++) {
				colliders [i].enabled = false;
			}
		}
	}

	public override void enableColliders ()
	{
		if (colliders.Length > 0) {
			for (int i = 0; i < colliders.Length; i++) {
				colliders [i].enabled = true;
			}
		}
	}
}
