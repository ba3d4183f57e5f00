using UnityEngine;

[JaltaVan.USequencerFriendlyName("NGUI Fade Screen")]
[JaltaVan.USequencerEvent("BrivaRo/NGUI Fade Screen")]
public class USNGUIFadeScreenEvent : JaltaVan.USEventBase
{
	public static Texture2D texture = null;
	public JaltaVan.UILayer uiLayer;
	
	public AnimationCurve fadeCurve	= new AnimationCurve(
        new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f), 
        new Keyframe(3.0f, 1.0f), new Keyframe(4.0f, 0.0f)
        );
	public Color fadeColour			= Color.black;	// UnityEditor.EditorGUILayout.ObjectField is too generic and does not display a Color selection drop down UI.
	
	private float currentCurveSampleTime		= 0f;
	
	private UIPanel m_FadePanel = null;



    /// <summary>
    /// Fading only runs in play mode, because the panel is part of the live NGUI interface.
    /// </summary>
    public override void FireEvent()
    {
		if(!Application.isPlaying)
			return;

        Setup();

		// Initialize the cutscene to have no fade
		m_FadePanel.alpha = 0f;
    }
	
	public override void ProcessEvent(float deltaTime)
    {
		if(!Application.isPlaying)
			return;

        Setup();
		
		// fadeCurve is sampled at the event's elapsed time. With the default curve it fades in
		// over 0-1 s, holds until 3 s and fades out by 4 s.
		currentCurveSampleTime = deltaTime;
		
		float a = fadeCurve.Evaluate(currentCurveSampleTime);
		
		// Clamp the fade so you don't get suprise results
		a = Mathf.Min(Mathf.Max(0, a), 1); 

		m_FadePanel.alpha = a;
    }
	
	public override void EndEvent ()
	{
		if(!Application.isPlaying)
			return;

		//Remove NGUI panel
		UI.Instance.DisplayPanel("CutsceneFlash", false);
		m_FadePanel = null;
	}

	public override void StopEvent()
	{
		UndoEvent();
	}
	
	/// <summary>
	/// Resets to no fade and hides the panel. It also handles StopEvent, so stopping a sequence
	/// never leaves the screen coloured.
	/// </summary>
	public override void UndoEvent()
	{
		if(!Application.isPlaying)
			return;

        Setup();
				
		currentCurveSampleTime		= 0f;
		m_FadePanel.alpha = 0f;

		//Remove NGUI panel
		UI.Instance.DisplayPanel("CutsceneFlash", false);
		m_FadePanel = null;
	}

    /// <summary>
    /// Shows the shared panel and recolours its sprite once per event, so Setup can run every frame
    /// without cost.
    /// </summary>
    private void Setup()
    {
		// Create panel if it doesn't exist
		if(m_FadePanel == null) {
			m_FadePanel = UI.Instance.DisplayPanel("CutsceneFlash", true);
			
			UISprite sprite = UI.Instance.GetSprite("ManagedSprite CutsceneFlash");
			sprite.color = fadeColour;
		}
    }
}
