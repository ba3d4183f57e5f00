// Stand-in for the Unity engine (UnityEngine): cameras and sound sources keep their settings; rendering and
// playback belong to the device, which is not here.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float depth;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;

		// The first enabled camera whose object is tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				return null;
			}
		}

		public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }

		public void Render() { }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		[System.NonSerialized] internal System.Collections.Generic.List<AudioClip> m_OneShots = new System.Collections.Generic.List<AudioClip>();

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot) { m_OneShots.Add(oneShot); }
	}
}
