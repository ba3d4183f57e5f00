/*
 * Undoes any deactivation of its GameObject while the game is playing.
 */
using UnityEngine;

public class DisableError : MonoBehaviour
{

    void OnEnable()
    {

    }

    void OnDisable()
    {
        if(Application.isPlaying)
        {
            gameObject.SetActive(true);
        }
    }
}
