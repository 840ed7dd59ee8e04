/*
 * Ground tile that switches between a normal look and a damaged look.
 */
using UnityEngine;

public class Ground : Movable {
	[Space]
	public GroundContainer.GroundState groundState;
	
	[Space]
	public GameObject normalGroundColliders;
	public GameObject damagedGroundColliders;

	public override void resetToDefaultState (AbstractContainer container)
	{
		setState (GroundContainer.GroundState.NORMAL, container);
	}

	/// <summary>
	/// Switches the sprite and the collider sets together, so that the visuals and the physics
	/// always match. The container passed in must be a GroundContainer, because the sprites are
	/// read from it through a cast. Only one of the two collider objects is ever active.
	/// </summary>
	public void setState(GroundContainer.GroundState newState, AbstractContainer container){
		groundState = newState;
		switch (newState) {
		case GroundContainer.GroundState.NORMAL:
			setNewSprite(((GroundContainer)container).normalGround);
			damagedGroundColliders.SetActive(false);
			normalGroundColliders.SetActive(true);
			break;
		case GroundContainer.GroundState.DAMAGED:
			setNewSprite(((GroundContainer)container).damagedGround);
			damagedGroundColliders.SetActive(true);
			normalGroundColliders.SetActive(false);
			break;
		}
	}

	public override void enableColliders ()
	{
	}
}
