/*
 * Scrolls a renderer's material textures each frame: speed, in UV units per second, builds up an
 * offset that is applied to _MainTex, and also to _BumpMap when hasBumpMap is set.
 */
using UnityEngine;

public class AnimateUVs : MonoBehaviour
{
	private Material targetMaterial;
	
	public Vector2 speed = new Vector2(0.0f, 0.0f);
	private Vector2 _offset = new Vector2(0.0f, 0.0f);

	public bool hasBumpMap = true;
	
	void Awake()
	{
		targetMaterial = GetComponent<Renderer>().material;       
	}
	
	// Update is called once per frame
	void Update () 
	{
		_offset += Time.deltaTime * speed;
		
		// Once an axis passes ±1 it moves back by one whole unit, so 1.02 becomes 0.02.
		if(_offset.x > 1.0f)
		{
			_offset.x--;
		}
		
		if(_offset.x < -1.0f)
		{
			_offset.x++;
		}
		
		if(_offset.y > 1.0f)
		{
			_offset.y--;
		}
		
		if(_offset.y < -1.0f)
		{
			_offset.y++;
		}
		
		targetMaterial.SetTextureOffset("_MainTex", _offset);
	    
		if(hasBumpMap)
		{
			targetMaterial.SetTextureOffset("_BumpMap", _offset);
		}
	}
}
