/*
 * Each time the object is enabled, poses every Animation under it at its first frame and leaves it
 * stopped, by rewinding, playing, sampling once and stopping.
 */
using UnityEngine;

public class ResetAnimations : MonoBehaviour {

    void OnEnable()
    {
        DoReset();
    }

	public void DoReset ()
    {
        Animation[] myAnimations = GetComponentsInChildren<Animation>();
        for (int i = 0; i < myAnimations.Length; ++i)
        {
            myAnimations[i].Rewind();
            myAnimations[i].Play();
            myAnimations[i].Sample();
            myAnimations[i].Stop();
        }
    }	
}
