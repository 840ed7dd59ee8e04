/*
 * Obstacle subtype animated by a Spine skeleton and moved by a Rigidbody2D, with size and bounds
 * taken from its MeshRenderer. Awake caches the renderer and fills the body and skeleton from the
 * same GameObject when they are not set in the Inspector. enableColliders prepares a reused enemy.
 * PlayDeathAnimation pushes it and plays Death once, and its first contact with a Ground-tagged
 * object makes the body kinematic.
 */
using UnityEngine;
using System.Collections;

public class Enemy : Obstacle {

    private MeshRenderer meshRenderer;

    [Space(10)]
    public Spine.Unity.SkeletonAnimation skeletonAnimation;

    [HideInInspector]
    public Rigidbody2D rigidBody;

    public ParticleSystem bloodParticles;

    [Space(10), Header("Enemy state")]
    public bool isDead;

    protected override void Awake() {
        base.Awake();
        meshRenderer = this.GetComponent<MeshRenderer>();
        if (rigidBody == null) {
            rigidBody = this.GetComponent<Rigidbody2D>();
        }
        if (skeletonAnimation == null) {
            skeletonAnimation = this.GetComponent<Spine.Unity.SkeletonAnimation>();
        }
    }

    override public void resetToDefaultState(AbstractContainer container) {
    }

    override public Vector3 getWorldSize() {
        // Renderer bounds are in world space; without a renderer the size falls back to 1 on each
        // axis.
        return (meshRenderer != null) ? meshRenderer.bounds.size : Vector3.one;
    }

    override public float getObjectWidth() {
        // Equals getWorldSize().x, since both bounds use the same half width.
        return getRightBoundPosition() - getLeftBoundPosition();
    }

    override public float getRightBoundPosition() {
        // Adds world-space size to local position, so bounds match the container's coordinates
        // only when the parent has unit scale.
        return this.transform.localPosition.x + getWorldSize().x / 2;
    }

    override public float getLeftBoundPosition() {
        return this.transform.localPosition.x - getWorldSize().x / 2;
    }

    override public float getBottomBoundPosition() {
        return this.transform.localPosition.y - getWorldSize().y / 2;
    }

    override public float getTopBoundPosition() {
        return this.transform.localPosition.y + getWorldSize().y / 2;
    }

    public void PlayDeathAnimation() {
        // Uses the default Force mode, so the resulting motion depends on mass, which
        // enableColliders sets to 100.
        rigidBody.AddForce(new Vector2(3, 15));
        // Track 0, not looping, replacing whatever plays there.
        skeletonAnimation.state.SetAnimation(0, "Death", false);
    }

    /// <summary>
    /// Never reset in this class, so only the first ground contact of an instance freezes it.
    /// </summary>
    private bool landed = false;
    void OnCollisionEnter2D(Collision2D collision) {
        // Prefix match accepts any tag starting with Ground.
        if (collision.gameObject.tag.StartsWith("Ground") && !landed) {
            landed = true;
            rigidBody.isKinematic = true; // Enemy should not slide on the ground after he touch the ground
        }
    }

    /// <summary>
    /// Only turns colliders off, unlike enableColliders, which also resets mass and animation.
    /// </summary>
    public override void disableColliders() {
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = false;
        }
    }

    public override void enableColliders() {
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = true;
        }
        rigidBody.mass = 100;
        skeletonAnimation.state.SetAnimation(0, "Stand", true);
    }

    IEnumerator EnemyBlinking() {
        // Hides and shows the renderer ten times at 0.1 seconds per cycle, ending visible.
        for (int i = 0; i < 10; i++) {
            meshRenderer.enabled = false;
            yield return new WaitForSeconds(0.05f);
            meshRenderer.enabled = true;
            yield return new WaitForSeconds(0.05f);
        }
    }
}
