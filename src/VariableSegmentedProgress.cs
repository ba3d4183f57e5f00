/*
 * Draws a vertical bar of SegmentCount equal segments with dividers between them, lighting the
 * first Value segments. Both setters clamp their input and refresh only when the stored value
 * changes. RefreshDisplay rebuilds children from the templates when the child count differs from
 * SegmentCount, then toggles segments found by their "Segment_i" names, so build and lookup names
 * must match.
 */
using UnityEngine;
using System;

public class VariableSegmentedProgress : MonoBehaviour
{
    #region Exposed

    [Header("-= Dividers =-")]
    [SerializeField]
    GameObject m_DividerTemplate;
    [SerializeField]
    Transform m_DividerGroup;

    [SerializeField]
    [Header("-= Segments =-")]
    GameObject m_SegmentTemplate;
    [SerializeField]
    Transform m_SegmentGroup;
    [SerializeField]
    int m_SegmentPadding;

    [SerializeField]
    [Header("-= Other =-")]
    UIWidget m_Widget;
    #endregion

    #region Private Variables

    private int m_Value;
    private int m_SegmentCount;

    #endregion

    #region Access

    public int Value
    {
        get { return m_Value; }
        set
        {
            // With 5 segments, setting 8 stores 5 and lights every segment.
            value = Mathf.Clamp(value, 0, m_SegmentCount);

            if (m_Value != value)
            {
                m_Value = value;
                RefreshDisplay();
            }
        }
    }
    public int SegmentCount
    {
        get { return m_SegmentCount; }
        set
        {
            // Setting 0 or a negative count stores 1.
            value = Mathf.Max(1, value);

            if (m_SegmentCount != value)
            {
                m_SegmentCount = value;
                RefreshDisplay();
            }
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// The first inactive segment is the next one to fill; returns Vector3.zero once all are
    /// active.
    /// </summary>
    public Vector3 GetNextSegmentWorldLocation()
    {
        for (Int32 i = 0; i < m_SegmentCount; ++i)
        {
            Transform lSegment = m_SegmentGroup.FindChild("Segment_" + i);
            if (!lSegment.gameObject.activeInHierarchy)
            {
                return lSegment.position;
            }
        }

        return Vector3.zero;
    }

    public void RefreshDisplay()
    {
        // Height 100 with 4 segments gives pos y -50 and seg y 25, so dividers land at -25, 0, 25
        // and segments center at -37.5, -12.5, 12.5, 37.5.
        Vector3 pos = Vector3.up  * m_Widget.height * -0.5f;
        Vector3 seg = Vector3.up  * (m_Widget.height / m_SegmentCount);

        if (m_SegmentCount != m_SegmentGroup.childCount)
        {
            Debug.Log(string.Format("Segment count does not match current state Count({0}) Children({1}) Updating..", SegmentCount, m_SegmentGroup.childCount));
            Generic.DestroyChildren(m_DividerGroup);
            Generic.DestroyChildren(m_SegmentGroup);
            // Clones copy the template's active state, so templates are shown while cloning and
            // hidden again afterwards.
            m_SegmentTemplate.SetActive(true);
            m_DividerTemplate.SetActive(true);

            for (Int32 i = 0; i < m_SegmentCount; ++i)
            {
                //Dividers
                if (i < (m_SegmentCount - 1))
                {
                    GameObject divider = Instantiate(m_DividerTemplate) as GameObject;
                    divider.name = "Divider_" + i;
                    Generic.ObjectAttach(divider.transform, m_DividerGroup);
                    divider.transform.localPosition = pos + (seg * (i + 1));
                }

                //Segments
                {
                    GameObject segment = Instantiate(m_SegmentTemplate) as GameObject;
                    segment.name = "Segment_" + i;
                    Generic.ObjectAttach(segment.transform, m_SegmentGroup);
                    segment.transform.localPosition = pos + (seg * (i + 0.5f));

                    UISprite sprite = segment.GetComponent<UISprite>();
                    // With seg y 25 and padding 4, the sprite height is 23.
                    sprite.height = Mathf.FloorToInt(seg.y - (m_SegmentPadding * 0.5f));
                }
            }
            m_SegmentTemplate.SetActive(false);
            m_DividerTemplate.SetActive(false);
        }

        // Only segments whose state differs are toggled; Value 2 of 4 shows Segment_0 and
        // Segment_1.
        for (Int32 i = 0; i < m_SegmentCount; ++i)
        {
            Transform targ = m_SegmentGroup.FindChild("Segment_" + i);
            if (!targ.gameObject.activeSelf && i < m_Value)
            {
                targ.gameObject.SetActive(true);
            }
            else if (targ.gameObject.activeSelf && i >= m_Value)
            {
                targ.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
