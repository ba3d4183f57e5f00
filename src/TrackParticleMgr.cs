/// <summary>
/// The particle effects that follow the runner along the track.
/// </summary>
public class TrackParticleMgr : SingletonMonoBehaviour<TrackParticleMgr>
{
    public void AttachToHugo()
    {
        transform.SetParent(HugoController.Instance.m_HugoTransformRoot, false);
    }
}
