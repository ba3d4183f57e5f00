using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mystery box's prize table: rarities weighted against each other, each with its prizes weighted within it.
/// </summary>
[Serializable]
public class MysteryBoxPrizeDistribution
{
    [Serializable]
    public class MysteryBoxPrize
    {
        public string m_Id;
        public float probability;
        public int quantityMin;
        public int quantityMax;
        public int quantityAwarded;
        public GameObject m_rewardModel;
    }

    [Serializable]
    public class Rarities
    {
        public string m_Id;
        public float probability;
        public List<MysteryBoxPrize> prizes = new List<MysteryBoxPrize>();

        /// <summary>
        /// A rarity with no prizes can give nothing, so it is left out of the roll.
        /// </summary>
        public bool ShouldBeIgnored()
        {
            return prizes == null || prizes.Count == 0;
        }
    }

    public List<Rarities> m_rarities = new List<Rarities>();
}
