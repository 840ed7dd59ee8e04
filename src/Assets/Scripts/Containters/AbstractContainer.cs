/*
 * Keeps a row of Movable children that scroll horizontally, tracks the rightmost one, and places
 * new items relative to it or to the right screen edge. moveContent is the per-call scroll step.
 * It first hands each item whose right edge is at or left of -MainController.CAMERA_W to
 * DoIfOutOfScreen. It then shifts every item left by delta, and DoRightAfterMove raises
 * afterMoveEvent at a frame rate. lastMovable is the shared anchor for the add and push methods;
 * Awake fills movables from the children and seeds lastMovable from that list, and subclasses
 * override the two hooks to destroy, recycle or ignore items.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractContainer : MonoBehaviour {

    public delegate void NotifyGeneratorDelegate(AbstractContainer container);

    /// <summary>
    /// Raised once per item found past the left limit, before the shift; handlers get the item only
    /// through outOfScreen.
    /// </summary>
    public event NotifyGeneratorDelegate outOfScreenEvent;
    public event NotifyGeneratorDelegate afterMoveEvent;

    public List<Movable> movables;
    /// <summary>
    /// afterMoveEvent fires only when moveContent runs on a frame whose Time.frameCount is a
    /// multiple of this value, e.g. frames 50, 100, 150 with the default.
    /// </summary>
    [HideInInspector] public int afterMoveEventRate = 50;

    [System.Obsolete]
    protected int pointerToLast;

    /// <summary>
    /// Runs before any Start, so subclass Start methods already see the child list.
    /// </summary>
    protected void Awake() {
        reloadComponents();
    }

    protected virtual void Start() {

    }

    abstract public void ResetContainer();

    /// <summary>
    /// Order follows the transform's child order; a child without a Movable component adds a null
    /// entry, which moveContent and rewindMoveContent skip.
    /// </summary>
    protected List<Movable> getComponentsInChildren() {
        List<Movable> movs = new List<Movable>();
        for (int i = 0; i < this.transform.childCount; i++) {
            movs.Add(this.transform.GetChild(i).GetComponent<Movable>());
        }
        return movs;
    }

    /// <summary>
    /// Rightmost placed item and the anchor for the add and push methods; it is not necessarily the
    /// last list element.
    /// </summary>
    private Movable lastMovable;
    [HideInInspector] public Movable outOfScreen;

    /// <summary>
    /// Move to the right of nearest movable - to the right edge of last movable in this container
    /// ONLY USE TO PUSH OBSTACLES FROM OBSTACLE CONTAINER, MODIFIES lastMovable
    /// </summary>
    /// <param name="movable">Obstacle to be moved (teleported) to the end</param>
    /// <param name="deltaX">Space between</param>
    public Movable pushRightAfterLastMovable(Movable movable, float  deltaX = 0) {
        // The center goes half its own width past the anchor's right edge, so the edges touch,
        // plus deltaX; e.g. anchor right edge 12, width 4, deltaX 10 gives x = 24. The item is not
        // added to movables, and lastMovable must be set.
        movable.transform.localPosition =  new Vector3(lastMovable.getRightBoundPosition() + movable.getObjectWidth() / 2 + deltaX, movable.prefabPosition.y, movable.prefabPosition.z);
        lastMovable = movable;
        return movable;
    }

    /// <summary>
    /// Add movable to the right side of all others in the container
    /// </summary>
    /// <param name="movable">Movable to be added to container</param>
    public void addRightAfterLastMovable(Movable movable) {
        this.movables.Add(movable);
        // Same edge-to-edge placement without a gap; y and z come from prefabPosition.
        movable.transform.localPosition = new Vector3(lastMovable.getRightBoundPosition() + movable.getObjectWidth() / 2, movable.prefabPosition.y, movable.prefabPosition.z);
        lastMovable = movable;
    }

    /// <summary>
    /// Moves the current rightmost item to just left of the leftmost one, then rescans for the new
    /// rightmost; every Ground in the list is set back to NORMAL on the way.
    /// </summary>
    public void pushLastAtTheBeginning() {
        Movable pusher = this.getLastMovable();
        for (int i = 0; i < movables.Count; i++) {
            if (movables[i] is Ground) {
                ((Ground)movables[i]).setState(GroundContainer.GroundState.NORMAL, this);
            }
            // World x comparison picks the leftmost item as the pusher.
            if (pusher.t.position.x > movables[i].t.position.x) {
                pusher = movables[i];
            }
        }
        // The recycled item's right edge meets the pusher's left edge, and it takes the pusher's
        // local y.
        lastMovable.transform.position = new Vector3(pusher.getLeftBoundPosition() - lastMovable.getObjectWidth() / 2, pusher.t.localPosition.y, this.getLastMovable().t.position.z);

        // After the move the old rightmost is leftmost, so a fresh scan is needed to find the new
        // anchor.
        for (int i = 0; i < movables.Count; i++) {
            if (lastMovable.t.position.x < movables[i].t.position.x) {
                lastMovable = movables[i];
            }
        }

        
    }

    /// <summary>
    /// Add movable after last movable
    /// MODIFIES lastMovable
    /// </summary>
    /// <param name="movable"></param>
    /// <param name="deltaX"></param>
    /// <returns></returns>
    public Movable addAfterLastRelative(Movable movable, float deltaX) {
        // With no anchor, or with the anchor already past the left limit, the item starts just off
        // the right screen edge with the requested gap.
        if (lastMovable == null || lastMovable.getRightBoundPosition() <= -MainController.CAMERA_W) {
            addAfterRightScreenEdge(movable, deltaX);
        } else {
            float futureMoveableX = lastMovable.getRightBoundPosition() + movable.getObjectWidth() / 2 + deltaX;
            // A position that would still be on screen is moved to the right edge with no gap;
            // e.g. with CAMERA_W 10 and width 2, any center below 11 becomes exactly 11.
            if (futureMoveableX < MainController.CAMERA_W + movable.getObjectWidth() / 2) {
                addAfterRightScreenEdge(movable, 0);
            } else {
                movables.Add(movable);
                // Unlike the other add methods, this keeps the item's current y and takes z from
                // the anchor.
                movable.transform.localPosition = new Vector3(futureMoveableX, movable.t.localPosition.y, lastMovable.t.localPosition.z);
            }
        }
        lastMovable = movable;
        return movable;
    }

    /// <summary>
    /// Add movable to the current container on specified x position
    /// </summary>
    /// <param name="movable"></param>
    /// <param name="xPosition"></param>
    public Movable addOnPosition(Movable movable, float xPosition, bool doNotAssignLastMovable = false) {
        movables.Add(movable);
        movable.transform.localPosition = new Vector3(xPosition, movable.prefabPosition.y, movable.prefabPosition.z);
        // The anchor moves only if the new x lies further right; doNotAssignLastMovable leaves it
        // untouched whatever the x.
        if (doNotAssignLastMovable == false) {
            if (lastMovable == null || xPosition > lastMovable.t.localPosition.x) { // if there is no last movable or new movable is placed after last movable
                lastMovable = movable;
            }
        }
        return movable;
    }



    /// <summary>
    /// Add movable to TOP of another movable
    /// </summary>
    /// <param name="movable">Attachable (child) movable</param>
    /// <param name="deltaY">Space above parent movable</param>
    public Movable addAboveLastRelative(Movable movable, float deltaY) {
        // The fallback also makes the item the new anchor, with no vertical offset.
        if (lastMovable == null || lastMovable.getRightBoundPosition() <= -MainController.CAMERA_W) {
            addAfterRightScreenEdge(movable, 0);
        } else {
            // An Obstacle anchor records the child and this container, which
            // ObstacleContainer.beforeRewind reads when destroying the obstacle.
            if (lastMovable is Obstacle) {
                ((Obstacle)lastMovable).attachedMovable = movable;
                ((Obstacle)lastMovable).attachedMovableContainer = this;
            }
            movables.Add(movable);
            // Centered on the anchor's x plus centerXOffset, with its bottom edge deltaY above the
            // anchor's top; lastMovable stays unchanged, so the next horizontal add still spaces
            // from the parent.
            movable.transform.localPosition = new Vector3(lastMovable.t.localPosition.x + lastMovable.centerXOffset, lastMovable.getTopBoundPosition() + movable.getObjectHeight() / 2 + deltaY, -4);
        }
        return movable;
    }

    /// <summary>
    /// Add movable on only on right screen edge
    /// Modifies lastMovable
    /// </summary>
    /// <param name="movable"></param>
    /// <param name="deltaX"></param>
    /// <returns></returns>
    public Movable addAfterRightScreenEdge(Movable movable, float deltaX = 0) {
        movables.Add(movable);
        // A center at CAMERA_W plus half the width puts the left edge exactly on the right screen
        // edge.
        movable.transform.localPosition = new Vector3(MainController.CAMERA_W + movable.getObjectWidth() / 2 + deltaX, movable.prefabPosition.y, movable.prefabPosition.z);
        lastMovable = movable;
        return movable;
    }

    [System.Obsolete]
    public int getNextPointer(int currentPointerToLast) {
        return (currentPointerToLast + 1 >= movables.Count) ? 0 : currentPointerToLast + 1;
    }

    public void moveContent(float delta) {
        for (int i = 0; i < movables.Count; i++) {
            // Items are handled before the shift, so one crossing the limit in this call is
            // handled in the next one.
            if (movables[i] != null && movables[i].getRightBoundPosition() <= -MainController.CAMERA_W) {
                DoIfOutOfScreen(movables[i]);
            }
            // If a hook has emptied the list, the method returns without moving and without
            // afterMoveEvent.
            if (movables.Count == 0) {
                return;
            }
        }
        for (int i = 0; i < movables.Count; i++) {
            if (movables[i] != null) {
                movables[i].t.localPosition -= new Vector3(delta, 0, 0);
            }
        }
        DoRightAfterMove();
    }

    /// <summary>
    /// Same shift without out-of-screen handling or afterMoveEvent, so nothing is destroyed or
    /// recycled; a negative delta moves items right.
    /// </summary>
    public void rewindMoveContent(float delta) {
        for (int i = 0; i < movables.Count; i++) {
            if (movables[i] != null) {
                movables[i].t.localPosition -= new Vector3(delta, 0, 0);
            }
        }
    }

    /// <summary>
    /// Falls back to the last list element when no anchor is set, and to null for an empty list.
    /// </summary>
    public Movable getLastMovable() {
        if (lastMovable == null) {
            if (movables.Count == 0) {
                return null;
            } else {
                return movables[movables.Count - 1];
            }

        } else {
            return lastMovable;
        }
    }

    public Movable getFirstMovable() {
        if (movables.Count == 0) {
            Debug.Log("WARNING: No movables in list! Class" + this.GetType().Name);
            return null;
        } else {
            Debug.Log("Last movable null - return last in list" + this.GetType().Name);
            return movables[0];
        }
    }

    public int getMovablesCount() {
        return movables != null ? movables.Count : 0;
    }

    virtual protected void DoRightAfterMove() {
        if (Time.frameCount % afterMoveEventRate == 0) {
            if (afterMoveEvent != null) {
                afterMoveEvent(this);
            }
        }
    }

    /// <summary>
    /// outOfScreen is non-null only while the event handlers run.
    /// </summary>
    virtual protected void DoIfOutOfScreen(Movable movable) {
        outOfScreen = movable;
        if (outOfScreenEvent != null) {
            outOfScreenEvent(this);
        }
        outOfScreen = null;
    }

    public void destroyAllChildObjects() {
        while (this.transform.childCount > 0) {
            // DestroyImmediate detaches the child at once, so childCount drops and index 0 is
            // always the next child; a deferred Destroy would not lower the count inside this
            // loop.
            DestroyImmediate(this.transform.GetChild(0).gameObject);
        }
        movables.Clear();
    }

    /// <summary>
    /// lastMovable keeps its current value if already set; otherwise it becomes the last child.
    /// </summary>
    public void reloadComponents() {
        this.movables = getComponentsInChildren();
        this.lastMovable = this.getLastMovable();
    }
}
