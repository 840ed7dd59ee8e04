/*
 * Pickup that moves with the world. Its type tells which kind it is, and its single box collider
 * can be switched off once it has been touched and switched back on for reuse.
 */
using UnityEngine;

public class Collectable : Movable {
	public CollectableType type;

	public enum CollectableType{
		COIN,
		COINS_2X,
		IMMORTALITY,
		LIFE
	}

	public BoxCollider2D boxcollider;

	public override void resetToDefaultState (AbstractContainer container)
	{

	}

	protected override void Awake(){
		base.Awake ();
		// Cached once so that the collider toggles below need no component lookup. The object must
		// carry a BoxCollider2D or these calls fail.
		boxcollider = GetComponent<BoxCollider2D> ();
	}

	public void disableCollider(){
		boxcollider.enabled = false;
	}

	public override void enableColliders ()
	{
		boxcollider.enabled = true;
	}
}
