/*
 * Gives the object a random scale between 1.5 and 3 and a random spin about Z, turned 180 degrees
 * about Y, each time it is enabled.
 */
using UnityEngine;

public class Crack : MonoBehaviour {

    private Transform m_Transform;

    void Awake()
    {
        m_Transform = transform;
    }

    void OnEnable()
    {
        m_Transform.localScale = Vector3.one * Random.Range(1.5f, 3f);
        m_Transform.localRotation = Quaternion.Euler(0, 180, Random.Range(0, 360f));
    }
}
