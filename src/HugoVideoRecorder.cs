using UnityEngine;
using System.Collections;

public class HugoVideoRecorder
	: SingletonMonoBehaviour<HugoVideoRecorder>
{
    /// <summary>
    /// Never assigned in this class, and IsEveryplaySupported always returns false.
    /// </summary>
    private static bool EVERYPLAY_ENABLED = false;
    public bool resumeRecordingOnAppResume = false;

    /// <summary>
    /// Gets a value indicating whether this video recorder IsReadyToRecord.
    /// </summary>
    /// <value>
    /// <c>true</c> if it is ready to record; otherwise, <c>false</c>.
    /// </value>
    public bool IsReadyToRecord { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this video recorder IsRecording.
    /// </summary>
    /// <value>
    /// <c>true</c> if it is recording; otherwise, <c>false</c>.
    /// </value>
    public bool IsRecording { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this video recorder IsPaused.
    /// </summary>
    /// <value>
    /// <c>true</c> if it is paused; otherwise, <c>false</c>.
    /// </value>
    public bool IsPaused { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is everyplay supported.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is everyplay supported; otherwise, <c>false</c>.
    /// </value>
    public bool IsEveryplaySupported { get { return false; } }

    private System.Action _shareCallback;


    void Start()
	{
		// The recorder survives scene loads, so one instance lasts the whole session.
		DontDestroyOnLoad(this.gameObject);

		IsReadyToRecord = false;
		IsRecording = false;
		IsPaused = false;

		StartCoroutine(_Init());
	}
	
	IEnumerator _Init()
	{
		yield return 0;
	}
	
	void ApplicationPause(bool lPauseState)
	{
		_DebugLog("ApplicationPause() called with state: " + lPauseState);
		
		// Pausing always pauses the recording; resuming restarts it only when
		// resumeRecordingOnAppResume is set.
		if(lPauseState == true)
	    {
            PauseRecording();
        }
        else if (resumeRecordingOnAppResume)
        {
            ResumeRecording();
        }
    }
	
	void OnDestroy()
	{
		_DebugLog("Destroying VideoRecording object");
	}
	
	public void EveryplayTestStart()
	{
		StartRecording();
	}
	
	public void EveryplayTestStop()
	{
		// StopRecording calls the callback at once, so the share-closed message logs straight
		// away.
		StopRecording(_TestCallback);
	}
	
	void _TestCallback()
	{
		_DebugLog("Share dialog has closed");
	}
	
	#region Video Recording Features
	
	public void StartRecording()
	{
    }

	public void PauseRecording()
	{
	}

    public void ResumeRecording()
	{
	}

    public void ResumeOrRestartRecording()
	{
	}

    public void StopRecording(System.Action lShareCallback = null)
	{
        // A null callback is allowed. A given one runs synchronously, before this method returns.
        if(lShareCallback != null)
			lShareCallback.Invoke();
	}

	public void ShareLastRecording(System.Action lShareCallback = null)
	{
	}

	public void ShowLastReplay()
	{
	}

	public void WatchReplays()
	{
	}
	
	IEnumerator _RecordWhenReady()
	{
		yield return null;
	}
	
	void _OnReadyForRecording(bool lEnabled)
	{
	}
	
	void _ShareDialogClosed()
	{
		if(_shareCallback != null)
		{
			_shareCallback();
			// Cleared after the call so a stored callback fires at most once.
			_shareCallback = null;
		}
	}
	
	void _OnUploadCompelte(int lVideoID)
	{
        // The metrics manager may not exist yet, so the event is only logged when an instance is
        // present.
        if (MetricsManager.Instance != null)
        {
            MetricsManager.LogEvent("EveryplayVideoUploaded");
        }
    }
	
	#endregion
	
	#region Private
	
	void _DebugLog(string lMessage)
	{
		// The prefix lets these lines be filtered from the rest of the log.
		MoonBug.Log(string.Format("[Everyplay] {0}",lMessage));
	}
	
	void _DebugLogWarning(string lMessage)
	{
		MoonBug.LogWarning(string.Format("[Everyplay] {0}",lMessage));
	}
	
	#endregion
}
