/*
 * Scrolling decoration row whose items are destroyed and dropped once past the left limit, after
 * outOfScreenEvent has run.
 */
using UnityEngine;

public class DecorContainer : AbstractContainer {

    public Decor[] decorPrefabs;

    public DecorContainer() {

    }

    public override void ResetContainer() {

    }

    protected override void DoIfOutOfScreen(Movable movable) {
        base.DoIfOutOfScreen(movable);
        Destroy(movable.gameObject);
        this.movables.Remove(movable);
    }

    protected override void DoRightAfterMove() {
        base.DoRightAfterMove();
    }

    public void clearInvisible() {
        for (int i=0;i<movables.Count;i++) {
            // Destroys items starting beyond the right screen edge; RemoveAll then drops those
            // entries, which now compare equal to null.
            if (movables [i].getLeftBoundPosition () > MainController.CAMERA_W) {
                DestroyImmediate (movables [i].gameObject);
            }
        }
        movables.RemoveAll (item => item == null);
    }
}
