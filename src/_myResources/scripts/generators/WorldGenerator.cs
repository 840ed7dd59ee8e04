/*
 * Procedural world generator attached next to a GameWorldController. The distance overload of
 * notifyGenerator advances the difficulty tier, which raises the speed, and it re-arms
 * raised-ground generation. The container overload is called per container type and appends or
 * recycles pieces. Its branches trigger one another: a ground hole starts obstacle generation,
 * raised ground can start obstacles, and obstacles can start raised ground. Shared flags such as
 * generateGroundHole, generateRaisedGround and lastPowerUp link these calls, so the order in which
 * containers are notified affects what appears.
 */
using UnityEngine;

public class WorldGenerator : MonoBehaviour {
	/// <summary>
	/// Looked up in Awake from the same GameObject. It gives access to every container, the total
	/// distance, the lives and the speed changes.
	/// </summary>
	private GameWorldController containers;

	private LevelTiers levelTier = LevelTiers.TIER_1;
	private enum LevelTiers{
		TIER_1,
		TIER_2,
		TIER_3,
		TIER_4
	}
	[Space]
	[Header("Per tier configuration")]
	public int[] tierStartDistance = new int[]{
		0,
		30,
		75,
		125
	};
	/// <summary>
	/// Indexed by tier. SpeedPerTier is passed to increaseSpeed on each tier change.
	/// ObstacleDistancesPerTier holds the min (x) and max (y) random gap before the next obstacle.
	/// </summary>
	public float[] SpeedPerTier = new float[4];			//in meters!!!
	public Vector2[] ObstacleDistancesPerTier = new Vector2[4]; //using meters too!

	public int minDistanceBetweenRG_M = 50;
	public bool generateRaisedGround = true;

	[Space]
	public float positionOfTheLastRG_M = 0f;
	public bool generateGroundHole = false;

	[Space]
	public float minDistanceBetweenPowerUP_M = 25f;
	/// <summary>
	/// The 0–99 roll that chose the last power-up, or -1 before any. The bands below 30, 30–69 and
	/// 70 or more tell canGetPowerUp and getPowerUp which kind was handed out last.
	/// </summary>
	private float lastPowerUp = -1f;
	public float lastPowerUpPosition_M = 0f;
	public bool generatePowerUp = false;

	private float lastBackgroundDistance = 0;
	/// <summary>
	/// While true, decor generation stops. bgWorldSize widens the decor gap by that many wall
	/// widths.
	/// </summary>
	private bool generateBackgroundWorld = false;
	private int bgWorldSize = 0;

	void Awake () {
		if(containers == null){
			containers = GetComponent<GameWorldController>();
		}
	}

	/// <summary>
	/// Returns tier, flags and positions to the start-of-run values. The speed itself is not
	/// touched here.
	/// </summary>
	public void resetWorldGenerator(){
		levelTier = LevelTiers.TIER_1;
		generateRaisedGround = true;
		generateGroundHole = false;
		positionOfTheLastRG_M = 0f;
		lastPowerUpPosition_M = 0f;
	}

	public void notifyGenerator(float distanceInMeters){
		//change level tier?
		if (tierStartDistance.Length > ((int)levelTier + 1) && distanceInMeters > tierStartDistance[((int)levelTier + 1)]) {
			if(levelTier == LevelTiers.TIER_1){
				levelTier = LevelTiers.TIER_2;
				containers.increaseSpeed(SpeedPerTier[(int)levelTier],2f);
				Debug.Log("Change level tier to: "+levelTier+" "+distanceInMeters);
			}
			else if(levelTier == LevelTiers.TIER_2){
				levelTier = LevelTiers.TIER_3;
				containers.increaseSpeed(SpeedPerTier[(int)levelTier],2f);
				Debug.Log("Change level tier to: "+levelTier+" "+distanceInMeters);
			}
			else if(levelTier == LevelTiers.TIER_3){
				levelTier = LevelTiers.TIER_4;
				containers.increaseSpeed(SpeedPerTier[(int)levelTier],2f);
				Debug.Log("Change level tier to: "+levelTier+" "+distanceInMeters);
			}
		}
		
		//periodically generate raised ground
		if(positionOfTheLastRG_M + minDistanceBetweenRG_M < distanceInMeters){
			// Re-armed once more than minDistanceBetweenRG_M meters have passed since the last
			// raised ground. The obstacle branch consumes it, but only above TIER_1.
			generateRaisedGround = true;
		}

	}

