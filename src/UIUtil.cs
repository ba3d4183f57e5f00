/*
 * Static UI helpers. PlayTweenGroup restarts the tweens of one group and switches off same-type
 * tweens of other groups. SetDepthFromParent walks the transform tree and gives widgets increasing
 * depths. Other helpers set layers, shift panel depths and page a scroll view by one panel height.
 * TimedScoreUpdate eases a displayed score toward a target over a fixed time.
 */
using UnityEngine;
using System.Linq;

public static class UIUtil
{
	public static void DisableAllTweens( GameObject obj )
	{
		UITweener[] tweens =  obj.GetComponentsInChildren<UITweener>();

		foreach( var curr in tweens )
		{
			curr.enabled = false;
		}
	}

	private static void DisableAllTweensNotInGroupOfType( GameObject obj, System.Type t, int group )
	{
		UITweener[] tweens =  obj.GetComponents<UITweener>();

		foreach( var curr in tweens )
		{
			if( curr.tweenGroup != group && t == curr.GetType() )
			{
				curr.enabled = false;
			}
		}
	}

	public static void PlayTweenGroup( GameObject obj, int group )
	{
		UITweener[] tweens =  obj.GetComponentsInChildren<UITweener>();

		foreach( var curr in tweens )
		{
			if( curr.tweenGroup == group )
			{
				curr.ResetToBeginning();
				curr.PlayForward();
				// Afterwards, every enabled tween of this exact type on that object belongs to
				// this group.
				DisableAllTweensNotInGroupOfType( curr.gameObject, curr.GetType(), group );
			}
		}
	}
	
	public static void SetDepthFromParent( UIWidget badgeWidget, int depthOffset = 0 )
	{
		// GetComponentsInParent includes the widget itself, so it is filtered out, and element 0
		// is then the nearest ancestor widget, inactive ones included.
		var parentWidgets = badgeWidget.GetComponentsInParent<UIWidget>( true ).Where( x => x != badgeWidget ).ToArray();

		if( parentWidgets.Length > 0 )
		{
			// Example: a parent depth of 10 with depthOffset 2 gives 13, and the direct child
			// widgets then get 14, 15 and so on in sibling order.
			badgeWidget.depth = parentWidgets[0].depth + 1 + depthOffset;
			//Recursively update all children with depth offset too.
			SetDepthFromParent( badgeWidget, badgeWidget.transform, 0 );
		}
	}

	public static void SetDepthFromParent( UIWidget lastWidgetParent, Transform immediateParent, int depthOffset = 0 )
	{
		// Non-widget transforms pass lastWidgetParent down, so their widget descendants count from
		// that depth. Example: a parent at depth 5 with widget children A and B gives A 6 and B 7,
		// and A's own children also start at 7, so depths can repeat across branches.
		int currDepth = lastWidgetParent.depth + 1 + depthOffset;
		
		for( int i=0; i<immediateParent.childCount; i++ )
		{
			Transform currChild = immediateParent.GetChild( i );
			UIWidget currChildWidget = currChild.GetComponent<UIWidget>();

			if( currChildWidget )
			{
				currChildWidget.depth = currDepth++;
				SetDepthFromParent( currChildWidget, currChild, 0 );
			}
			else
			{
				SetDepthFromParent( lastWidgetParent, currChild, 0 );
			}
		}
	}

	public static void SetDepthRecursive( UIWidget root, int depth )
	{
		root.depth = depth;
		SetDepthFromParent( root, root.transform );
	}

	public static void SetLayerRecursive(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		for(int i = 0; i < gameObject.transform.childCount; i++)
		{
			Transform child = gameObject.transform.GetChild(i);
			SetLayerRecursive(child.gameObject, layer);
		} // for
	} // SetLayerRecursive

