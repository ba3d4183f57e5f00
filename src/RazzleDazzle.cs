/*
 * Plays an occasional sparkle over a group of sprites. After a random wait it picks one sprite,
 * plays its fade, spin and scale tweens forward, then reverses the fade, and waits again. Update
 * counts down _stateTimeRemain and steps to the next state each time it runs out, so the states
 * loop through wait, fade in and fade out. OnEnable restarts the loop from a fresh wait with every
 * sprite hidden and its tweens stopped. SetActive separately toggles a scale tween on this object
 * and the enabled state of a parent button.
 */
using System.Collections.Generic;
using UnityEngine;

public class RazzleDazzle : MonoBehaviour
{
    enum EState
    {
        kWait,
        kFadeIn,
        kFadeOut,
        Count,
    }

    public List<UISprite> m_sparkles;

    public float minTime = 2;
    public float maxTime = 5;

    /// <summary>
    /// Current step of the loop; it is advanced only through SetState.
    /// </summary>
    private EState    _state = EState.kWait;
    private float _stateTimeRemain;
    private UISprite _currentSparkle;

    public void OnStart()
    {
        ResetRazzleDazzle();
    }

    public void ResetRazzleDazzle()
    {
        for (int i = 0; i < m_sparkles.Count; ++i)
        {
            UIUtil.DisableAllTweens(m_sparkles[i].gameObject);
            m_sparkles[i].alpha = 0f;
        }
    }

    public void OnEnable()
    {
        _stateTimeRemain = Random.Range(minTime, maxTime);
        _state = EState.kWait;

        for (int i = 0; i < m_sparkles.Count; ++i)
        {
            UIUtil.DisableAllTweens(m_sparkles[i].gameObject);
            m_sparkles[i].alpha = 0f;
        }
    }

    private void Update()
    {
        _stateTimeRemain -= Time.deltaTime;

        if (_stateTimeRemain <= 0f)
        {
            // Enum arithmetic steps to the next state; reaching Count wraps back to kWait.
            EState nextState = _state + 1;

            if (nextState == EState.Count)
            {
                nextState = EState.kWait;
            }

            SetState(nextState);
        }
    }

    public void SetActiveTrueCallback()
    {
        SetActive(true);
    }

    public void SetActive(bool pActive)
    {
        var myTween = GetComponent<TweenScale>();
        myTween.ResetToBeginning();
        myTween.enabled = pActive;

        UIButton isButton = GetComponentInParent<UIButton>();

        if(isButton != null)
        {
            // The parent button is disabled while the tween runs and re-enabled when the tween is
            // switched off.
            isButton.enabled = !pActive;
        }
    }

    private void SetState(EState eState)
    {
        switch (eState)
        {
            case EState.kWait:
                _stateTimeRemain = Random.Range(minTime, maxTime);
                break;
            case EState.kFadeIn:
                // The integer overload of Random.Range excludes its upper bound, so the index
                // stays within the list.
                _currentSparkle = m_sparkles[Random.Range(0, m_sparkles.Count)];

                var myTweenAlpha = _currentSparkle.GetComponent<TweenAlpha>();
                myTweenAlpha.ResetToBeginning();
                myTweenAlpha.PlayForward();

                var myTweenRot = _currentSparkle.GetComponent<TweenRotation>();
                myTweenRot.ResetToBeginning();
                myTweenRot.PlayForward();

                var myTweenScale = _currentSparkle.GetComponent<TweenScale>();
                myTweenScale.ResetToBeginning();
                myTweenScale.PlayForward();

                // Fade-out starts once the spin has this much time left. For example, a 1.5 s spin
                // and a 0.5 s fade give a 1 s wait, and the 0.5 s reverse fade then ends as the
                // spin does.
                _stateTimeRemain = myTweenRot.duration - myTweenAlpha.duration;
                break;
            case EState.kFadeOut:
                var currentTweenAlpha = _currentSparkle.GetComponent<TweenAlpha>();
                currentTweenAlpha.PlayReverse();
                _stateTimeRemain = currentTweenAlpha.duration;
                break;
        }

        _state = eState;
    }
}
