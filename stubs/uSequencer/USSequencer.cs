// Stand-in for the uSequencer cutscene plug-in, which can't be had here: written from the game's calls. A
// sequence plays its events (USEventBase children) on a running time that advances each frame: an event
// fires at its FireTime, is processed with the time since it fired while it lasts, and ends after Duration.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaVan
{
	public enum UILayer
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerEventAttribute : Attribute
	{
		public USequencerEventAttribute(string eventPath) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerFriendlyNameAttribute : Attribute
	{
		public USequencerFriendlyNameAttribute(string friendlyName) { }
	}

	public class USEventBase : MonoBehaviour
	{
		public float FireTime;
		public float Duration;
		// The object the event acts on.
		public GameObject AffectedObject;

		public virtual void FireEvent() { }
		public virtual void ProcessEvent(float runningTime) { }
		public virtual void EndEvent() { }
		public virtual void StopEvent() { }
		public virtual void UndoEvent() { }
	}

	public class USSequencer : MonoBehaviour
	{
		public float Duration = 10f;

		bool m_Playing;
		float m_RunningTime;
		List<USEventBase> m_Fired = new List<USEventBase>();
		List<USEventBase> m_Ended = new List<USEventBase>();

		public bool IsPlaying { get { return m_Playing; } }

		public float RunningTime
		{
			get { return m_RunningTime; }
			set
			{
				m_RunningTime = Mathf.Clamp(value, 0f, Duration);
				Advance();
			}
		}

		public void Play() { m_Playing = true; }

		public void Pause() { m_Playing = false; }

		// Stops every event that has fired and rewinds to the start.
		public void Stop()
		{
			foreach (USEventBase e in m_Fired)
				e.StopEvent();
			m_Fired.Clear();
			m_Ended.Clear();
			m_Playing = false;
			m_RunningTime = 0f;
		}

		void Update()
		{
			if (!m_Playing)
				return;
			m_RunningTime = Mathf.Min(m_RunningTime + Time.deltaTime, Duration);
			Advance();
			if (m_RunningTime >= Duration)
				m_Playing = false;
		}

		void Advance()
		{
			foreach (USEventBase e in GetComponentsInChildren<USEventBase>())
			{
				if (m_RunningTime < e.FireTime || m_Ended.Contains(e))
					continue;
				if (!m_Fired.Contains(e))
				{
					m_Fired.Add(e);
					e.FireEvent();
				}
				if (m_RunningTime < e.FireTime + e.Duration)
				{
					e.ProcessEvent(m_RunningTime - e.FireTime);
					continue;
				}
				m_Ended.Add(e);
				e.EndEvent();
			}
		}
	}
}
