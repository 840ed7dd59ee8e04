/*
 * Holds level-generation settings as an editable asset. It has global speed values and ground and
 * wall hole toggles, plus a list of SingleRule entries. Each entry is keyed by a startPoint and
 * gives chances, min and max spacings, and row or column caps for boxes, slides, enemies, raised
 * ground and decor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GeneratorRules : ScriptableObject
{
    public float StartSpeed;
    public float SpeedChangeOver100Meters;
    public float distanceMultiplicator;
    public bool groundHoleEnabled;
    public bool wallHoleEnabled;

    public List<SingleRule> ruleSet;

    [Serializable]
    public class SingleRule
    {
        public float startPoint;
        public float boxChance;
        public float minDistBetweenBoxes;
        public float maxDistBetweenBoxes;
        public int maxBoxesInRow;
        public int maxBoxesInColumn;

        public float enemyOnBoxChance;        

        public float slideChance;
        public float minDistBetweenSlide;
        public float maxDistBetweenSlide;
        public int maxSlidesInRow;

        public float enemyChance;

        public float raisedGroundChance;
        public float enemyOnRaisedGrondChance;

        public int raisedGroundMinLenght;
        public int raisedGroundMaxLength;

        public float minDistanceBetweenDecors;
        public float maxDistanceBetwwenDecors;
    }
}
