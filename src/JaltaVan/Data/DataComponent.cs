/*
 * Components receive their data entry through InitFromData before Start runs; an entry still
 * missing at Start is logged as an error.
 */
namespace JaltaVan.Data
{
	using System;
	using UnityEngine;
	
	[Serializable]
	public class DataBaseEntry
	{
	}
	
	public class DataComponent : MonoBehaviour
	{
		protected DataBaseEntry Data
		{
			get;
			set;
		}
		
		public void InitFromData(DataBaseEntry data)
		{
			Data = data;
		}
		
		protected virtual void Start()
		{
			if(Data == null) {
				Debug.LogError("Component has started without being Initialized", gameObject);
			}
		}
	}
}
