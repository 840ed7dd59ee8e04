/*
 * Foreground row removed a segment at a time. Pieces leaving the screen are only flagged. When the
 * END_RIGHT piece leaves, it is destroyed and a coroutine walks the list at 0.05 seconds per
 * entry, destroying flagged pieces, and then empties the list.
 */
using UnityEngine;
using System.Collections;

public class ForegroundContainer : AbstractContainer {
    public enum ForegroundType { END_LEFT, END_RIGHT, MIDDLE, PILLAR };


    public Foreground[] foregroundPrefabs;



    public ForegroundContainer() {

    }

    override protected void DoIfOutOfScreen(Movable movable) {
        base.DoIfOutOfScreen(movable);
        // The cast requires every item here to be a Foreground.
        Foreground foreground = (Foreground)movable;
        if (foreground.type == ForegroundType.END_RIGHT) {
            Destroy(movable.gameObject);
            this.movables.Remove(movable);
            StartCoroutine(bulkDestroyer());
        } else {
            foreground.markedToDestroy = true;
        }
    }

    public override void ResetContainer() {

    }

    override protected void DoRightAfterMove() {
        base.DoRightAfterMove();
    }

    public bool isThereForeground() {
        return (movables.Count == 0) ? false : true;
    }
    IEnumerator bulkDestroyer() {
        for (int i = 0; i < movables.Count; i++) {
            if (((Foreground)movables[i]).markedToDestroy) {
                DestroyImmediate(movables[i].gameObject);
            }
            yield return new WaitForSeconds(0.05f);
        }
        // Once the walk ends the list is empty, so isThereForeground reports false.
        movables.Clear();
    }
}
