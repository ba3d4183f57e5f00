// Stand-in for the NGUI plug-in: tweens move their value from `from` to `to` over `duration` seconds of real
// time, each frame while enabled, and switch themselves off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public int tweenGroup;

	float m_Factor;
	float m_Direction = 1f;

	void Update()
	{
		m_Factor = Mathf.Clamp01(m_Factor + m_Direction * (duration > 0f ? Time.unscaledDeltaTime / duration : 1f));
		OnUpdate(m_Factor);
		if (m_Factor == (m_Direction > 0f ? 1f : 0f))
			enabled = false;
	}

	// Back to the start of the current direction, with the start value applied.
	public void ResetToBeginning()
	{
		m_Factor = m_Direction > 0f ? 0f : 1f;
		OnUpdate(m_Factor);
	}

	public void PlayForward()
	{
		m_Direction = 1f;
		enabled = true;
	}

	public void PlayReverse()
	{
		m_Direction = -1f;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor);
}

// Fades the widget or panel on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		float value = Mathf.Lerp(from, to, factor);
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.alpha = value;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.alpha = value;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}
}

// Turns between two sets of Euler angles.
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
	}
}
