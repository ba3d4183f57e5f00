// Stand-in for the NGUI plug-in, which can't be had here: written from the game's calls. A small UI model:
// widgets keep their depth, size, colour and text, and measure themselves as a rectangle centred on their
// object.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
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
}
