/*
 * Stress-tests instantiation by cloning prefabs from objects at spawnRate per second into inactive
 * children of this object, keeping only the newest in a FIFO queue. Start registers a MoonBug
 * entry that sets showWindow; DrawWindow is a GUI window callback that edits spawnRate and the
 * chosen prefab and can destroy everything queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InstantiateTester : MonoBehaviour {
	public int specificObjectIndex = -1;
	public List<GameObject> objects = null;
	/// <summary>
	/// At spawnRate 10 the cap is 30, and trimming runs while Count is at least 30, so 29 objects
	/// stay after each spawn.
	/// </summary>
	public int maxObjects {
		get{
			return spawnRate*3;
		}
	}
	public int spawnRate = 10;
	private float lastSpawnTime = 0;
	private Queue<GameObject> generated = new Queue<GameObject>();
	// Use this for initialization
	void Start () {
		MoonBug.AddFunction(MoonBug.Priority.General, "Instantiate Test", delegate() {
			showWindow = true;
		} );
		this.lastSpawnTime = Time.realtimeSinceStartup;
	}

	// Update is called once per frame
	void Update () {
		int spawned = 0;
		// Advancing lastSpawnTime by one interval per spawn lets the loop catch up: at 10 per
		// second a 0.35 s frame gives 3 spawns and carries 0.05 s over.
		while(spawnRate > 0 && Time.realtimeSinceStartup-lastSpawnTime > 1.0f/(float)spawnRate) {
			this.lastSpawnTime+=1.0f/(float)spawnRate;
			lastSpawnedIndex+=1;
			if(lastSpawnedIndex>=objects.Count) {lastSpawnedIndex = 0;}
			// -1 cycles through objects in turn; any other value clones that one entry.
			GameObject tile = GameObject.Instantiate(objects[specificObjectIndex == -1 ? lastSpawnedIndex : specificObjectIndex]) as GameObject;
			generated.Enqueue(tile);
			tile.transform.parent = transform;
			tile.SetActive(false);
			while(generated.Count >= maxObjects) {
				GameObject.Destroy(generated.Dequeue());
			}
			spawned+=1;
			if(spawned>500){//Make sure we don't go bananas
				break;
			}
		}
		if(spawned > 0)
			MoonBug.Log("Instantiate Tester spawned this frame: " + spawned);
	}
	private int lastSpawnedIndex = -1;

	private bool showWindow = false;
	static Rect debugWindow = new Rect(0,400,400,200);
	void DrawWindow(int windowId) {
		GUILayout.Label("Distance Traveled: " + HugoController.Instance.Distance);
		GUILayout.Label("Spawn Rate Per Second:");
		spawnRate = (int)GUILayout.HorizontalSlider((float)spawnRate,0,1000);
		string rateText = GUILayout.TextField(string.Empty+spawnRate);
		// TryParse writes 0 into spawnRate when the text is not a number, which stops spawning.
		int.TryParse(rateText,out spawnRate);
		GUILayout.Label("Spawn Object: "+((specificObjectIndex==-1)?"All" : objects[specificObjectIndex].name));
		// Slider value -1 selects all objects, matching the "All" label.
		specificObjectIndex = Mathf.RoundToInt(GUILayout.HorizontalSlider((float)specificObjectIndex,-1,objects.Count-1));
		if(GUILayout.Button("Destroy Generated (" + generated.Count + ")")) {
			while(generated.Count > 0) {
				GameObject.Destroy(generated.Dequeue());
			}
		}
		if(GUILayout.Button("Close")) {
			showWindow = false;
		}
		GUI.DragWindow();
	}
}
