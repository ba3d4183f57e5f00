// Stand-in for the NGUI plug-in: panels with their alpha, depth and clipping region, scroll views, tables
// and buttons.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	// Centre (x, y) and size (z, w) of the clipping region, in the panel's space.
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 100f, 100f);
	public Vector2 clipOffset;

	public Transform cachedTransform { get { return transform; } }

	// NGUI's panel starts, updates and, late in the frame, builds what its widgets draw; drawing is not modelled
	// here, so these keep nothing.
	void Start() { }

	void Update() { }

	void LateUpdate() { }

	// Bottom-left, top-left, top-right and bottom-right corners of the clipped area, moved by clipOffset.
	public Vector3[] localCorners
	{
		get
		{
			float x0 = baseClipRegion.x + clipOffset.x - baseClipRegion.z * 0.5f, x1 = x0 + baseClipRegion.z;
			float y0 = baseClipRegion.y + clipOffset.y - baseClipRegion.w * 0.5f, y1 = y0 + baseClipRegion.w;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// Scrolls back to the start of the content.
	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
		if (panel != null)
			panel.clipOffset = Vector2.zero;
	}
}

// Lays its active children out in a column, top down, each as tall as its widget.
public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void LateUpdate()
	{
		if (!repositionNow)
			return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		float y = 0f;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			UIWidget widget = child.GetComponent<UIWidget>();
			child.localPosition = new Vector3(0f, y, 0f);
			y -= widget != null ? widget.height : 0f;
		}
	}
}

// A click (the OnClick message) runs the button's onClick list, with the button as UIButton.current meanwhile.
public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (!isEnabled)
			return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

// Lays its active children out in a row of cells cellWidth apart.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				child.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
	}
}

// Plays its clip when clicked.
public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
}
