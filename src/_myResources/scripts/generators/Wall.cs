/*
 * Wall segment whose sprite shows a left end, a middle, a right end or nothing, depending on its
 * state.
 */
using UnityEngine;

public class Wall : Movable {
	[Space]
	public WallContainer.WallState wallState;

	/// <summary>
	/// NONE only hides the renderer and keeps the current sprite. The other states show the
	/// renderer again, so a wall hidden earlier reappears. The sprites come from the container
	/// passed in.
	/// </summary>
	public void setState(WallContainer.WallState newState, WallContainer container){
		wallState = newState;
		switch (wallState) {
		case WallContainer.WallState.LEFT_END:
			spriteRenderer[0].enabled = true;
			setNewSprite(container.left);
			break;
		case WallContainer.WallState.NONE:
			spriteRenderer[0].enabled = false;
			break;
		case WallContainer.WallState.NORMAL:
			spriteRenderer[0].enabled = true;
			setNewSprite(container.normal);
			break;
		case WallContainer.WallState.RIGHT_END:
			spriteRenderer[0].enabled = true;
			setNewSprite(container.right);
			break;
		}
	}

	public override void resetToDefaultState (AbstractContainer container)
	{
		// The cast requires the container to be a WallContainer.
		setState (WallContainer.WallState.NORMAL, (WallContainer)container);
	}

	public override void enableColliders ()
	{
	}
}
