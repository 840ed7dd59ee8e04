/*
 * Raised platform piece. Its type marks the role the piece plays within a run of platforms.
 */
using UnityEngine;

public class RaisedGround : Movable {
	public RaisedGroundContainer.RaisedGroundType type;

	public bool markedToDestroy = false;

	public override void resetToDefaultState (AbstractContainer container)
	{

	}

	public override void enableColliders ()
	{
	}
}
