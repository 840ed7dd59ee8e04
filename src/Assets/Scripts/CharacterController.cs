/*
 * Runs the player character of a side-scrolling runner. Update reads the keyboard and calls jump,
 * slide and swing, and each of these switches Spine animations on track 0 and enables or disables
 * named box colliders. Trigger contacts handle pickups, slide zones and enemy hits, and physical
 * collisions handle sword kills, obstacles, holes and landing. Public state flags such as
 * isOnTheGround, isJump, isSliding, isDead and isImmortal are shared by all these paths and decide
 * which actions are allowed. A hit either costs a life and starts a short invulnerability period,
 * or sets isDead, stops the world through MainController and opens a dialog once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine;
using Spine.Unity;

public class CharacterController : MonoBehaviour
{

	/// <summary>
	/// Cached in Start. pauseCharacter sets its mass to 0 and puts it to sleep, and resumeCharacter
	/// and resetCharacter set the mass back to 2.
	/// </summary>
	[HideInInspector]		public Rigidbody2D rigidBody;
	[HideInInspector]		public SkeletonAnimation skeletonAnimation;
	/// <summary>
	/// Sword skeleton on its own object. swing shows it, and it is hidden again when its
	/// "animation" clip completes in OnAnimationComplete.
	/// </summary>
	public SkeletonAnimation swordAnimation;
	public ParticleSystem stepParticlesLeftFoot;

	/// <summary>
	/// CharacterBlinking toggles this renderer to make the character flicker after a survived hit.
	/// </summary>
	public MeshRenderer meshRenderer;

	[Space]
	[Header("State of character")]
	public bool isOnTheGround;
	/// <summary>
	/// Set by jump and cleared by jumpAnim once the jump clip reaches 0.27s. While it is true and
	/// the character is alive, ground collisions are ignored, so the take-off contact does not
	/// count as a landing.
	/// </summary>
	public bool isJump;
	public bool isMoving;
	public bool isSliding;
	/// <summary>
	/// Set when jump is called in the air. It is cleared on landing and by StartMoving, which
	/// allows exactly one air jump per flight.
	/// </summary>
	public bool isDoubleJump;
	public bool isDead;
	/// <summary>
	/// Set by the SlideEnter trigger while sliding. It freezes the slide pose and blocks jump until
	/// the SlideExit trigger clears it.
	/// </summary>
	public bool isInSlideLock;

	[Space]
	[Header("Power UPs")]
	public bool usedBonus;

	/// <summary>
	/// While true, enemy and obstacle hits cost no life and the slide-zone triggers are ignored.
	/// StartMoving clears it for a new run.
	/// </summary>
	public bool isImmortal = true;
	/// <summary>
	/// While true, each coin adds 2 to the run total instead of 1.
	/// </summary>
	public bool isDoubleCoins = true;

	/// <summary>
	/// Colliders are looked up by GameObject name. Element 2 has its height set to 10 by jump and
	/// back to 17 on landing on a plain "Ground" object.
	/// </summary>
	[Space]	public BoxCollider2D[] boxColliders;

	[Space]
	[SerializeField]	public Vector3 characterPosition;

	/// <summary>
	/// pauseCharacter stores track 0's time scale here, and resumeCharacter writes it back, so
	/// resume must follow a pause.
	/// </summary>
	public float prePauseTimeScale;

	/// <summary>
	/// Unity calls OnEnable before Start on the first activation, when the components are not
	/// cached yet. This flag skips the reset in that first OnEnable.
	/// </summary>
	private bool firstRun = true;

	/// <summary>
	/// Makes showDialogAfterDeath act only once per run, even though several death paths and
	/// repeated ground contacts call it. StartMoving clears it.
	/// </summary>
	private bool afterDeathDialogLock;

	private void OnEnable ()
	{
		// Only a later re-activation takes this branch, after Start has already cached the
		// components that resetCharacter uses.
		if (!firstRun) {
			swordAnimation.gameObject.SetActive (false);

			characterPosition = transform.localPosition;

			resetCharacter ();
		}
	}

	// Use this for initialization
	void Start ()
	{
		meshRenderer = GetComponent<MeshRenderer> ();
		rigidBody = GetComponent<Rigidbody2D> ();
		skeletonAnimation = GetComponent<SkeletonAnimation> ();

		// Both skeletons send completion events to the same handler, which tells the clips apart
		// by animation name.
		skeletonAnimation.state.Complete += ((TrackEntry trck) => OnAnimationComplete(trck));
		swordAnimation.state.Complete += ((TrackEntry trck) => OnAnimationComplete(trck));

		swordAnimation.gameObject.SetActive (false);

		characterPosition = transform.localPosition;

		resetCharacter ();

		firstRun = false;
	}

	/// <summary>
	/// Handles kept so that a new jump or power-up stops the running coroutine instead of running
	/// alongside it. immortalityCoroutine is shared by the immortality pickup and the damage grace
	/// period.
	/// </summary>
	private Coroutine jumpAnimCoroutine;
	private Coroutine immortalityCoroutine;
	private Coroutine doubleCoinsCoroutine;

	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.W))
			jump ();

		if (Input.GetKeyDown (KeyCode.DownArrow))
			slide ();

		
		if (Input.GetKeyDown (KeyCode.K))
			swing ();
		
		// Every 20th frame while running, x and z are snapped back to the anchor and the current y
		// is kept, which undoes sideways drift from physics. For example, if the transform x has
		// drifted to -5.8, it returns to the anchor x.
		if(isMoving && Time.frameCount % 20 == 0){
			characterPosition.y = transform.localPosition.y;
			transform.localPosition = characterPosition;
		}
	}

	/// <summary>
	/// Starts a new run: it enables the running torso collider, loops RUN and resets every state
	/// flag, including the power-up flags and the dialog lock.
	/// </summary>
	public void StartMoving(){
		setActiveColliderByName (true, "TorsoCollider");
		setActiveColliderByName (false, "TorsoColliderDead");
		
		skeletonAnimation.state.SetAnimation (0, "RUN", true);
		
		isMoving = true;
		isImmortal = false;
		isDoubleCoins = false;
		isDoubleJump = false;
		isOnTheGround = true;
		isInSlideLock = false;
		isSliding = false;
		isJump = false;
		isDead = false;
		afterDeathDialogLock = false;
	}

	/// <summary>
	/// Crash handling passes false so the current animation keeps playing while movement stops.
	/// </summary>
	public void StopMoving(bool clearTrack = true){
		if (clearTrack) {
			skeletonAnimation.state.ClearTrack (0);
		}
		
		isMoving = false;
	}

	/// <summary>
	/// Returns the character to its idle start. It hides both power-up bars, restores the mass,
	/// enables all colliders and then turns off both torso colliders. STAND is queued after
	/// whatever is on track 0.
	/// </summary>
	public void resetCharacter ()
	{
		StopMoving ();
		MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive (false);
		MainController.i.gameWorldController.doubleCoinsIndicator.enabled = false;

		MainController.i.gameWorldController.imortalityBarHolder.SetActive (false);
		MainController.i.gameWorldController.immortalityIndicator.enabled = false;

		rigidBody.mass = 2;
		setCollidersActive (true);
		setActiveColliderByName (false, "TorsoCollider");
		setActiveColliderByName (false, "TorsoColliderDead");
		
		skeletonAnimation.state.AddAnimation (0, "STAND", true, 0);

		transform.localPosition = new Vector3 (-5.97f, -2.95f, 0);
	}

	/// <summary>
	/// Pausing is refused once the character is dead.
	/// </summary>
	public bool CanPause{
		get{
			return !isDead;
		}
	}

	/// <summary>
	/// Assumes track 0 has a current entry, and restores the time scale saved by pauseCharacter.
	/// </summary>
	public void resumeCharacter(){
		skeletonAnimation.state.GetCurrent (0).TimeScale = prePauseTimeScale;
		rigidBody.mass = 2;
		rigidBody.WakeUp ();
	}

	/// <summary>
	/// Freezes the animation with a time scale of 0 and stops the physics by setting the mass to 0
	/// and putting the body to sleep.
	/// </summary>
	public void pauseCharacter(){
		Debug.Log ("Pause character");

		prePauseTimeScale = skeletonAnimation.state.GetCurrent (0).TimeScale;
		skeletonAnimation.state.GetCurrent (0).TimeScale = 0;
		
		rigidBody.mass = 0;
		rigidBody.Sleep ();
	}

	/// <summary>
	/// Same as a reset, but the character is placed 8 units further left (x -13.97 instead of
	/// -5.97).
	/// </summary>
	public void reviveCharacter ()
	{
		resetCharacter ();
		transform.localPosition = new Vector3 (-13.97f, -2.95f, 0);
	}

	/// <summary>
	/// Polls each frame until track 0 passes the given frame at 30 fps. For 17 that is 17/30 ≈
	/// 0.567s. The pose is then frozen only if the slide lock is still held, because SlideExit may
	/// already have released it.
	/// </summary>
	IEnumerator pauseAnimationAtFrame (int frame)
	{
		while (skeletonAnimation.state.GetCurrent (0).TrackTime < frame / 30.0f) {
			yield return new WaitForEndOfFrame ();
		}

		if (isInSlideLock) {
			skeletonAnimation.state.GetCurrent (0).TimeScale = 0;
		}
	}

	/// <summary>
	/// Moves the character left by delta, which matches a leftward world shift.
	/// </summary>
	public void moveCharacterTransform (float delta)
	{
		transform.localPosition -= new Vector3 (delta, 0, 0);
	}
		
	/// <summary>
	/// Pickups are recognised by tag, slide zones by object name, and enemies by the "Enemy" tag
	/// prefix.
	/// </summary>
	void OnTriggerEnter2D (Collider2D trigger)
	{
		
		if (trigger.tag == "Immortality") {
			
			// The collider is disabled at once so the pickup cannot trigger again while its tween
			// plays.
			trigger.gameObject.GetComponent<Collectable> ().disableCollider ();

			// After 0.5s the pickup is removed from the obstacle container's movables list, and
			// the object is destroyed one frame later. The null check covers a pickup that is
			// already gone by then.
			StartCoroutine (lateObjectDestroyer (trigger.gameObject, 0.5f, ()=>{
				if(trigger != null)
					MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());
			}));
			trigger.gameObject.GetComponent<DOTweenAnimation> ().DOPlay ();

			if (immortalityCoroutine != null)
				StopCoroutine (immortalityCoroutine);
			// Restarting gives a full new duration. A stopped coroutine never runs its
			// end-of-effect code, so the new one turns the effect off when it finishes.
			immortalityCoroutine = StartCoroutine (startPowerUpCoroutine (1));

			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.POWER_UP);

			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.USE_BONUS, -1);
			MainController.i.gameWorldController.usedBonus = true;
		}

		if (trigger.tag == "Life") {
		
			trigger.gameObject.GetComponent<Collectable> ().disableCollider ();

			StartCoroutine (lateObjectDestroyer (trigger.gameObject, 0.5f, ()=>{
				if(trigger != null)
					MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());
			}));
			trigger.gameObject.GetComponent<DOTweenAnimation> ().DOPlay ();

			MainController.i.gameWorldController.addLife ();

			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.POWER_UP);

			AchievementsController.i.processAchievement (1, new AchievementsController.AchievementType[]{AchievementsController.AchievementType.LIVES, AchievementsController.AchievementType.USE_BONUS});
			MainController.i.gameWorldController.usedBonus = true;
		}

		if (trigger.tag == "DoubleCoin") {

			trigger.gameObject.GetComponent<Collectable> ().disableCollider ();

			StartCoroutine (lateObjectDestroyer (trigger.gameObject, 0.5f, ()=>{
				if(trigger != null)
					MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());
			}));
			trigger.gameObject.GetComponent<DOTweenAnimation> ().DOPlay ();

			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.POWER_UP);

			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.USE_BONUS, -1);
			MainController.i.gameWorldController.usedBonus = true;

			if (doubleCoinsCoroutine != null)
				StopCoroutine (doubleCoinsCoroutine);
			// Type 0 is the double-coins countdown. A second pickup restarts the timer instead of
			// stacking.
			doubleCoinsCoroutine = StartCoroutine (startPowerUpCoroutine (0));
		}

		if (trigger.tag == "Coin") {
			
			StartCoroutine (lateObjectDestroyer (trigger.gameObject, 0.25f, ()=>{
				if(trigger != null)
					MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());
			}));
			trigger.gameObject.GetComponent<DOTweenAnimation> ().DOPlay ();

			// For example, with double coins active and a total of 10, one coin brings the total
			// to 12, and the text shows the new total.
			MainController.i.gameWorldController.COINS_COLLECTED += isDoubleCoins ? 2 : 1;
			MainController.i.gameWorldController.coinsText.text = MainController.i.gameWorldController.COINS_COLLECTED+string.Empty;

			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.COINS);

			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.COIN);
		}

		// Enters the low slide zone only while sliding and not immortal. The trigger object is
		// deactivated so it fires once, and the pose freezes at frame 17.
		if (trigger.name == "SlideEnter" && !isInSlideLock && !isImmortal && isSliding) {
			isInSlideLock = true;
			
			StartCoroutine (pauseAnimationAtFrame (17));
			trigger.gameObject.SetActive (false);
		}

		// Restoring the time scale to 1 lets SLIDE finish, and its completion then calls
		// afterSlideAnimation.
		if (trigger.name == "SlideExit" && isInSlideLock && !isImmortal) {
			isInSlideLock = false;
			skeletonAnimation.state.GetCurrent (0).TimeScale = 1f;
		}
		
		// Enemy tags that contain "Crash_Trip" are skipped here and left to the collision handler.
		if (trigger.gameObject.tag.StartsWith("Enemy") && !isDead) {

			if (trigger.gameObject.tag.Contains ("Crash_Trip")) {
				return;
			}

				MainController.i.gameWorldController.noEnemyHits = false;
				
				// A life is taken only if the character is not immortal and has lives left. If the
				// character is immortal or lives remain, it survives. For example, with LIVES at 0
				// and no immortality, nothing is removed, the check fails, and the death path
				// below runs.
				if(!isImmortal && MainController.i.gameWorldController.LIVES > 0)
					MainController.i.gameWorldController.removeLife();
				
				if(isImmortal || MainController.i.gameWorldController.LIVES > 0){

					// A survived hit without immortality starts a 2-second grace period (type 2),
					// so the next contacts cost nothing.
					if (!isImmortal) {
						if (immortalityCoroutine != null)
							StopCoroutine (immortalityCoroutine);
						immortalityCoroutine = StartCoroutine (startPowerUpCoroutine (2));
						SoundManager.i.playCharacterSound (SoundManager.CharacterSound.TAKE_DAMAGE);
					}
					
					if (trigger.transform.GetComponent<Obstacle> () != null){
						trigger.transform.GetComponent<Obstacle>().disableColliders();
					}
					
					blinkCharacter();

				
				// Disables the colliders of the parent Obstacle too, so the same obstacle does not
				// hit twice.
				if (trigger.transform.parent.GetComponent<Obstacle> () != null){
						trigger.transform.parent.GetComponent<Obstacle>().disableColliders();
					}
					
				return;
			}
			
			// Death by enemy: the running colliders are swapped for the dead torso collider, the
			// world is stopped and the dialog is shown.
			isDead = true;

			setActiveColliderByName (false, "TorsoCollider");
			setActiveColliderByName (false, "FootRCollider");
			setActiveColliderByName (false, "FootLCollider");
			setActiveColliderByName (true, "TorsoColliderDead");
			skeletonAnimation.state.SetAnimation (0, "BUCHNUTIE", false);
			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.TAKE_DAMAGE);
			
			MainController.i.stopGameWorld();
			showDialogAfterDeath();

			Debug.Log ("Enemy kill me "+trigger.gameObject.name + " "+ trigger.attachedRigidbody.name);
		}
	}

	/// <summary>
	/// Offers a continue only if the coins from this run plus the saved coins cover the price at
	/// continuePrices[continueCount]. For example, with a count of 0 the price is 50, and 30 run
	/// coins plus 25 saved coins (55) open the continue dialog.
	/// </summary>
	private void showDialogAfterDeath ()
	{
		if (afterDeathDialogLock) {
			return;
		}

		afterDeathDialogLock = true;

		SoundManager.i.playCharacterSound (SoundManager.CharacterSound.DEFEAT);

		MainController.i.gameWorldController.pauseBtn.DOScale (0, 0.15f);
		
		if (MainController.i.gameWorldController.COINS_COLLECTED + PlayerController.Data.coins >= GameConfig.continuePrices [MainController.i.gameWorldController.continueCount]) {
			MainController.i.gameWorldController.continueDialog.ShowDialog (0.25f);
		} else {
			MainController.i.gameWorldController.resultDialog.ShowDialog (0.25f);
		}
	}

	/// <summary>
	/// Sword kills are handled first. Any contact that involves a Sword collider then ends the
	/// method, so a sword swing never counts as a crash.
	/// </summary>
	void OnCollisionEnter2D (Collision2D collision)
	{
		
		ContactPoint2D[] contact = collision.contacts;

		if (collision.gameObject.tag.StartsWith ("Enemy") && !isDead) {
			var enemy = collision.gameObject.GetComponent<Enemy> ();
			if (!enemy.isDead) {
				for (var i = 0; i < contact.Length; i++) {

					// For this callback, otherCollider is the character-side collider and collider
					// is the enemy's, so this checks for the sword touching the enemy.
					if (contact [i].otherCollider.tag.StartsWith ("Sword") && contact [i].collider.tag.StartsWith ("Enemy")) {
						
						enemy.isDead = true;
						Debug.Log ("Hit enemy: " + contact [i].collider.gameObject.name + " " + contact [i].otherCollider.gameObject.name);
						enemy.PlayDeathAnimation ();
						enemy.disableColliders();
						enemy.bloodParticles.Play ();

						AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.KILL);

						MainController.i.gameWorldController.ENEMIES_KILLED++;

						SoundManager.i.playCharacterSound (SoundManager.CharacterSound.HIT_ENEMY);

						break;
					}
				}
			}
		}

		for (var i = 0; i < contact.Length; i++) {

			if (contact [i].otherCollider.tag.StartsWith ("Sword")) {
				return;
			}
		}

		// Obstacles with a Crash prefix: a survivable hit returns early with a grace period. Holes
		// skip the life loss and the survival branch. Otherwise movement stops, and the
		// tag-specific blocks below apply the death.
		if (collision.gameObject.tag.StartsWith ("Crash") && !isDead) {
			
			
			if (collision.gameObject.tag.StartsWith ("Crash_Trip")) {
				AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.TRIP);
			}

			if (!isImmortal && MainController.i.gameWorldController.LIVES > 0 && !collision.gameObject.tag.StartsWith ("Crash_Hole"))
				MainController.i.gameWorldController.removeLife ();

			if (isImmortal || MainController.i.gameWorldController.LIVES > 0) {

				if (!collision.gameObject.tag.StartsWith ("Crash_Hole")) {

					if (!isImmortal) {
						if (immortalityCoroutine != null)
							StopCoroutine (immortalityCoroutine);
						immortalityCoroutine = StartCoroutine (startPowerUpCoroutine (2));
						SoundManager.i.playCharacterSound (SoundManager.CharacterSound.TAKE_DAMAGE);
					}
				
					// Both the parent and the grandparent are checked for an Obstacle, so its
					// colliders get disabled whichever level holds it.
					if (collision.transform.parent.GetComponent<Obstacle> () != null) {
						collision.transform.parent.GetComponent<Obstacle> ().disableColliders ();
					}
					if (collision.transform.parent.parent.GetComponent<Obstacle> () != null) {
						collision.transform.parent.parent.GetComponent<Obstacle> ().disableColliders ();
					}
					
					blinkCharacter ();
					
					return;
				}
			}
			Debug.Log ("Crash... TAG: " + collision.gameObject.tag);
			// false keeps the current track, so the death animations set below replace it
			// directly.
			StopMoving (false);
		}

		// Falling into a hole removes every life and disables all colliders, including the dead
		// torso, so the body drops down and left through the level.
		if (collision.gameObject.tag == "Crash_Hole" && !isDead) {
			isDead = true;

			MainController.i.gameWorldController.removeAllLives ();

			setActiveColliderByName (false, "TorsoCollider");
			setActiveColliderByName (false, "FootRCollider");
			setActiveColliderByName (false, "FootLCollider");
			setActiveColliderByName (false, "TorsoColliderDead");
			rigidBody.velocity = new Vector2 (-1, -5);
			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.TAKE_DAMAGE);
			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.FALL);

			skeletonAnimation.state.SetAnimation (0, "STAND", false);
			
			MainController.i.stopGameWorld();
			showDialogAfterDeath();
		}

		
		
		// While running, the foot colliders are disabled. Contact by a foot or the torso kills:
		// standing, the character is launched with (2, 13.3) into PODKNUTIE, and sliding, the
		// slide pose is frozen at 0.4s. The world keeps running until the dead torso hits the
		// ground.
		if (collision.gameObject.tag == "Crash_Trip" && !isDead) {
			if (!isSliding) {
				setActiveColliderByName (false, "FootRCollider");
				setActiveColliderByName (false, "FootLCollider");
			}

			for (var i = 0; i < contact.Length; i++) {

				if (contact [i].otherCollider.name == "FootLCollider" ||
				   contact [i].otherCollider.name == "FootRCollider" ||
				   contact [i].otherCollider.name == "TorsoCollider" ||
				   (isSliding && contact [i].otherCollider.name.StartsWith("Foot"))) {
				
					isDead = true;
					setActiveColliderByName (false, "TorsoCollider");
					Debug.Log ("TRIP");
					
					if (!isSliding) {
						rigidBody.velocity = new Vector2 (2, 13.3f);
						skeletonAnimation.state.SetAnimation (0, "PODKNUTIE", false);	
					} else {
						skeletonAnimation.state.GetCurrent(0).TrackTime = 0.4f;
						skeletonAnimation.state.GetCurrent(0).TimeScale = 0;
					}
					SoundManager.i.playCharacterSound (SoundManager.CharacterSound.TAKE_DAMAGE);

				
					setActiveColliderByName (true, "TorsoColliderDead");
				}
			}
		}
		// A bump kills at once, with the same collider swap and death animation as an enemy hit.
		if (collision.gameObject.tag == "Crash_Bump" && !isDead) {
			isDead = true;

			Debug.Log ("Crash bump");

			setActiveColliderByName (false, "TorsoCollider");
			setActiveColliderByName (false, "FootRCollider");
			setActiveColliderByName (false, "FootLCollider");
			setActiveColliderByName (true, "TorsoColliderDead");
			skeletonAnimation.state.SetAnimation (0, "BUCHNUTIE", false);
			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.WALL_HIT);
			
			MainController.i.stopGameWorld();
			showDialogAfterDeath();
		}
		
		// While rising from a jump, ground contacts are ignored. Only a plain "Ground" tag
		// restores collider 2 to its running height of 17.
		if (collision.gameObject.tag.StartsWith ("Ground")) { // if stand on the groud
		
			if (isJump && !isDead)
				return;
			
			if(collision.gameObject.tag == "Ground")
				boxColliders[2].size = new Vector2(boxColliders[2].size.x, 17);
			
			// A dead body lands when TorsoColliderDead touches the ground. That stops the world
			// and shows the dialog, and repeated calls do nothing because of the dialog lock.
			if(isDead){
				for (var i = 0; i < contact.Length; i++) {
					if(contact[i].otherCollider.name == "TorsoColliderDead"){
				
						MainController.i.stopGameWorld();
						showDialogAfterDeath();
					}
				}
			}

			// Only a real landing changes the animation: RUN with a 0.3s blend while moving,
			// otherwise STAND.
			if (!isOnTheGround && !isDead) {
				if (isMoving) {
					TrackEntry trackEntry = skeletonAnimation.state.SetAnimation (0, "RUN", true);
					trackEntry.MixDuration = 0.3f;
				} else {
					skeletonAnimation.state.SetAnimation (0, "STAND", true);
				}
			}
			
			isDoubleJump = false;
			isOnTheGround = true;
		}
		
	}
		
	/// <summary>
	/// Plays JUMP 2 and checks it every frame. At 0.27s isJump is cleared so landings count, and
	/// from 0.81s the fall is forced at -9.5. It stops early on landing or death, and if the clip
	/// passes 0.9s in the air it is frozen.
	/// </summary>
	private IEnumerator jumpAnim()
	{
		TrackEntry trackEntryJump = skeletonAnimation.state.SetAnimation(0, "JUMP 2", false);
		
		float whenToEnd = 0.9f;
		
		trackEntryJump.timeScale = 1;
		while (trackEntryJump.AnimationTime <= whenToEnd)
		{
			if(isOnTheGround || isDead){
				yield break;
			}
			
			if (trackEntryJump.AnimationTime >= whenToEnd * 0.3f)
			{
				isJump = false;
			}
			
			if (trackEntryJump.AnimationTime >= whenToEnd * 0.9f)
			{
				rigidBody.velocity = new Vector2(0, -9.5f);
			}
			
			yield return new WaitForEndOfFrame();
			
			if(isOnTheGround || isDead){
				yield break;
			}
		}
		
		trackEntryJump.timeScale = 0;
	}

	/// <summary>
	/// A jump is refused while dead or slide-locked, and only one air jump is allowed. The air jump
	/// launches at 10.5 instead of 8.5 and shrinks collider 2 to height 10. Jumping out of a slide
	/// restores the running pose and the torso collider.
	/// </summary>
	public void jump ()
	{
		if (isDead || isInSlideLock)
			return;
		
		if (!isOnTheGround && isDoubleJump) // do double jump only onec
			return;
		
		if (!isOnTheGround)	{
			isDoubleJump = true;	
			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.DOUBLE_JUMP);
			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.DOUBLE_JUMP);
		}
		else{
			SoundManager.i.playCharacterSound (SoundManager.CharacterSound.JUMP);
			AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.JUMP);
		}

		
		isOnTheGround = false;
		isJump = true;
		
		if(jumpAnimCoroutine != null){
			StopCoroutine(jumpAnimCoroutine);	
		}

		jumpAnimCoroutine = StartCoroutine(jumpAnim());

		boxColliders[2].size = new Vector2(boxColliders[2].size.x, 10);

		if (!isDoubleJump) {
			rigidBody.velocity = new Vector2 (0, 8.5f); // for single jump
		} else {
			rigidBody.velocity = new Vector2 (0, 10.5f); // for double jump
		}

		if (isSliding) { // if we jump from sliding
			afterSlideAnimation ();
		}
		
	}
	
	/// <summary>
	/// A slide is allowed only on the ground and not while already sliding. Both torso colliders
	/// are disabled, and SLIDE plays once, after which OnAnimationComplete restores the running
	/// state unless the slide is locked.
	/// </summary>
	public void slide(){
		if (isDead)
			return;
		
		if (!isOnTheGround || isSliding)
			return;

		AchievementsController.i.processAchievement (1, AchievementsController.AchievementType.SLIDE);

		SoundManager.i.playCharacterSound (SoundManager.CharacterSound.SLIDE);

		isSliding = true;
		
		setActiveColliderByName (false, "TorsoCollider");
		setActiveColliderByName (false, "TorsoColliderDead");
		
		skeletonAnimation.state.SetAnimation (0, "SLIDE", false);
	}

	/// <summary>
	/// Blocked while dead or sliding. The sword object is hidden again when its one-shot clip
	/// completes.
	/// </summary>
	public void swing(){
		if (isDead || isSliding)
			return;
		
		SoundManager.i.playCharacterSound (SoundManager.CharacterSound.ATTACK);

		swordAnimation.gameObject.SetActive (true);
		swordAnimation.state.SetAnimation (0, "animation", false);
	}

	void afterSlideAnimation ()
	{
		if (isMoving) {
			skeletonAnimation.state.SetAnimation (0, "RUN", true);
		} else {
			skeletonAnimation.state.SetAnimation (0, "STAND", false);	
		}

		setActiveColliderByName (true, "TorsoCollider");
		isSliding = false;
	}

	/// <summary>
	/// A slide ends normally only if the character is alive and not locked. Finishing PODKNUTIE
	/// clears isSliding.
	/// </summary>
	void OnAnimationComplete (TrackEntry trck)
	{
		if (trck.animation.name == "SLIDE" && !isDead && !isInSlideLock)
			afterSlideAnimation ();

		if (trck.animation.name == "animation") {
			swordAnimation.gameObject.SetActive (false);
		}

		if (trck.animation.name == "PODKNUTIE") {
			isSliding = false;
		}
	}

	// set active all colliders
	void setCollidersActive (bool active)
	{
		for (int i = 0; i < boxColliders.Length; i++) {
			boxColliders [i].enabled = active;
		}
	}

	// set active only collider by name
	void setActiveColliderByName (bool active, string name)
	{
		// Colliders are matched by their GameObject name, so every match is changed and an unknown
		// name changes nothing.
		for (int i = 0; i < boxColliders.Length; i++) {
			
			if (boxColliders [i].name == name) {
				boxColliders [i].enabled = active;
			}
		}
	}

	/// <summary>
	/// Type 0 is double coins, 1 is the immortality pickup and 2 is a 2s damage grace. The duration
	/// is turned into a frame count using the current deltaTime: 4s + level 1 × 2s = 6s, which at
	/// 0.0167s per frame gives about 360 frames. The bar width is then shrunk by
	/// preferredWidth/steps each frame, and the countdown stops while the pause dialog is visible.
	/// </summary>
	private IEnumerator startPowerUpCoroutine (int type)
	{
		int steps = 0;
		float prefferedWidth = 0;
		float widthDelta = 0;

		if (type == 0) {
			MainController.i.gameWorldController.doubleCoinsIndicator.enabled = true;
			MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive (true);
			
			isDoubleCoins = true;
			
			steps = GameConfig.powerUpDurationSec + PlayerController.Data.doubleCoinsUpgradeLevel * GameConfig.powerUpUpgradeIncSec;
			steps = (int)(steps / Time.deltaTime);

			prefferedWidth = MainController.i.gameWorldController.doubleCoinsBar.GetComponent<UnityEngine.UI.Image> ().preferredWidth;
			widthDelta = prefferedWidth / steps;
			MainController.i.gameWorldController.doubleCoinsBar.sizeDelta = new Vector2 (prefferedWidth, 53);
			for (int i = 0; i < steps; i++) {
			
				MainController.i.gameWorldController.doubleCoinsBar.sizeDelta -= new Vector2 (widthDelta, 0);
				yield return new WaitForEndOfFrame ();

				while (MainController.i.gameWorldController.pauseDialog.dialogVisible) {
					yield return new WaitForEndOfFrame();
				}
			}
			MainController.i.gameWorldController.doubleCoinsBar.sizeDelta = new Vector2 (0, 53);
			
			isDoubleCoins = false;
			MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive (false);
			MainController.i.gameWorldController.doubleCoinsIndicator.enabled = false;
		} else if (type == 1) {
			MainController.i.gameWorldController.immortalityIndicator.enabled = true;
			MainController.i.gameWorldController.imortalityBarHolder.SetActive (true);

			isImmortal = true;

			steps = GameConfig.powerUpDurationSec + PlayerController.Data.immortalityUpgradeLevel * GameConfig.powerUpUpgradeIncSec;
			steps = (int)(steps / Time.deltaTime);

			prefferedWidth = MainController.i.gameWorldController.imortalityBar.GetComponent<UnityEngine.UI.Image> ().preferredWidth;
			widthDelta = prefferedWidth / steps;
			MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2 (prefferedWidth, 53);
			for (int i = 0; i < steps; i++) {
			
				MainController.i.gameWorldController.imortalityBar.sizeDelta -= new Vector2 (widthDelta, 0);
				yield return new WaitForEndOfFrame ();
				while (MainController.i.gameWorldController.pauseDialog.dialogVisible) {
					yield return new WaitForEndOfFrame();
				}
			}
			
			MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2 (0, 53);
			
			isImmortal = false;
			MainController.i.gameWorldController.imortalityBarHolder.SetActive (false);
			MainController.i.gameWorldController.immortalityIndicator.enabled = false;
		} else if (type == 2) {
			MainController.i.gameWorldController.immortalityIndicator.enabled = true;
			MainController.i.gameWorldController.imortalityBarHolder.SetActive (true);

			isImmortal = true;
			
			steps = 2;
			steps = (int)(steps / Time.deltaTime);

			prefferedWidth = MainController.i.gameWorldController.imortalityBar.GetComponent<UnityEngine.UI.Image> ().preferredWidth;
			widthDelta = prefferedWidth / steps;
			MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2 (prefferedWidth, 53);
			for (int i = 0; i < steps; i++) {
			
				MainController.i.gameWorldController.imortalityBar.sizeDelta -= new Vector2 (widthDelta, 0);
				yield return new WaitForEndOfFrame ();
				while (MainController.i.gameWorldController.pauseDialog.dialogVisible) {
					yield return new WaitForEndOfFrame();
				}
			}
			MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2 (0, 53);
			
			isImmortal = false;
			MainController.i.gameWorldController.imortalityBarHolder.SetActive (false);
			MainController.i.gameWorldController.immortalityIndicator.enabled = false;
		}

		// Played only when a countdown runs to its end, not when it is stopped early.
		SoundManager.i.playCharacterSound (SoundManager.CharacterSound.POWER_UP_OFF);
	}

	/// <summary>
	/// Waits, runs the callback, waits one more frame and then destroys the object, so the callback
	/// sees the object still alive.
	/// </summary>
	private IEnumerator lateObjectDestroyer(GameObject go, float timeToDestroy, System.Action onComplete = null){
		yield return new WaitForSeconds (timeToDestroy);
		
		if(onComplete != null)
			onComplete();
		
		yield return new WaitForEndOfFrame();
		
		Destroy (go);
	}

	/// <summary>
	/// Same wait, callback, frame delay and destroy sequence as lateObjectDestroyer.
	/// </summary>
	private IEnumerator lateObjectDestroyerPool(GameObject go, float timeToDestroy, System.Action onComplete = null){
		yield return new WaitForSeconds (timeToDestroy);
		
		if(onComplete != null)
			onComplete();
		
		yield return new WaitForEndOfFrame();
		
		Destroy (go);
	}

	public virtual void blinkCharacter() {
		StartCoroutine(CharacterBlinking());
	}
	
	/// <summary>
	/// Ten hide-and-show cycles of 0.1s each make about 1s of flicker, and the renderer always ends
	/// visible.
	/// </summary>
	IEnumerator CharacterBlinking()
	{
		for (var i = 0; i < 10; i++) {
			meshRenderer.enabled = false;
			yield return new WaitForSeconds (0.05f);
			meshRenderer.enabled = true;
			yield return new WaitForSeconds (0.05f);
		}
	}
	

}
