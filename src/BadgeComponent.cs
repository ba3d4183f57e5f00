/*
 * Shows a count badge on a UI element and keeps it positioned, shown and animated. AttachBadge
 * clones the shared badge prefab from BadgeManager under a parent widget and binds its label to
 * BadgeCount, which reads RefCount from the badge reference. Every Update re-anchors the badge to
 * one corner of its parent and destroys it once the count drops to zero. MakeActive and the
 * IsActive flag decide whether the badge shows and whether a click fires OnClear. The optional
 * scale tween is enabled only while a badge instance exists.
 */
using System;
using UnityEngine;

public class BadgeComponent : MonoBehaviour
{
	public enum EBadgeLocation
	{
		None = -1,
		TopLeft = 0,
		TopRight = 1,
		BottomLeft = 2,
		BottomRight = 3
	}

	public string BadgeIdentifier;

	public int xOffset;

	public int yOffset;

	public EBadgeLocation m_badgeLocation = EBadgeLocation.TopRight;

	public TweenScale m_scaleComponent;

	public Action<BadgeComponent> OnClear;

	/// <summary>
	/// Supplies RefCount and an active flag. When null, BadgeCount reads 0, so Update removes the
	/// badge on the next frame.
	/// </summary>
	private BadgeManager.ScreenButtonReferenceWithCallback.ScreenButtonReference _badgeRef;

	private GameObject m_badgeInstance;

	private bool _isActive;

	/// <summary>
	/// True only when this component's own flag is set and the reference is either absent or active
	/// itself.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return (this._badgeRef != null && this._badgeRef.IsActive || this._badgeRef == null) && this._isActive;
		}
	}

	public int BadgeCount
	{
		get
		{
			if (this._badgeRef == null)
			{
				return 0;
			}
			return this._badgeRef.RefCount;
		}
	}

	public void Awake()
	{
		// An empty identifier falls back to the GameObject's name.
		if (string.IsNullOrEmpty(this.BadgeIdentifier))
		{
			this.BadgeIdentifier = gameObject.name;
		}
	}

	public void OnEnable()
	{
		this.UpdateBadgeAttachmentPosition();
		this.UpdateTweenState();
	}

	public bool HasBadge()
	{
		return this.m_badgeInstance != null;
	}

	private void UpdateTweenState()
	{
		if (this.m_scaleComponent != null)
		{
			if (gameObject.activeInHierarchy)
			{
				// When the object is live in the hierarchy, the tween toggle goes through
				// InvokeFrameFF with a count of 1. Otherwise the toggle is applied at once.
				this.InvokeFrameFF("UpdateTweenState_NextFrame", 1, new object[0]);
			}
			else
			{
				this.UpdateTweenState_NextFrame();
			}
		}
	}

	private void UpdateTweenState_NextFrame()
	{
		this.m_scaleComponent.enabled = this.HasBadge();
	}

	public void AttachBadge(UIWidget parent, BadgeManager.EBadgeType type, BadgeManager.ScreenButtonReferenceWithCallback.ScreenButtonReference badgeRef, bool isActive)
	{
		// At most one badge exists per component. A location of None disables badges entirely.
		if (this.m_badgeInstance != null || this.m_badgeLocation == EBadgeLocation.None)
		{
			return;
		}

		this._badgeRef = badgeRef;
		this._isActive = isActive;
		this.m_badgeInstance = UnityEngine.Object.Instantiate<GameObject>(BadgeManager.Instance.basicBadge);
		// Puts the clone on its parent's layer so it is drawn together with the parent.
		UIUtil.SetLayerRecursive(this.m_badgeInstance, parent.gameObject.layer);
		Generic.ObjectAttach(this.m_badgeInstance.transform, parent.transform);
		this.UpdateBadgeAttachmentPosition();
		PropertyReference source = new PropertyReference(this, "BadgeCount");
		// Only the first PropertyBinding found, inactive ones included, is bound. The displayed
		// number then follows BadgeCount.
		this.m_badgeInstance.GetComponentsInChildren<PropertyBinding>(true)[0].source = source;
		this.m_badgeInstance.SetActive(isActive);
		this.UpdateTweenState();
	}

	public void RemoveBadge()
	{
		if (this.m_badgeInstance != null)
		{
			UI.Instance.DestroyItemNGUI(this.m_badgeInstance);
			this.UpdateTweenState();
		}
	}

	public void OnClick()
	{
		if (this.OnClear != null && this.IsActive)
		{
			this.OnClear(this);
			// Cleared after it runs, so each assigned callback fires at most once.
			this.OnClear = null;
		}
	}

	public void MakeActive(bool isActive)
	{
		if (this.m_badgeInstance != null)
		{
			this.m_badgeInstance.SetActive(isActive);
		}
		this._isActive = isActive;
		this.UpdateTweenState();
	}

	public void Update()
	{
		this.UpdateBadgeAttachmentPosition();
		if (this.BadgeCount == 0 && this.m_badgeInstance != null)
		{
			UnityEngine.Object.Destroy(this.m_badgeInstance);
			this.m_badgeInstance = null;
			this.UpdateTweenState();
		}
	}

	private void UpdateBadgeAttachmentPosition()
	{
		if (this.m_badgeInstance == null)
		{
			return;
		}
		UIWidget widget = this.m_badgeInstance.GetComponent<UIWidget>();
		int width = widget.width;
		UIUtil.SetDepthFromParent(widget, 20);
		Transform parent = widget.transform.parent;
		widget.leftAnchor.target = parent;
		widget.rightAnchor.target = parent;
		widget.topAnchor.target = parent;
		widget.bottomAnchor.target = parent;
		// The badge is a square with side equal to its width, centred on the chosen corner and
		// shifted right by xOffset and down by yOffset. For width 40, xOffset 5 and yOffset 3, the
		// left edge is -15, the right 25, the top 17 and the bottom -23.
		widget.leftAnchor.absolute = -(width >> 1) + this.xOffset;
		widget.rightAnchor.absolute = (width >> 1) + this.xOffset;
		widget.topAnchor.absolute = (width >> 1) - this.yOffset;
		widget.bottomAnchor.absolute = -(width >> 1) - this.yOffset;
		// A relative value of 1 pins an edge to the parent's right or top, and 0 to its left or
		// bottom.
		widget.leftAnchor.relative = ((this.m_badgeLocation == EBadgeLocation.TopRight || this.m_badgeLocation == EBadgeLocation.BottomRight) ? 1f : 0f);
		widget.rightAnchor.relative = ((this.m_badgeLocation == EBadgeLocation.TopRight || this.m_badgeLocation == EBadgeLocation.BottomRight) ? 1f : 0f);
		widget.topAnchor.relative = ((this.m_badgeLocation == EBadgeLocation.TopRight || this.m_badgeLocation == EBadgeLocation.TopLeft) ? 1f : 0f);
		widget.bottomAnchor.relative = ((this.m_badgeLocation == EBadgeLocation.TopRight || this.m_badgeLocation == EBadgeLocation.TopLeft) ? 1f : 0f);
		widget.UpdateAnchors();
	}
}
