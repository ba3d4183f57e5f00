// Stand-in for the NGUI plug-in, which can't be had here: written from the game's calls. A small UI model:
// widgets keep their depth, size, colour and text, and measure themselves as a rectangle centred on their
// object.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	// An edge of the widget tied to a point of its target's rectangle: relative 0 is the target's left or bottom
	// edge and 1 its right or top edge, then `absolute` pixels on.
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();

	public int depth;
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// As in NGUI, a widget takes its anchors when it starts and again each frame.
	void Start() { UpdateAnchors(); }

	void Update() { UpdateAnchors(); }

	// Moves and sizes the widget to its anchors, given in the space of the left anchor's target.
	public void UpdateAnchors()
	{
		if (leftAnchor.target == null)
			return;
		UIWidget target = leftAnchor.target.GetComponent<UIWidget>();
		float w = target != null ? target.width : 0f, h = target != null ? target.height : 0f;
		float left = (leftAnchor.relative - 0.5f) * w + leftAnchor.absolute, right = (rightAnchor.relative - 0.5f) * w + rightAnchor.absolute;
		float bottom = (bottomAnchor.relative - 0.5f) * h + bottomAnchor.absolute, top = (topAnchor.relative - 0.5f) * h + topAnchor.absolute;
		width = Mathf.RoundToInt(right - left);
		height = Mathf.RoundToInt(top - bottom);
		transform.position = leftAnchor.target.TransformPoint(new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, 0f));
	}

	// The widget's rectangle in the space of relativeTo.
	public Bounds CalculateBounds(Transform relativeTo)
	{
		Bounds bounds = new Bounds(relativeTo.InverseTransformPoint(transform.position), Vector3.zero);
		for (int i = 0; i < 4; i++)
		{
			Vector3 corner = new Vector3((i < 2 ? -0.5f : 0.5f) * width, (i % 2 == 0 ? -0.5f : 0.5f) * height, 0f);
			bounds.Encapsulate(relativeTo.InverseTransformPoint(transform.TransformPoint(corner)));
		}
		return bounds;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
