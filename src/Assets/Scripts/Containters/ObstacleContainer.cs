/*
 * Holds obstacles, enemies and collectables and keeps a pool of unused instances. The getters take
 * a matching pooled item out of movablePool, or instantiate a prefab under this transform. Start
 * rebuilds movables from the children and then fills the pool with collectables. An item leaving
 * the screen is destroyed, or in testing mode pushed back behind the current anchor. beforeRewind
 * destroys everything left of world x 0 together with attached children.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Container which hold obstacles on the screen each in own movable
/// movables in OLD project render as render objects to save time by Object pooling. Each one has different sprite.
/// In testing version holds one instance of each obstacle from MovableFactory
/// </summary>
public class ObstacleContainer : AbstractContainer {

    [Space]
    public bool TESTING_MODE = true;


    public Obstacle[] obstaclePrefabs;

    [Space(10)]
    public Collectable[] collectablePrefabs;

    /// <summary>
    /// Pooled items are not in movables and are not scrolled; taking one removes it from the pool,
    /// and nothing in this class returns one.
    /// </summary>
    public List<Movable> movablePool;




    public ObstacleContainer() {

    }

    public override void ResetContainer() {
        // Translate moves each item 10 units right in its own local space.
        for (int i = 0; i < movables.Count; i++) {
            movables[i].t.Translate(new Vector3(10, 0, 0));
        }
    }

    override protected void DoIfOutOfScreen(Movable movable) {
        // Outside testing mode, collectables skip outOfScreenEvent, but both kinds are then
        // destroyed and dropped from movables.
        if (!TESTING_MODE) {
            if (movable is Collectable) { // Collectables are moving horizontally only and will intersect with obstacles
            } else {
                base.DoIfOutOfScreen(movable);
            }

            if (movable is Obstacle) {
                Obstacle obstacle = (Obstacle)movable;
                if (obstacle.attachedMovable != null) {
                    DestroyImmediate(obstacle.gameObject, true);
                    movables.Remove(obstacle);
                }
            }
            if (movable != null) {
                DestroyImmediate(movable.gameObject, true);
                movables.Remove(movable);
            }
        } else {
            // In testing mode the item is placed 10 units right of the anchor's right edge and
            // becomes the new anchor, staying in movables.
            pushRightAfterLastMovable(movable, 10);
        }
    }

    override protected void DoRightAfterMove() {
    }

    override protected void Start() {
        base.Start();
        alignObstacles();
        InstantiatePowerUpPool();
    }

    public void alignObstacles() {
        // Runs before InstantiatePowerUpPool in Start, so the pooled collectables created under
        // this transform are not included.
        this.movables = getComponentsInChildren();
    }

    // Return proper obstacle from pool or instantiate new one
    public Obstacle getObstacleFromPoolByType(Obstacle.ObstacleType type) {
        // Only the first match leaves the pool; removing inside the loop works because the method
        // returns at once.
        for (int i = 0; i < movablePool.Count; i++) {
            if (movablePool[i] is Obstacle) {
                Obstacle obstacle = movablePool[i] as Obstacle;
                if (obstacle.type == type) {
                    movablePool.Remove(obstacle);
                    // Re-enables colliders on reuse; for an Enemy the override also sets mass 100
                    // and the looping Stand animation.
                    obstacle.enableColliders();
                    return obstacle;
                }
            }
            if (movablePool[i] is Enemy) {
                Enemy enemy = movablePool[i] as Enemy;
                if (enemy.type == type) {
                    movablePool.Remove(enemy);
                    enemy.enableColliders();
                    return enemy;
                }
            }
        }


        // On a pool miss a prefab of that type is instantiated under this transform, keeping its
        // world position; it is not added to movables here.
        return Instantiate(getObstaclePrefabFromType(type), this.transform, true);
    }

    public Movable getCollectableFromPoolByType(Collectable.CollectableType type) {
        for (int i = 0; i < movablePool.Count; i++) {
            if (movablePool[i] is Collectable) {
                Collectable collectable = movablePool[i] as Collectable;
                if (collectable.type == type) {
                    movablePool.Remove(collectable);
                    return collectable;
                }
            }
        }


        return Instantiate(getCollectablePrefabFromType(type), this.transform, true);
    }

    public void InstantiatePowerUpPool() {
        // Thirty instances of prefab 0 plus one each of prefabs 1 to 3, each moved 20 units right;
        // collectablePrefabs needs at least four entries.
        for (int i = 0; i < 30; i++) {
            movablePool.Add(Instantiate(collectablePrefabs[0], this.transform, true)); // -bigStar
            movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));
        }

        movablePool.Add(Instantiate(collectablePrefabs[1], this.transform, true)); // magnet
        movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));

        movablePool.Add(Instantiate(collectablePrefabs[2], this.transform, true)); // life
        movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));

        movablePool.Add(Instantiate(collectablePrefabs[3], this.transform, true)); // Dash
        movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));
    }

    public Obstacle getObstaclePrefabFromType(Obstacle.ObstacleType type) {
        List<int> typeMatchIndexes = new List<int>();
        // Collects every index with the type, so Random.Range picks uniformly among them; e.g.
        // matches at 1, 4 and 6 each get a one-in-three chance, as the int overload excludes the
        // upper bound.
        for (int i = 0; i < obstaclePrefabs.Length; i++) {
            if (obstaclePrefabs[i].type == type) {
                typeMatchIndexes.Add(i);
            }
        }
        if (typeMatchIndexes.Count == 0) {
            Debug.Log("Nenasiel typ:  " + type); // type not found => no obstacles of this type in container
            return null;
        }

        return obstaclePrefabs[typeMatchIndexes[Random.Range(0, typeMatchIndexes.Count)]];
    }

    public Collectable getCollectablePrefabFromType(Collectable.CollectableType type) {
        // Any type other than the three checked falls through to index 3.
        if (type == Collectable.CollectableType.COIN) {
            // We have one star prefabs
            return this.collectablePrefabs[0];
        }
        if (type == Collectable.CollectableType.IMMORTALITY) {
            return this.collectablePrefabs[1];
        }
        if (type == Collectable.CollectableType.LIFE) {
            return this.collectablePrefabs[2];
        }
        return this.collectablePrefabs[3]; // DASH - fallback

    }

    public void beforeRewind() {
        for (int i = 0; i < movables.Count; i++) {
            if (movables[i] != null) {
                // World x below 0 selects an item for removal; an Obstacle is also removed from
                // the list of the container it recorded, and its attached child is destroyed.
                if (movables[i].t.position.x < 0) {
                    Movable movable = movables[i];
                    if (movable is Obstacle) {
                        if (((Obstacle)movable).attachedMovableContainer != null) {
                            ((Obstacle)movable).attachedMovableContainer.movables.Remove(movable);
                        }
                        if (((Obstacle)movable).attachedMovable != null) {
                            Destroy(((Obstacle)movable).attachedMovable.gameObject);
                        }
                    }
                    movables.Remove(movable);
                    Destroy(movable.gameObject);
                    // Stepping back one index keeps the element that shifted into slot i from
                    // being skipped.
                    i--;
                }
            }
        }
    }

}
