/*
 * Ground tiles laid side by side from the left limit at a fixed height; Start and ResetContainer
 * both realign them and reset each tile's state. isThereDamagedGround caches the first damaged
 * tile it finds, which getDamagedGroundMovable then returns, so call it first.
 */
using UnityEngine;

public class GroundContainer : AbstractContainer {

    public Sprite normalGround;
    public Sprite damagedGround;

    public enum GroundState {
        NORMAL,
        DAMAGED
    }

    public GroundContainer() {

    }

    protected override void Start() {
        base.Start();
        alignGround();
    }

    private void alignGround(bool resetState = false) {
        for (int i = 0; i < movables.Count; i++) {
            // Tile i starts at -CAMERA_W + i × tile width, e.g. width 5 and CAMERA_W 10 give -10,
            // -5, 0; each element is cast to Ground, so every child must be one.
            movables[i].transform.localPosition = new Vector2(-MainController.CAMERA_W + (i * movables[i].GetComponent<Movable>().getWorldSize().x), -4.794f);
            ((Ground)movables[i]).resetToDefaultState(this);
        }
    }

    public override void ResetContainer() {
        alignGround(true);
    }

    /// <summary>
    /// Empty override, so afterMoveEvent is never raised here.
    /// </summary>
    override protected void DoRightAfterMove() {
    }

    private Movable lastFoundDamagedGround;
    public bool isThereDamagedGround() {
        for (int i = 0; i < movables.Count; i++) {
            if (((Ground)movables[i]).groundState == GroundState.DAMAGED) {
                lastFoundDamagedGround = movables[i];
                return true;
            }
        }
        return false;
    }

    public Movable getDamagedGroundMovable() {
        // Returns the tile from the last successful search, even if tiles have changed since.
        return lastFoundDamagedGround;
    }
}
