/*
 * Animates a score label from a start value to a target in fixed increments, lowering the label's
 * alpha and copying each value into the blur labels while counting. Two coroutines run side by
 * side: one steps the number, and the other plays a start sound and then switches to a looping one
 * once the start clip's length has passed. Completion, whether the count reaches it or a caller
 * forces it, stops both coroutines, shows the target at normal alpha, hides the blur and then runs
 * the stored callback.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Ticks up a score and displays blur as it increases.
/// Can also be reset or completed, removing all blur.
/// </summary>
public class BlurCounter : MonoBehaviour 
{
    [SerializeField][Header("-= Score Labels =-")]
    private UILabel m_PrimaryLabel;

    [SerializeField]
    private UILabel[] m_BlurLabels;

    [SerializeField, Header("-= Alpha Controls =-"), Range(0f, 1f)]
    private float m_AlphaNormal;

    [SerializeField, Range(0f, 1f)]
    private float m_AlphaCounting;

    [SerializeField, Header("-= Audio =-")]
    private AudioSource m_ScoreCountStart;

    [SerializeField]
    private AudioSource m_ScoreCountLoop;

    private Action m_OnComplete;
    private int m_FromValue, m_ToValue;
    private float m_OverTime;
    private int m_Steps;
    private bool m_Counting;

    /// <summary>
    /// Shows a value directly at normal alpha with every blur label hidden.
    /// </summary>
    public void ShowValue(int lValue)
    {
        m_PrimaryLabel.alpha = m_AlphaNormal;
        m_PrimaryLabel.text = lValue.ToString();

        for (int iBlurLabel = 0; iBlurLabel < m_BlurLabels.Length; iBlurLabel ++)
        {
            m_BlurLabels[iBlurLabel].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the count settings and starts both coroutines by name. A missing primary label
    /// returns before anything is stored.
    /// </summary>
    public void CountUp(int lFromValue, int lToValue, float lOverTime, Action lOnComplete, int lSteps = 50)
    {
        if (m_PrimaryLabel == null)
        {
            Debug.LogError("Unable to count value without a primary value label.");
            return;
        }

        m_OnComplete = lOnComplete;
        m_FromValue = lFromValue;
        m_ToValue = lToValue;
        m_OverTime = lOverTime;
        m_Steps = lSteps;
        m_Counting = true;
        StartCoroutine("_Counting");
        StartCoroutine("_CountAudio");
    }

    private IEnumerator _Counting()
    {
        m_PrimaryLabel.alpha = m_AlphaCounting;

        for (int iBlurLabel = 0; iBlurLabel < m_BlurLabels.Length; iBlurLabel ++)
        {
            m_BlurLabels[iBlurLabel].gameObject.SetActive(true);
        }

        // Uses at most 50 steps and fewer for small counts, so counting to the start value makes
        // lSteps 0 and the interval below infinite.
        int lSteps = Mathf.Min(m_ToValue - m_FromValue, 50);
        // The step size comes from the distance from the start; for example counting from 0 to
        // 120 gives 50 steps of 3.
        int lInc = Mathf.CeilToInt(Mathf.Max(((float) (m_ToValue - m_FromValue) / (float) lSteps), 1f));
        int lScore = m_FromValue;
        // Example: counting from 0 to 20 over 2 seconds gives 20 steps of 1, one every 0.1
        // seconds. A target below the start skips the loop and completes at once.
        float lTimeIncrement = m_OverTime / lSteps;

        while (lScore < m_ToValue)
        {
            // Clamped so the last step lands exactly on the target.
            lScore = Mathf.Min(lScore + lInc, m_ToValue);
            m_PrimaryLabel.text = lScore.ToString();

            for (int iBlurLabel = 0; iBlurLabel < m_BlurLabels.Length; iBlurLabel ++)
            {
                m_BlurLabels[iBlurLabel].text = m_PrimaryLabel.text;
            }
            yield return new WaitForSeconds(lTimeIncrement);
        }

        ShowCompleteScore();
    }

    private IEnumerator _CountAudio()
    {
        m_ScoreCountStart.gameObject.SetActive(true);
        float lTime = 0f;

        while (m_Counting)
        {
            lTime += Time.deltaTime;

            // Once the start clip's length has elapsed, the loop source takes over; this switch
            // repeats on every later frame while counting.
            if (lTime >= m_ScoreCountStart.clip.length)
            {
                m_ScoreCountStart.gameObject.SetActive(false);
                m_ScoreCountLoop.gameObject.SetActive(true);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Passing false drops the stored callback, so finishing this way notifies no one.
    /// </summary>
    public void CompleteCountInstant(bool lUseCallback)
    {
        if (!lUseCallback)
        {
            m_OnComplete = null;
        }

        ShowCompleteScore();
    }

    private void ShowCompleteScore()
    {
        // Stops both coroutines first, so neither can overwrite the final text or turn the audio
        // back on afterwards.
        StopAllCoroutines();
        m_ScoreCountStart.gameObject.SetActive(false);
        m_ScoreCountLoop.gameObject.SetActive(false);

        m_PrimaryLabel.text = m_ToValue.ToString();
        m_PrimaryLabel.alpha = m_AlphaNormal;

        for (int iBlurLabel = 0; iBlurLabel < m_BlurLabels.Length; iBlurLabel ++)
        {
            m_BlurLabels[iBlurLabel].gameObject.SetActive(false);
        }

        m_Counting = false;

        // The callback runs last, after all counting state is reset, so it can start a new count.
        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
    }
}
