/*
 * Shared base for every piece that scrolls through the world. It keeps the sprite renderers, the
 * cached transform and the spawn position. It also holds a bounding box stored as a centre offset
 * and a combined size. Containers and the world generator place pieces and test for overlap
 * through the bound getters, which read local position plus offset plus or minus half the size.
 * Subclasses override Awake but call base.Awake first, so the renderer list and the transform are
 * ready before they use them.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Movable : MonoBehaviour
{
	/// <summary>
	/// Slot 0 is the renderer that setNewSprite and subclasses change. Awake fills it with this
	/// object's own renderer when the list is empty.
	/// </summary>
	public List<SpriteRenderer> spriteRenderer;
	[HideInInspector]
	public Transform t;

	[Space]
	[Header("Multiple sprites case")]
	[SerializeField]
	public float centerXOffset = 0f;
	[SerializeField]
	public float centerYOffset = 0f;
	[SerializeField]
	public Vector3 combinedSize;
	public Vector3 prefabPosition;

	public abstract void resetToDefaultState(AbstractContainer container);

	public abstract void enableColliders ();

	protected virtual void Awake(){
		if (spriteRenderer.Count == 0) {
			spriteRenderer.Add(GetComponent<SpriteRenderer>());
		}
		t = GetComponent<Transform> ();
		// Position at wake time. It is recorded once and never updated here.
		prefabPosition = t.position;
	}
	
	protected void Start(){
		
	}

	public virtual Vector3 getWorldSize(){
		return combinedSize;
	}
	
	public virtual float getObjectWidth(){
		return getWorldSize ().x;
	}
	
	public virtual float getObjectHeight(){
		// Height is measured from the bound getters, so subclasses that override top or bottom
		// change it too.
		return getTopBoundPosition() - getBottomBoundPosition();
	}
	
	public virtual float getRightBoundPosition(){
		// Uses the local position, so the bounds are in the parent container's space. If
		// combinedSize is zero, both edges collapse onto the offset centre.
		return t.localPosition.x + centerXOffset + getWorldSize().x/2;
	}
	
	public virtual float getLeftBoundPosition(){
		return t.localPosition.x + centerXOffset - getWorldSize().x/2;
	}
	
	public virtual float getBottomBoundPosition(){
		return t.localPosition.y + centerYOffset - getWorldSize().y/2;
	}
	
	public virtual float getTopBoundPosition(){
		return t.localPosition.y + centerYOffset + getWorldSize().y/2;
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = new Color(1f, 0, 1f, 0.5f);
		// Draws the stored box in the editor so the offsets and size can be checked against the
		// sprites.
		Gizmos.DrawCube(new Vector3(transform.position.x + centerXOffset,transform.position.y + centerYOffset, transform.position.z), new Vector3(combinedSize.x,combinedSize.y, 1));
	}

	/// <summary>
	/// Builds the union rectangle of every child sprite in world space and stores its centre
	/// relative to the local position, along with its size. Example: sprites spanning x 1..3 and
	/// 4..8, with local x at 3, give minX 1 and maxX 8, so the offset is 4.5-3=1.5 and the width is
	/// 7. Returns [xOffset, yOffset, width, height].
	/// </summary>
	public float[] calculateBounds(){
		SpriteRenderer[] allSprites = GetComponentsInChildren<SpriteRenderer> ();
		Debug.Log ("Found sprite renderers count: "+allSprites.Length);

		float minX=0, maxX=0, minY=0, maxY=0;

		for (int i = 0; i < allSprites.Length; i++) {
			// The first renderer seeds the extremes. Without it, the starting zeros would take
			// part in the min and max. With no renderers at all, the size stays zero.
			if(i==0){
				minX = allSprites [i].transform.position.x - allSprites [i].sprite.bounds.size.x/2;
				maxX = allSprites [i].transform.position.x + allSprites [i].sprite.bounds.size.x/2;
				minY = allSprites [i].transform.position.y - allSprites [i].sprite.bounds.size.y/2;
				maxY = allSprites [i].transform.position.y + allSprites [i].sprite.bounds.size.y/2;
			}
			else{
				if(allSprites[i].transform.position.x - allSprites[i].sprite.bounds.size.x/2 < minX){
					minX = allSprites[i].transform.position.x - allSprites[i].sprite.bounds.size.x/2;
				}
				if(allSprites[i].transform.position.x + allSprites[i].sprite.bounds.size.x/2 > maxX){
					maxX = allSprites[i].transform.position.x + allSprites[i].sprite.bounds.size.x/2;
				}
				if(allSprites[i].transform.position.y - allSprites[i].sprite.bounds.size.y/2 < minY){
					minY = allSprites[i].transform.position.y - allSprites[i].sprite.bounds.size.y/2;
				}
				if(allSprites[i].transform.position.y + allSprites[i].sprite.bounds.size.y/2 > maxY){
					maxY = allSprites[i].transform.position.y + allSprites[i].sprite.bounds.size.y/2;
				}
			}
		}

		centerXOffset = (maxX+minX)/2 - transform.localPosition.x;
		combinedSize.x = Mathf.Abs (maxX - minX);
		centerYOffset = (maxY+minY)/2 - transform.localPosition.y;
		combinedSize.y = Mathf.Abs (maxY - minY);

		return new float[4]{centerXOffset,centerYOffset,combinedSize.x,combinedSize.y };
	}

	/// <summary>
	/// Changes only the first renderer in the list.
	/// </summary>
	protected void setNewSprite(Sprite sprite){
		spriteRenderer [0].sprite = sprite;
	}
}
