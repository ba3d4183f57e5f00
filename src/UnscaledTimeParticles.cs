using System;

using UnityEngine;

public class UnscaledTimeParticles : MonoBehaviour
{
    public float speed = 1.0f;
    ParticleSystem[] systems;

    void Awake()
    {
        systems = GetComponentsInChildren<ParticleSystem>(true);
    }

    void Update()
    {
        for (Int32 i = 0; i < systems.Length; ++i)
        {
            // Unscaled delta keeps effects moving while Time.timeScale is zero; each system, children
            // included, is in the list, so each is stepped alone, and restart false continues from
            // the current state.
            systems[i].Simulate(Time.unscaledDeltaTime * speed, false, false);
        }
    }
}
