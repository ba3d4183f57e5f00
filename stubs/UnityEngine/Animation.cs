// Stand-in for the Unity engine (UnityEngine): legacy animation. Clips are named lengths of time; the
// component keeps which are playing, advances them each frame, and starts a queued clip when the one
// before it ends. Nothing is posed: sampling a clip has no visible effect here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }

		public static implicit operator bool(AnimationState state) { return state != null; }
	}

	public class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		[NonSerialized] internal List<string> m_Queue = new List<string>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return m_States.TryGetValue(name, out state) ? state : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States[newName] = new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode };
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Plays the named clip from its start and stops the others.
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				return false;
			foreach (AnimationState other in m_States.Values)
				other.enabled = false;
			if (!state.enabled)
				state.time = 0f;
			if (wrapMode != WrapMode.Default)
				state.wrapMode = wrapMode;
			state.enabled = true;
			return true;
		}

		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }

		public void PlayQueued(string name) { m_Queue.Add(name); }

		public void Rewind()
		{
			foreach (AnimationState state in m_States.Values)
				state.time = 0f;
		}

		public void Sample() { }

		public void Stop()
		{
			foreach (AnimationState state in m_States.Values)
				state.enabled = false;
		}

		void Update()
		{
			foreach (AnimationState state in new List<AnimationState>(m_States.Values))
			{
				if (!state.enabled)
					continue;
				state.time += Time.deltaTime * state.speed;
				if (state.wrapMode != WrapMode.Loop && state.wrapMode != WrapMode.PingPong && state.time >= state.length)
				{
					state.enabled = false;
					if (m_Queue.Count > 0)
					{
						Play(m_Queue[0]);
						m_Queue.RemoveAt(0);
					}
				}
			}
		}
	}
}