	/// <summary>
	/// True if any non-null movable in the given containers has its left or right edge strictly
	/// inside (xStart, xEnd). A piece whose edges both lie outside while it covers the whole range
	/// is not counted.
	/// </summary>
	private bool isSomethingInRange(float xStart, float xEnd, AbstractContainer[] containers){
		bool somethingInRange = false;
		for(int i=0; i<containers.Length; i++){
			for(int j=0; j<containers[i].movables.Count; j++){
				if(containers[i].movables[j] != null){
					if((containers[i].movables[j].getRightBoundPosition() > xStart 
					&& containers[i].movables[j].getRightBoundPosition() < xEnd)
					||(containers[i].movables[j].getLeftBoundPosition() > xStart
					&& containers[i].movables[j].getLeftBoundPosition() < xEnd)){
						somethingInRange = true;
					}
				}
			}
		}

		return somethingInRange;
	}

	public void notifyGenerator(AbstractContainer container){
		// Walls only recycle: the piece that left the screen is moved right after the last one.
		if(container is WallContainer){
			//no generation for walls so far
			container.pushRightAfterLastMovable(container.outOfScreen, 0);
		}
		//generate ground AND ground holes
		else if(container is GroundContainer){
			if(generateGroundHole){
				// A hole is made only when no obstacle or raised ground edge lies within one
				// ground width past the current last tile. Otherwise the flag stays set and later
				// tiles try again.
				if(!isSomethingInRange(container.getLastMovable().getRightBoundPosition(), container.getLastMovable().getRightBoundPosition()+container.getLastMovable().getWorldSize().x, new AbstractContainer[]{this.containers.obstacleContainer, this.containers.raisedGroundContainer})){
					((Ground)container.outOfScreen).setState(GroundContainer.GroundState.DAMAGED, container);
					container.pushRightAfterLastMovable(container.outOfScreen, 0);
					generateGroundHole = false;
					// The flag is cleared just before this call, so the obstacle branch, which
					// returns while a hole is pending, can place the next obstacle.
					notifyGenerator(containers.obstacleContainer);
				}
				else{
					((Ground)container.outOfScreen).setState(GroundContainer.GroundState.NORMAL, container);
					container.pushRightAfterLastMovable(container.outOfScreen, 0);
				}
			}
			else{
				((Ground)container.outOfScreen).setState(GroundContainer.GroundState.NORMAL, container);
				container.pushRightAfterLastMovable(container.outOfScreen, 0);
			}
		}
		else if(container is RaisedGroundContainer){
			RaisedGroundContainer rgContainer = container as RaisedGroundContainer;

			// A single remaining piece means the last run of platforms is almost done. Obstacles
			// restart and the current distance is recorded as the raised-ground position for the
			// re-arm check.
			if(rgContainer.getMovablesCount() == 1){
				notifyGenerator(containers.obstacleContainer);
				positionOfTheLastRG_M = containers.TOTAL_DISTANCE;
			}

			if(rgContainer.isThereRaisedGround()){
				return;
			}


			// Cleared before building, so the obstacle branch does not ask for another run while
			// this one exists.
			generateRaisedGround = false;

			//FIND THE POSITION
			float generateRGOnPosition = 0;
			// The run starts 8 units past the last obstacle's right edge, or at 8 if there is no
			// obstacle.
			if(containers.obstacleContainer.getLastMovable() != null){
				generateRGOnPosition = containers.obstacleContainer.getLastMovable().getRightBoundPosition();
			}

			//A D D   R / G
			float shift = 8;

			// A run is built as prefab [2], then 6 or 14 copies of prefab [1], then prefab [0],
			// each placed right after the previous one.
			rgContainer.addOnPosition(Instantiate(rgContainer.raisedGroundPrefabs[2], container.transform),generateRGOnPosition + shift, false);

			int numberOfPlatforms = (randomChance(50)) ? 6 : 14;
			for(int i=0; i<numberOfPlatforms; i++){
				rgContainer.addRightAfterLastMovable(Instantiate(rgContainer.raisedGroundPrefabs[1],container.transform));
			}

			rgContainer.addRightAfterLastMovable(Instantiate(rgContainer.raisedGroundPrefabs[0],container.transform));

			//obstacle holes
			float lengthOfRG = rgContainer.getLastMovable().t.localPosition.x - (generateRGOnPosition + shift) + rgContainer.getLastMovable().getWorldSize().x;
			// Example for 6 platforms: 6/3=2, so the spacing is half the length plus 1, and there
			// are 2 holes (a=0,1). For 14, 14/3≈4.67 gives 3.67 holes, and the loop runs a=0..3,
			// which places 4.
			float distanceBetweenHoles = lengthOfRG / (numberOfPlatforms / 3f) + 1;
			float countOfHoles = (numberOfPlatforms == 6) ? numberOfPlatforms / 3f: (numberOfPlatforms / 3f) - 1;

			int powerUpIndex = -1;
			if(canGetPowerUp(true)){
				// canGetPowerUp(true) skips the 1% roll and is held back only by the availability
				// check. The index is drawn from 0 up to the truncated hole count, which is 0–1
				// for 6 platforms and 0–2 for 14.
				powerUpIndex = Random.Range(0, (int)countOfHoles);
			}
			for(int a=0; a<countOfHoles; a++){
				if(a==powerUpIndex){
					// Placed at the hole's start and then lifted 3.8 up and shifted half its width
					// to the right.
					Movable powerUp = containers.obstacleContainer.addOnPosition(getPowerUp(container), generateRGOnPosition + shift + distanceBetweenHoles*a, true);
					powerUp.t.Translate(new Vector3(powerUp.getObjectWidth()/2,3.8f,0));
					Debug.Log("POWERUP NA POSCHODI");
				}
				else{
					if(randomChance(65)){
						// 65% of the other holes get a 3×2 grid of coins. Columns are 1.5 apart
						// around the centre, and rows sit at 3.6 and 5.1 above.
						for(int f=0; f<=1; f++){
							for(int g=-1; g<=1; g++){
					Movable collectible = containers.obstacleContainer.addOnPosition(Instantiate(containers.obstacleContainer.collectablePrefabs[0],containers.obstacleContainer.transform), generateRGOnPosition + shift + distanceBetweenHoles*a, true);
					collectible.t.Translate(new Vector3(collectible.getObjectWidth()/2 + g*1.5f,3.6f+(f*1.5f),0));
							}
						}
					}
					else{
						// The other 35% get an enemy raised 5.8.
						Movable enemy = containers.obstacleContainer.addOnPosition(Instantiate(containers.obstacleContainer.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), containers.obstacleContainer.transform), generateRGOnPosition + shift + distanceBetweenHoles*a, true);
						enemy.t.Translate(new Vector3(enemy.getObjectWidth()/2 , 5.8f,0));
					}
				}
			}
		}
		else if(container is DecorContainer){
			// Decor is spaced by a random gap of 9–24 units (int Random.Range excludes 25). The
			// gap grows by how far raised ground reaches past the last decor and by any
			// background-world width.
			if(generateBackgroundWorld){
				return;
			}
			DecorContainer decorContainer = container as DecorContainer;

			float decorOffsetWorld = Random.Range(9, 25);
			if(isAfurtherThanB(containers.raisedGroundContainer, container)){
				decorOffsetWorld += getDistanceBetweenAandB(containers.raisedGroundContainer, container);
			}
			if(bgWorldSize>0){
				decorOffsetWorld += this.containers.wallContainer.getLastMovable().getObjectWidth()*bgWorldSize;
			}

			// If the next decor would still fall short of the right camera edge, it is placed just
			// past that edge instead, so the gap does not leave empty space on screen.
			if(decorOffsetWorld + container.getLastMovable().getRightBoundPosition() + container.getLastMovable().getObjectWidth()/2 < MainController.CAMERA_W){
				container.addAfterRightScreenEdge(Instantiate(decorContainer.decorPrefabs[Random.Range(0,decorContainer.decorPrefabs.Length)], container.transform),0f);
			}
			else{
			container.addAfterLastRelative(Instantiate(decorContainer.decorPrefabs[Random.Range(0,decorContainer.decorPrefabs.Length)],container.transform), decorOffsetWorld);
			}
		}
		else if(container is ForegroundContainer){
			ForegroundContainer forContainer = container as ForegroundContainer;
			// Only one foreground run exists at a time. TIER_1 gets none.
			if(forContainer.isThereForeground()){
				return;
			}

			int howMany = 4;
			int howManyDecorsBellow = 2;
			// TIER_2 uses 4 middle pieces with 2 fillers between them. From TIER_3 on, there are 4
			// or 8 middles and 1 or 2 fillers (Range(1,3) yields 1 or 2).
			if(levelTier == LevelTiers.TIER_2){
				howMany = 4;
				howManyDecorsBellow = 2;
			}
			else if((int)levelTier >=2){
			howMany = (randomChance(50))?8:4;
			howManyDecorsBellow = Random.Range(1,3);
			}
			else{
				return;
			}

			// The run is prefab [0] placed 10 after the last piece, then each middle [1] followed
			// by fillers [2] (except after the last middle), then the end [3]. Example: 4 middles
			// with 2 fillers make 1+4+3*2+1=12 pieces.
			forContainer.addAfterLastRelative(Instantiate(forContainer.foregroundPrefabs[0],forContainer.transform),10f);
			for(int i=0; i<howMany; i++){
				forContainer.addRightAfterLastMovable(Instantiate(forContainer.foregroundPrefabs[1],forContainer.transform));
				if(i == howMany-1){
					continue;
				}
				for(int j=0;j<howManyDecorsBellow;j++){
					forContainer.addRightAfterLastMovable(Instantiate(forContainer.foregroundPrefabs[2],forContainer.transform));
				}
			}
			forContainer.addRightAfterLastMovable(Instantiate(forContainer.foregroundPrefabs[3],forContainer.transform));
		}
		//generate obstacles
		else if(container is ObstacleContainer){
			ObstacleContainer obsContainer = container as ObstacleContainer;
			// Recycled collectables trigger nothing, and nothing is placed while a ground hole is
			// pending.
			if(obsContainer.outOfScreen is Collectable || generateGroundHole){
				return;
			}
			// Stops once the last obstacle's right edge is past x 53.5, so generation stays a
			// bounded distance ahead.
			if(obsContainer.getLastMovable().getRightBoundPosition() > 53.5f){
				return;
			}
			Movable lastMovable = obsContainer.getLastMovable();

			//////calculate random offset
			float randomOffsetInMeters = 0;

			float helpConstantShift = 0;


			bool noJumpOver = false;


			// When neither raised ground nor a hole is present, half of the calls request a hole
			// instead of an obstacle. The ground branch then places it and calls back here.
			if(!containers.raisedGroundContainer.isThereRaisedGround() && !containers.groundContainer.isThereDamagedGround()){
					if(randomChance(50)){
						//don't genereate jump over obstacle before ground hole!
						generateGroundHole = true;
					}
			}

			if(generateGroundHole){
				return;
			}

			// helpConstantShift is still 0 here. The damaged-ground shift is added after this
			// line.
			randomOffsetInMeters = Random.Range(ObstacleDistancesPerTier[(int)levelTier].x, ObstacleDistancesPerTier[(int)levelTier].y) + helpConstantShift;

			float nextXStart = lastMovable.getRightBoundPosition() + randomOffsetInMeters;

			// Raised ground within 1 unit of the planned start limits the choice to types that
			// need no jump over.
			if(isSomethingInRange(nextXStart-1, nextXStart+1, new AbstractContainer[]{containers.raisedGroundContainer})){
				noJumpOver = true;
			}
			//jump off or next to the damaged ground
			if(containers.groundContainer.isThereDamagedGround()){
				// If the damaged tile reaches past the planned start, the obstacle is pushed 1.5
				// tile widths beyond the tile's right edge.
				Movable damagedMovable = containers.groundContainer.getDamagedGroundMovable();
				if(damagedMovable.getRightBoundPosition() > nextXStart){
					helpConstantShift = damagedMovable.getRightBoundPosition() - nextXStart + damagedMovable.getObjectWidth()*1.5f;
				}
			}

			randomOffsetInMeters += helpConstantShift;

			/////select which obstacle to generate
			Obstacle.ObstacleType obstacleType = getObstacleType(noJumpOver);

			//don't generate the same obstacles next to each other
			for(int i=0; obstacleType == ((Obstacle)lastMovable).type && i<2; i++){
				// Rerolled at most twice while it matches the previous obstacle's type, so a
				// repeat is still possible.
				obstacleType = getObstacleType(noJumpOver);
			}

			// Every type is first placed after the last obstacle at the computed offset. Stackable
			// and multi types may also get an item above them through addAboveLastRelative.
			switch(obstacleType){
			case Obstacle.ObstacleType.JUMP_OVER_STACKABLE:
				obsContainer.addAfterLastRelative(Instantiate(obsContainer.getObstaclePrefabFromType(obstacleType), container.transform), randomOffsetInMeters);
				// Stackable: a 75% chance of a coin on top. Otherwise a power-up if one is
				// allowed, or else an enemy set 0.91 below the usual reference.
				if(randomChance(75)){
					obsContainer.addAboveLastRelative(Instantiate(obsContainer.collectablePrefabs[0], container.transform), 0.75f);
				}
				else{
					// canGetPowerUp() defaults to the 1% random roll.
					if(!canGetPowerUp()){
						obsContainer.addAboveLastRelative(Instantiate(obsContainer.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), container.transform), -0.91f);
					}
					else{
						obsContainer.addAboveLastRelative(getPowerUp(container), 0.75f);
					}
				}
				break;
			case Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE:
			case Obstacle.ObstacleType.SLIDE_UNDER:
            case Obstacle.ObstacleType.SLIDE_AND_JUMP:
			case Obstacle.ObstacleType.ENEMY:
				obsContainer.addAfterLastRelative(Instantiate(obsContainer.getObstaclePrefabFromType(obstacleType), container.transform), randomOffsetInMeters);
				break;
			case Obstacle.ObstacleType.JUMP_OVER_MULTI:
				obsContainer.addAfterLastRelative(Instantiate(obsContainer.getObstaclePrefabFromType(obstacleType), container.transform), randomOffsetInMeters);
				// Multi: half the time an enemy (0.2) or a power-up (1.59) goes above it. The
				// other half places a coin at 1.59.
				if(randomChance(50)){
					if(!canGetPowerUp(false)){
						obsContainer.addAboveLastRelative(Instantiate(obsContainer.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), container.transform), 0.2f);
					}
					else{
						obsContainer.addAboveLastRelative(getPowerUp(container), 1.59f);
					}
				}
				else{
					obsContainer.addAboveLastRelative(Instantiate(obsContainer.collectablePrefabs[0], container.transform), 1.59f);
				}
				break;
			}
			////add coins
			float coinLX = obsContainer.getLastMovable().getLeftBoundPosition() - obsContainer.collectablePrefabs[0].getWorldSize().x*1.5f;
			float coinRX = lastMovable.getRightBoundPosition() + obsContainer.collectablePrefabs[0].getWorldSize().x*1.5f;
			float coinsLength = coinLX - coinRX;

			// About one coin per 1.35 units. Example: a gap of 6.75 gives 5 coins spaced 1.35
			// apart.
			int howMany = (int)(coinsLength/1.35f);
			float distaceBetweenCoins = coinsLength/howMany;

			if(canGetPowerUp(false)){
				//replace 1 coin with 2x coints or lif or immortality
				obsContainer.addOnPosition(getPowerUp(container),coinLX - howMany/2f*distaceBetweenCoins, true);
			}
			else{
				//CREATE COINS!
				for(int i=1; i<=howMany; i++){
					// Coins go leftward from coinLX, one spacing each. A power-up, when allowed,
					// takes the place of the whole row at its middle.
					obsContainer.addOnPosition(Instantiate(obsContainer.collectablePrefabs[0], container.transform), coinLX - i*distaceBetweenCoins, true);
				}
			}


			//GENERATE RAISED GROUND
			if((int)levelTier>0 && generateRaisedGround){
				// Raised ground never starts in TIER_1, even when the flag is set.
				notifyGenerator(containers.raisedGroundContainer);
			}
			
		}
	}

	/// <summary>
	/// The first test refuses when every kind looks unavailable: immortality active or given last,
	/// double coins active or given last, and lives equal to livesUpgradeLevel+1. Otherwise it
	/// allows a power-up once minDistanceBetweenPowerUP_M has passed since the last one, or on a
	/// random pass. The random pass always succeeds for raised ground and has a 1% chance
	/// elsewhere.
	/// </summary>
	private bool canGetPowerUp(bool raisedGround = false){
		bool randomSelection = (raisedGround) ? true : randomChance (1);
		if ((MainController.i.characterController.isImmortal || lastPowerUp < 30) && (MainController.i.characterController.isDoubleCoins || (lastPowerUp >= 30 && lastPowerUp <= 70)) && PlayerController.Data.livesUpgradeLevel + 1 == MainController.i.gameWorldController.LIVES) {
			return false;
		}
		if (containers.TOTAL_DISTANCE > minDistanceBetweenPowerUP_M + lastPowerUpPosition_M || randomSelection) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rolls 0–99 and picks collectable prefab [1], [3] or [2] by band, avoiding a repeat of the
	/// last band and any effect already active. When the roll lands on a blocked choice, it calls
	/// itself again. It records the roll and the distance so that later checks can see what was
	/// given.
	/// </summary>
	private Movable getPowerUp(AbstractContainer container){
		int randomIndex = Random.Range (0, 100);
		// Prefab [1] needs a roll below 30, immortality not active, and a previous roll of 30 or
		// more.
		if (randomIndex < 30 && !MainController.i.characterController.isImmortal && lastPowerUp>=30) {
			if(MainController.i.characterController.isImmortal){
				return getPowerUp(container);
			}
			lastPowerUp = randomIndex;
			lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;
			return Instantiate (containers.obstacleContainer.collectablePrefabs [1], container.transform);
		} else if(randomIndex < 70) {
			// Prefab [3] needs a previous roll outside 30–70. If double coins is active, the call
			// rolls again. A previous roll inside that band falls through to prefab [2].
			if(lastPowerUp<30 || lastPowerUp>70){
				if(MainController.i.characterController.isDoubleCoins){
				return getPowerUp(container);
				}
			lastPowerUp = randomIndex;
			lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;
			return Instantiate (containers.obstacleContainer.collectablePrefabs [3], container.transform);
			}
		}

		// Prefab [2] is skipped by rerolling when lives equal livesUpgradeLevel+1.
		if (PlayerController.Data.livesUpgradeLevel + 1 == MainController.i.gameWorldController.LIVES) {
			return getPowerUp(container);
		}
		lastPowerUp = randomIndex;
		lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;
		return Instantiate (containers.obstacleContainer.collectablePrefabs [2], container.transform);
	}

	/// <summary>
	/// The normal path gives ENEMY 25% of the time. Otherwise one of six cases is picked evenly.
	/// Case 2 in TIER_1 restarts the whole selection, so slide-under never appears there. With
	/// noJumpOver, only ENEMY (40%) or SLIDE_AND_JUMP is possible.
	/// </summary>
	private Obstacle.ObstacleType getObstacleType(bool noJumpOver = false){
		if(!noJumpOver){
			if(randomChance(25)){
				return Obstacle.ObstacleType.ENEMY;
			}
			switch(Random.Range(0, 6)){
			case 0:
				return Obstacle.ObstacleType.JUMP_OVER_STACKABLE;
			case 1:
				return Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE;
			case 2:
				if(levelTier == LevelTiers.TIER_1)
				{	//don't generate slide under in 1st level
					return getObstacleType(noJumpOver);
				}
				return Obstacle.ObstacleType.SLIDE_UNDER;
			case 3:
				return Obstacle.ObstacleType.ENEMY;
			case 4:
                return Obstacle.ObstacleType.SLIDE_AND_JUMP;
			case 5:
				return Obstacle.ObstacleType.JUMP_OVER_MULTI;
			}
		}
		else{
            return (randomChance(40)) ? Obstacle.ObstacleType.ENEMY:Obstacle.ObstacleType.SLIDE_AND_JUMP;
		}

		return Obstacle.ObstacleType.JUMP_OVER_STACKABLE;
	}

	/// <summary>
	/// False when either container is empty. Otherwise it compares the right edges of their last
	/// pieces.
	/// </summary>
	private bool isAfurtherThanB(AbstractContainer a, AbstractContainer b){
		if(a.getLastMovable() == null || b.getLastMovable() == null){
			return false;
		}
		return a.getLastMovable().getRightBoundPosition() > b.getLastMovable().getRightBoundPosition();
	}

	/// <summary>
	/// Signed gap between the last right edges. It is 0 when either container is empty.
	/// </summary>
	private float getDistanceBetweenAandB(AbstractContainer a, AbstractContainer b){
		if(a.getLastMovable() == null || b.getLastMovable() == null){
			return 0;
		}
		return (a.getLastMovable().getRightBoundPosition() - b.getLastMovable().getRightBoundPosition());
	}

	/// <summary>
	/// metersToWorld and worldToMeters are inverses: one divides and the other multiplies by
	/// distanceMultiplicator.
	/// </summary>
	private float metersToWorld(float meters){
		return meters / containers.distanceMultiplicator;
	}

	private float worldToMeters(float world){
		return world*containers.distanceMultiplicator;
	}

	/// <summary>
	/// The int Range gives 0–99, so chance N is true for N of 100 values. 0 never passes and 100
	/// always does.
	/// </summary>
	private bool randomChance(int chance){
		return (Random.Range(0, 100) < chance);
	}
}
