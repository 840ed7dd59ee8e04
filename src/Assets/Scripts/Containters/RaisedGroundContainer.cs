/*
 * Raised ground segments that scroll and are removed a segment at a time. Pieces other than
 * END_RIGHT are flagged when they leave the screen. When the END_RIGHT piece leaves, it is
 * destroyed and a coroutine destroys the flagged pieces in 0.05-second steps. Items that are not
 * RaisedGround are destroyed at once.
 */
using UnityEngine;
using System.Collections;

public class RaisedGroundContainer : AbstractContainer {

    public enum RaisedGroundType { END_LEFT, END_RIGHT, MIDDLE };

    public RaisedGround[] raisedGroundPrefabs;

    public RaisedGroundContainer() {

    }

    public override void ResetContainer() {

    }

    override protected void DoIfOutOfScreen(Movable movable) {
        base.DoIfOutOfScreen(movable);
        if (movable is RaisedGround) {
            RaisedGround raised = (RaisedGround)movable;
            if (raised.type == RaisedGroundType.END_RIGHT) {
                Destroy(movable.gameObject);
                this.movables.Remove(movable);
                StartCoroutine(bulkDestroyer());
            } else {
                raised.markedToDestroy = true;
            }
        } else {
            Destroy(movable.gameObject);
            this.movables.Remove(movable);
        }
    }

    override protected void DoRightAfterMove() {
        base.DoRightAfterMove();
    }

    public bool isThereRaisedGround() {
        return movables.Count > 0;
    }

    public Vector2 getStartAndEndPos() {
        // Both components are left edges, of the first and the last list entry; the list must not
        // be empty, so check isThereRaisedGround first.
        return new Vector2(movables[0].getLeftBoundPosition(), movables[movables.Count - 1].getLeftBoundPosition());
    }

    IEnumerator bulkDestroyer() {
        for (int i = 0; i < movables.Count; i++) {
            if (movables[i] is RaisedGround) {
                if (((RaisedGround)movables[i]).markedToDestroy) {
                    Destroy(movables[i].gameObject);
                    movables.RemoveAt(i);
                    // The decrement after RemoveAt keeps the shifted element from being skipped;
                    // unflagged entries stay in the list.
                    i--;
                }
            }
            yield return new WaitForSeconds(0.05f);
        }
    }
}
