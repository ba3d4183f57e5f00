/*
 * Data entry holding HUD ratios for health and both weapon cooldowns.
 */
namespace JaltaVan.Data
{
	using System;
	using UnityEngine;
	
	[Serializable]
	public class HUDData : DataBaseEntry
	{
		[SerializeField]
		public float HealthRatio
		{
			get;
			set;
		}
		
		public float LeftWeaponCooldownRatio
		{
			get;
			set;
		}
		
		public float RightWeaponCooldownRatio
		{
			get;
			set;
		}
	}
}
