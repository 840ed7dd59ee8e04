/*
 * Wall segments laid side by side from the left limit; Start places them and resets each Wall's
 * state, while the empty overrides mean afterMoveEvent never fires and ResetContainer does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Container which holds the wall segments on the screen
/// </summary>
public class WallContainer : AbstractContainer {


    public Sprite normal;
    public Sprite right;
    public Sprite left;

    public enum WallState {
        NORMAL,
        RIGHT_END,
        LEFT_END,
        NONE
    }

    public WallContainer() {

    }

    protected override void Start() {
        base.Start();
        alignWall();
    }

    private void alignWall() {
        for (int i = 0; i < movables.Count; i++) {
            // Segment i sits at -CAMERA_W + i × segment width at a fixed local y; the cast
            // requires every child to be a Wall.
            movables[i].transform.localPosition = new Vector2(-MainController.CAMERA_W + (i * movables[i].GetComponent<Movable>().getWorldSize().x), 1.18f);
            ((Wall)movables[i]).resetToDefaultState(this);
        }
    }

    override protected void DoRightAfterMove() {
    }

    public override void ResetContainer() {
    }

}