	internal static void SetDepthRecursiveOnPanels(UIPanel panel, int offset)
	{
		// The results include panel itself, so the root panel is shifted too, and inactive panels
		// are skipped.
		UIPanel[] panels = panel.GetComponentsInChildren<UIPanel>();
		for (int i=0; i<panels.Length; ++i)
		{
			panels[i].depth += offset;
		}
	}
	public enum EPageDirection
	{
		PageUp = 1,
		PageDown = -1,
	};
	public static bool PageUpDownScrollView(EPageDirection direction, UIScrollView mScrollView)
	{
		// See how big the panel is
		Vector3[] corners = mScrollView.panel.localCorners;
		// Height of the clip area: top-right y minus bottom-left y.
		float panelSize = corners[2].y - corners[0].y;

		// See how big the children are. We're assuming that the widgets are top aligned and spaced apart
		// by a consistent pixel size (which of course isn't true)
		UIWidget[] widgets = mScrollView.transform.GetComponentsInChildren<UIWidget>();
		// With no widgets these stay at their extremes, widgetSize comes out negative, and the
		// method returns false.
		float lowest = float.MaxValue;
		float highest = float.MinValue;
		for (int i=0, imax=widgets.Length; i<imax; ++i)
		{
			Bounds widgetBounds = widgets[i].CalculateBounds(mScrollView.panel.cachedTransform);
			if (widgetBounds.max.y > highest)
				highest = widgetBounds.max.y;
			if (widgetBounds.min.y < lowest)
				lowest = widgetBounds.min.y;
		}
		float widgetSize = highest - lowest;

		// We don't need to scroll if all children fit within the panel
		if (widgetSize < panelSize)
			return false;

		// We don't need to scroll if the bottom of the last child is higher than the panel top
		if (lowest > corners[1].y)
			return false;

		// Scroll the panel
		Vector3 pan = new Vector3(0f, panelSize * (int)direction, 0f);
		// Example: with panelSize 400, PageUp lowers localPosition.y by 400 and raises
		// clipOffset.y by 400, so the two always move by the same amount in opposite directions.
		mScrollView.panel.cachedTransform.localPosition -= pan;
		Vector4 vClipOffset = mScrollView.panel.clipOffset;
		vClipOffset.x += pan.x;
		vClipOffset.y += pan.y;
		mScrollView.panel.clipOffset = vClipOffset;
		return true;
	}

	/// <summary>
	/// IncrementScore raises the target and restarts the timer from the value currently shown.
	/// Update, which must be called every frame, interpolates by elapsed time and snaps to the
	/// exact target when time runs out.
	/// </summary>
	public abstract class TimedScoreUpdate<T>
	{
		public TimedScoreUpdate( float duration, T currentScore )
		{
			_currentScore = currentScore;
			_scoreTarget = currentScore;
			_timerDuration = duration;
		}

        protected T _currentScore;
        protected T _startScore;
        protected T _scoreTarget;
        protected float _timeRemain;
        protected float _timerDuration;

		public bool IsComplete { get { return _timeRemain <= 0.0f; } }

		protected abstract T Lerp( T start, T target, float time);
		public abstract void IncrementScore( T lSubScore );

		/// <summary>
		/// _timeRemain is left alone, so a running timer keeps interpolating toward the default
		/// target.
		/// </summary>
		public void Reset()
		{
			_currentScore = default(T);
			_startScore   = default(T);
			_scoreTarget  = default(T);
		}

		public void SetCurrentScore( T current )
		{
			_currentScore = current;
			_scoreTarget = current;
			_startScore = current;
		}

		public T GetCurrentValue()
		{
			return _currentScore;
		}

		public void Update()
		{
			if( _timeRemain > 0.0f)
			{
				_timeRemain -= Time.deltaTime;
				// Example: a duration of 2 with 0.5 s left gives t = 0.75. Because increments
				// restart from the shown value, stacked increments never jump backwards.
				_currentScore = Lerp( _startScore, _scoreTarget, (_timerDuration - _timeRemain) / _timerDuration );
				
				if( _timeRemain <= 0.0f )
				{
					_currentScore = _scoreTarget;
					_timeRemain = 0;
				}
			}				
		}
	};

	public class TimedFloatScoreUpdate : TimedScoreUpdate<float>
	{
		public TimedFloatScoreUpdate( float duration, float currentScore ) : base( duration, currentScore ) {}

		protected override float Lerp( float start, float target, float time ) 
		{ 
			return Mathf.Lerp( start, target, time ); 
		}

		public override void IncrementScore( float lSubScore )
		{
			_timeRemain = _timerDuration;
			_scoreTarget += lSubScore;
			_startScore = _currentScore;
		}		
	}

	public class TimedIntScoreUpdate : TimedScoreUpdate<int>
	{
		public TimedIntScoreUpdate( float duration, int currentScore ) : base( duration, currentScore ) {}
		
		protected override int Lerp( int start, int target, float time ) 
		{ 
			// The cast truncates toward zero, so Lerp(0, 10, 0.55) yields 5.
			return (int)Mathf.Lerp( start, target, time ); 
			
		}

		public override void IncrementScore( int lSubScore ) 
		{ 
			_timeRemain = _timerDuration;
			_scoreTarget += lSubScore;
			_startScore = _currentScore;
		}		
	}
}
