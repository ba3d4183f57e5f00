/*
 * Plays named sequencer cutscenes from an inspector list, one at a time, and manages the cutscene
 * cameras around them. PlayCutscene stops any current cutscene, can switch the cutscene camera on,
 * and restarts the chosen sequencer. StopCutscene deactivates that sequencer and resets camera
 * transforms, render targets, active flags and the centre offset. Setting
 * CameraCenterFlocalPosition rebuilds an off-centre projection matrix, which LateUpdate assigns to
 * the cutscene camera every frame. Start calls StopCutscene, so play begins with nothing playing,
 * both cameras off and a matrix built from a zero offset.
 */
using UnityEngine;

public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager>
{
    public Transform m_CutsceneObjects;
    public GameObject m_CutsceneCameraGameObject;
    public GameObject m_SubCutsceneCameraGameObject;

    [System.Serializable]
    public class CutsceneItem
    {
        public JaltaVan.USSequencer m_Cutscene;
        public string m_Name = string.Empty;
    }

    public CutsceneItem[] m_CutsceneList;
    public GameObject m_CutsceneSequences;
    public Camera m_CutsceneCamera;
    public Camera m_SubCutsceneCamera;
	
    private CutsceneItem m_CurrentCutscene;

    /// <summary>
    /// PlayCutscene sets the current item and StopCutscene clears it; pausing leaves it set, so
    /// this stays true while paused.
    /// </summary>
    public bool IsPlaying
    {
        get { return m_CurrentCutscene != null; }
    }

	public Camera CutsceneCamera
	{
		get { return m_CutsceneCamera; }
	}
	
	/// <summary>
	/// Reads activeInHierarchy, so it can read false after being set true if a parent object is
	/// inactive.
	/// </summary>
	public bool CutsceneCameraGameObject
	{
		get { return m_CutsceneCameraGameObject.activeInHierarchy; }
		set { m_CutsceneCameraGameObject.SetActive(value); }
	}
	
	public Camera SubCutsceneCamera
	{
		get { return m_SubCutsceneCamera; }
	}
	
	/// <summary>
	/// Write-only; StopCutscene uses it to hide the sub camera.
	/// </summary>
	public bool SubCutsceneCameraGameObject
	{
		set { m_SubCutsceneCameraGameObject.SetActive(value); }
	}
	
	/// <summary>
	/// Built by PerspectiveOffCenter, assigned to the cutscene camera in each LateUpdate.
	/// </summary>
	private Matrix4x4 m_PrjectionMatrix;
	
	[SerializeField]
	private Vector2 m_CenterFlocalPosition = Vector2.zero;
	
	public Vector2 CameraCenterFlocalPosition
	{
		get{ return m_CenterFlocalPosition; }
		// Rebuilds the matrix at once, so the next LateUpdate applies the new offset.
		set
		{	m_CenterFlocalPosition = value;
			UpdateCameraProjection();
		}
	}

	public void Start()
    {
		// Overwrites any inspector value with the Camera on the assigned object; StopCutscene on
		// the next line needs it.
		m_CutsceneCamera = m_CutsceneCameraGameObject.GetComponent<Camera>();
		// Through CameraCenterFlocalPosition this builds the first projection matrix, so
		// LateUpdate never assigns one before it is built.
		StopCutscene();
	}

    void LateUpdate()
    {
		// The matrix holds the field of view, clip planes and aspect from when it was built, so
		// later changes to those camera settings show only after the offset is set again.
		m_CutsceneCamera.projectionMatrix = m_PrjectionMatrix;
    }

    // Only one cutscene can be played at a time
    public void PlayCutscene(string lName, bool lCamera)
    {
        // Linear search; the first entry with a matching name wins.
        CutsceneItem lCutscene = FindCutecene(lName);
        if (lCutscene != null)
        {
            if (m_CurrentCutscene != null)
            {
                // This also turns the cutscene camera off, so with lCamera false the camera stays
                // off after switching cutscenes.
                StopCutscene();
            }
			if(lCamera)
			{
	            m_CutsceneCamera.depth = -2;
				this.CutsceneCameraGameObject = true;
				m_CutsceneCamera.clearFlags = CameraClearFlags.Depth;
			}

            m_CurrentCutscene = lCutscene;
            m_CurrentCutscene.m_Cutscene.gameObject.SetActive(true);
            // Stop before Play restarts the sequencer from the beginning even if it was mid-run.
            m_CurrentCutscene.m_Cutscene.Stop();
            m_CurrentCutscene.m_Cutscene.Play();

        }
        else
        {
            // An unknown name leaves any current cutscene playing.
            Debug.LogError(string.Format("Cut-Scene {0} not found!", lName));
        }
    }

    public void StopCutscene()
	{
        if (m_CurrentCutscene != null)
        {
            m_CurrentCutscene.m_Cutscene.Stop();
            m_CurrentCutscene.m_Cutscene.gameObject.SetActive(false);
            m_CurrentCutscene = null;
		}
		
		if(m_CutsceneObjects != null)
		{
			Generic.HideChildren(m_CutsceneObjects, false);
		}
		
		// Returns the camera to its parent's origin in case a cutscene moved it.
		m_CutsceneCameraGameObject.transform.localRotation		= Quaternion.identity;
		m_CutsceneCameraGameObject.transform.localPosition		= Vector3.zero;
		m_CutsceneCamera.clearFlags = CameraClearFlags.Depth;
		m_CutsceneCamera.targetTexture = null;
		
		m_CutsceneCamera.depth = -2;
		this.CutsceneCameraGameObject = false;
		
		m_SubCutsceneCamera.targetTexture = null;
		this.SubCutsceneCameraGameObject = false;
		
		// Goes through the property so the projection is rebuilt with no offset.
		this.CameraCenterFlocalPosition = Vector2.zero;
    }

    public void PauseCutscene()
    {
        if (m_CurrentCutscene != null)
        {
            m_CurrentCutscene.m_Cutscene.Pause();

        }
    }

    public void ResumeCutscene()
    {
        if (m_CurrentCutscene != null)
        {
            // Resumes with Play; it does not check that the cutscene was paused.
            m_CurrentCutscene.m_Cutscene.Play();
        }
    }
	
	private CutsceneItem FindCutecene(string lName)
	{
		for (int i = 0; i < m_CutsceneList.Length; ++i)
		{
			if (m_CutsceneList[i].m_Name == lName)
				return m_CutsceneList[i];
		}
		return null;
	}

    public void SetCutsceneTime(float lTime)
    {
        if (m_CurrentCutscene != null)
        {
            m_CurrentCutscene.m_Cutscene.RunningTime = lTime;
        }
    }

    public void RestartCutscene()
    {
        if (m_CurrentCutscene != null)
        {
            // Rewinds to the start without stopping or restarting playback.
            m_CurrentCutscene.m_Cutscene.RunningTime = 0;
        }
    }

	
	private void UpdateCameraProjection()
	{
		// I need the opposite side of 90deg angle, the half height of a near plane.
		float l_Top		= m_CutsceneCamera.nearClipPlane*Mathf.Tan(m_CutsceneCamera.fieldOfView*0.5f*Mathf.Deg2Rad);
		float l_Bottom	= -l_Top;
		
		// The field of view is vertical, so horizontal extents are the vertical ones times aspect;
		// at 16:9 the example gives about ±0.308.
		float l_Left	= l_Bottom*m_CutsceneCamera.aspect;
		float l_Right	= l_Top*m_CutsceneCamera.aspect;
		
		float l_XOffsetInPixel = 0.000218f * m_CenterFlocalPosition.x;
		// The y shift is a fraction of the frustum height: height 0.346 and y = 100 give 0.0433.
		float l_YOffsetInPixel = (l_Top-l_Bottom)/800f * m_CenterFlocalPosition.y;
		
		// Both edges shift by the same amount, so the window keeps its size and only its centre
		// moves.
		l_Left = l_Left - l_XOffsetInPixel;
		l_Right = l_Right - l_XOffsetInPixel;
		l_Bottom = l_Bottom - l_YOffsetInPixel;
		l_Top = l_Top - l_YOffsetInPixel;
		PerspectiveOffCenter(l_Left,   
			                 l_Right,
			                 l_Bottom,
			                 l_Top,
			                 m_CutsceneCamera.nearClipPlane,
			                 m_CutsceneCamera.farClipPlane);
	}
	/// <summary>
	/// Fills a standard OpenGL-style off-centre perspective matrix; [0,2] and [1,2] are zero for a
	/// symmetric window. Equal left/right, top/bottom or near/far would divide by zero.
	/// </summary>
	private void PerspectiveOffCenter(float lLeft, float lRight, float lBottom, float lTop, float lNear, float lFar)
    {

        m_PrjectionMatrix = Matrix4x4.identity;
        // Fill in the projection values
        m_PrjectionMatrix[0,0] =  2.0f * lNear / (lRight - lLeft);
        m_PrjectionMatrix[1,1] =  2.0f * lNear / (lTop - lBottom);
        m_PrjectionMatrix[0,2] =  (lRight + lLeft) / (lRight - lLeft);
        m_PrjectionMatrix[1,2] =  (lTop + lBottom) / (lTop - lBottom);
        m_PrjectionMatrix[2,2] = -(lFar + lNear) / (lFar - lNear);
        m_PrjectionMatrix[2,3] = -(2.0f * lFar * lNear) / (lFar - lNear);
        m_PrjectionMatrix[3,2] = -1.0f;
        m_PrjectionMatrix[3,3] =  0.0f;
    }
}
