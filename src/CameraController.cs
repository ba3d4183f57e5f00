using UnityEngine;

/// <summary>
/// The game's main camera, which follows the focus transform with the behaviour in use, such as "FollowCutscene".
/// </summary>
public class CameraController : SingletonMonoBehaviour<CameraController>
{
    public Camera mainCamera;
    public Transform focusTransform;
    /// <summary>
    /// Whether the world bends away from the camera, as on the track; off for close-up scenes.
    /// </summary>
    public bool CurveWorld;

    public Transform mainCameraTransform { get { return mainCamera.transform; } }

    public string CurrentBehaviour { get; private set; }

    public void BeginUse(string behaviourName, bool doTransition)
    {
        BeginUse(behaviourName, doTransition ? 1f : 0f);
    }

    public void BeginUse(string behaviourName, float transitionTime)
    {
        CurrentBehaviour = behaviourName;
    }
}
