/*
 * Tracks badge paths, which are ordered chains of screen/button entries that lead to one badge,
 * each entry with an optional visibility callback. A path is built with AddPath calls and then
 * FinalizePath. FinalizePath skips a path equal to one already stored. Otherwise it swaps each
 * entry's reference for the shared one in a static registry, so paths that touch the same screen
 * and button count against one object, and then stores the path. Whenever a panel is enabled,
 * every stored path attaches badges to matching components on that panel. The last entry's
 * components are hooked so that clearing one removes the whole path and its references.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BadgeManager : SingletonMonoBehaviour<BadgeManager>
{
    public enum EBadgeType
    {
        BasicBadge = 0
    }

    public GameObject basicBadge;

    private List<BadgePath> _paths = new List<BadgePath>();

    /// <summary>
    /// Pairs a shared screen/button reference with one path's own visibility callback. Equality
    /// looks only at the screen and button names, so a different callback never makes two entries
    /// differ.
    /// </summary>
    public class ScreenButtonReferenceWithCallback
    {
        public delegate bool IsBadgeVisible(ScreenButtonReference screenRef);

        public ScreenButtonReference ScreenRef;
        public IsBadgeVisible IsActiveCallback;

        private ScreenButtonReferenceWithCallback(string pScreenName, string pButtonName, IsBadgeVisible pIsActive)
        {
            ScreenRef = new ScreenButtonReference(pScreenName, pButtonName);
            IsActiveCallback = pIsActive;
        }

        /// <summary>
        /// True when there is no callback, or when the callback returns true for this entry's
        /// reference.
        /// </summary>
        public bool IsActiveSelf
        {
            get
            {
                if (IsActiveCallback != null)
                {
                    if (!IsActiveCallback.Invoke(ScreenRef))
                        return false;
                }
                return true;
            }
        }

        public static ScreenButtonReferenceWithCallback CreateScreenReference(string pScreenName, string pButtonName,
            IsBadgeVisible pIsActive)
        {
            return new ScreenButtonReferenceWithCallback(pScreenName, pButtonName, pIsActive);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ScreenButtonReferenceWithCallback p = obj as ScreenButtonReferenceWithCallback;
            if ((System.Object)p == null)
            {
                return false;
            }

            return (p.ScreenRef.ButtonName == this.ScreenRef.ButtonName) &&
                    (p.ScreenRef.ScreenName == this.ScreenRef.ScreenName);
        }

        /// <summary>
        /// Replaces ScreenRef with the registry's shared instance when one with the same names
        /// exists; the reference built in the constructor is then dropped.
        /// </summary>
        public void MergeScreenReference(BadgePath pPath)
        {
            ScreenRef = ScreenButtonReference.MergeScreenReference(ScreenRef, pPath);
        }

        /// <summary>
        /// One screen/button pair shared by every path that reaches it. _refCountList holds those
        /// paths, once per matching entry, so a path that lists the same pair twice appears twice.
        /// </summary>
        public class ScreenButtonReference
        {
            public string ScreenName;
            public string ButtonName;

            private BadgeComponent[] _badgeComponent = null;

            private List<BadgePath> _refCountList = new List<BadgePath>();

            /// <summary>
            /// Shared by all instances; an entry stays listed until RemoveRef takes away its last
            /// path.
            /// </summary>
            private static List<ScreenButtonReference> m_activeReferences = new List<ScreenButtonReference>();

            public ScreenButtonReference(string pScreenName, string pButtonName)
            {
                ScreenName = pScreenName;
                ButtonName = pButtonName;
            }

            /// <summary>
            /// Visible if any referencing path is active up to this point, so one path whose
            /// callback returns false does not hide a button that another path still shows.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    for (int i = 0; i < _refCountList.Count; i++)
                    {
                        if (_refCountList[i].IsActive(this))
                            return true;
                    }

                    return false;
                }
            }


            /// <summary>
            /// Each read queries the named panel again for BadgeComponents whose BadgeIdentifier
            /// equals ButtonName, inactive children included. It pushes the current IsActive state
            /// into each one, so reading this has side effects. When nothing matches, the result is
            /// an empty array rather than null.
            /// </summary>
            public BadgeComponent[] m_BadgeComponent
            {
                get
                {
                    UIPanel lScreen = UI.Instance.GetPanel(ScreenName);
                    _badgeComponent =  lScreen.GetComponentsInChildren<BadgeComponent>(true).Where(c => c.BadgeIdentifier == ButtonName).ToArray();

                    for (int i = 0; i < _badgeComponent.Length; i++)
                    {
                        if(_badgeComponent[i] != null)
                            _badgeComponent[i].MakeActive(IsActive);
                    }

                    return _badgeComponent;
                }
            }

            /// <summary>
            /// Counts paths that still reference this button, minus each inactive path.
            /// </summary>
            public int RefCount
            {
                get
                {
                    // Example: three referencing paths with one inactive at this reference give 3
                    // - 1 = 2.
                    int lCount = _refCountList.Count;

                    for (int i = 0; i < _refCountList.Count; i++)
                    {
                        if (!_refCountList[i].IsActive(this))
                        {
                            lCount--;
                        }
                    }

                    return lCount;
                }
            }

            private void AddRef(BadgePath pPath)
            {
                _refCountList.Add(pPath);
            }

            public void RemoveRef(BadgePath pPath)
            {
                _refCountList.Remove(pPath);

                // Dropping the empty reference lets a later path with the same names register a
                // new instance instead of reusing this one.
                if (_refCountList.Count == 0)
                    m_activeReferences.Remove(this);
            }

            public static ScreenButtonReference MergeScreenReference(ScreenButtonReference pInRef, BadgePath pPath)
            {
                // Linear search by names. A match gains the path and has its components refreshed,
                // and the incoming reference is discarded in favour of the registered one.
                for (int i = 0; i < m_activeReferences.Count; i++)
                {
                    if (pInRef.ScreenName == m_activeReferences[i].ScreenName &&
                        pInRef.ButtonName == m_activeReferences[i].ButtonName)
                    {
                        m_activeReferences[i].AddRef(pPath);

                        if (m_activeReferences[i].m_BadgeComponent != null)
                        {
                            for (int j = 0; j < m_activeReferences[i].m_BadgeComponent.Length; j++)
                            {
                                m_activeReferences[i].m_BadgeComponent[j].MakeActive(m_activeReferences[i].IsActive);
                            }
                        }
                        return m_activeReferences[i];
                    }
                }

                // With no match, the incoming reference itself becomes the shared instance.
                m_activeReferences.Add(pInRef);
                pInRef.AddRef(pPath);
                return pInRef;
            }
        }
    }

    /// <summary>
    /// An ordered chain of entries that leads to one badge; BadgeType is handed to every
    /// AttachBadge call.
    /// </summary>
    public class BadgePath
    {
        private BadgeComponent[] _endOfPath = null;

        public EBadgeType BadgeType;

        List<ScreenButtonReferenceWithCallback> Path = new List<ScreenButtonReferenceWithCallback>();

        public BadgePath()
        { }

        /// <summary>
        /// Equal when both paths hold the same number of entries, with matching screen and button
        /// names in the same order. BadgeType and callbacks are ignored, so a path that differs
        /// only in those counts as a duplicate.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            BadgePath p = obj as BadgePath;
            if ((System.Object)p == null)
            {
                return false;
            }

            if (p.Path.Count != Path.Count)
                return false;

            for (int i = 0; i < Path.Count; i++)
            {
                ScreenButtonReferenceWithCallback local = Path[i];
                ScreenButtonReferenceWithCallback remote = p.Path[i];
                if (!remote.Equals(local))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns this so calls chain. Add every entry before FinalizePath, because merging and
        /// the duplicate check use the list as it stands at that point.
        /// </summary>
        public BadgePath AddPath(string pScreenName, string pButtonName, ScreenButtonReferenceWithCallback.IsBadgeVisible pIsActive = null)
        {
            Path.Add(ScreenButtonReferenceWithCallback.CreateScreenReference(pScreenName, pButtonName, pIsActive));
            return this;
        }

        /// <summary>
        /// Only entries whose screen name equals the enabled panel's name are processed, in path
        /// order.
        /// </summary>
        internal void PanelEnabled(UIPanel obj)
        {
            var lPathHidden = false;

            for (int i = 0; i < Path.Count; i++)
            {
                ScreenButtonReferenceWithCallback lReference = Path[i];
                if (obj.name == lReference.ScreenRef.ScreenName)
                {
                    BadgeComponent[] comps = lReference.ScreenRef.m_BadgeComponent;
                    // Entries with no matching components are skipped before the hidden check, so
                    // they never hide later entries.
                    if (comps == null || comps.Length == 0)
                        continue;

                    // Once an inactive entry on this panel is met, it and every later entry on the
                    // panel attach hidden badges. Example: with entries A, B and C on one panel
                    // and B inactive, A attaches visible while B and C attach hidden.
                    if (!lReference.ScreenRef.IsActive)
                        lPathHidden = true;

                    for (int j = 0; j < comps.Length; j++)
                    {
                        // Uses the component's own widget, or else the first widget found beneath
                        // it; a component with neither gets no badge.
                        UIWidget widget = comps[j].GetComponent<UIWidget>();
                        if (widget == null)
                        {
                            UIWidget[] lwidget = comps[j].GetComponentsInChildren<UIWidget>();
                            if (lwidget.Length > 0)
                                widget = lwidget[0];
                        }
                        if (widget != null)
                            comps[j].AttachBadge(widget, BadgeType, lReference.ScreenRef, !lPathHidden);
                    }

                    // Only the final entry's components end the path. OnClear is assigned rather
                    // than added, so when several paths end on the same component, the path
                    // processed last in the manager's list receives the clear.
                    if (i == Path.Count - 1)
                    {
                        _endOfPath = comps;
                        for (int j = 0; j < comps.Length; j++)
                        {
                            _endOfPath[j].OnClear = PathCleared;
                        }
                    }
                }
            }
        }

        private void PathCleared(BadgeComponent badge)
        {
            // Ignores clears from components that are not this path's end components.
            int lInd = Array.FindIndex(_endOfPath, b => b == badge);
            if (lInd != -1)
            {
                BadgeManager.Instance.RemoveBadgePath(this);
                _endOfPath = null;
            }
        }

        /// <summary>
        /// Removes this path from each entry's reference before reading the components, so RefCount
        /// already excludes it. A badge is removed only when no active path still counts that
        /// reference. Components are matched here by GameObject name, not by BadgeIdentifier.
        /// </summary>
        public void RemoveAllBadges()
        {
            for (int i = 0; i < Path.Count; i++)
            {
                ScreenButtonReferenceWithCallback lRef = Path[i];
                lRef.ScreenRef.RemoveRef(this);
                BadgeComponent[] lComp = lRef.ScreenRef.m_BadgeComponent;
                if (lComp != null)
                {
                    for (int j = 0; j < lComp.Length; j++)
                    {
                        if (lComp[j].name == lRef.ScreenRef.ButtonName)
                        {
                            if (lRef.ScreenRef.RefCount == 0)
                            {
                                lComp[j].RemoveBadge();
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Walks every entry whatever its screen. As in PanelEnabled, one inactive entry hides its
        /// own badges and those of every later entry in this path; a component shared by several
        /// paths ends with the value from the last path refreshed.
        /// </summary>
        public void RefreshBadgeVisibility()
        {
            var lPathHidden = false;
            for (int i = 0; i < Path.Count; i++)
            {
                ScreenButtonReferenceWithCallback lReference = Path[i];
                if (!lReference.ScreenRef.IsActive)
                    lPathHidden = true;

                if (lReference.ScreenRef.m_BadgeComponent != null)
                {
                    for (int j = 0; j < lReference.ScreenRef.m_BadgeComponent.Length; j++)
                    {
                        
                        lReference.ScreenRef.m_BadgeComponent[j].MakeActive(!lPathHidden && lReference.ScreenRef.IsActive);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a duplicate. Otherwise it merges every entry into the shared registry
        /// before storing the path, so the stored path refers to the shared instances.
        /// </summary>
        internal void FinalizePath()
        {
            if (BadgeManager.Instance.HasMatchingPath(this))
                return;

            for (int i = 0; i < Path.Count; i++)
            {
                Path[i].MergeScreenReference(this);
            }

            BadgeManager.Instance.StorePath(this);
        }

        /// <summary>
        /// Active when this entry and every earlier entry pass their own callbacks. Example: in A →
        /// B → C with B's callback false, B and C are inactive but A is active. Matching is by
        /// object identity; a reference missing from the path gives index -1, which skips the loop
        /// and returns true.
        /// </summary>
        internal bool IsActive(ScreenButtonReferenceWithCallback.ScreenButtonReference screenButtonReference)
        {
            int lCurrentRef = Array.FindIndex(Path.ToArray(), p => p.ScreenRef == screenButtonReference);

            for (int i = lCurrentRef; i >= 0; i--)
            {
                if (!Path[i].IsActiveSelf)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Hides the base Start and hooks panel enabling, so badges attach whenever a panel opens.
    /// </summary>
    public new void Start()
    {
        UI.Instance.OnPanelEnabled += PanelEnabledCallback;
    }
    
    /// <summary>
    /// Starts a new path with its badge type and first entry. The caller chains further AddPath
    /// calls and finishes with FinalizePath to register it.
    /// </summary>
    public  BadgePath AddPath(string pScreenName, string pButtonName, EBadgeType pType, ScreenButtonReferenceWithCallback.IsBadgeVisible pIsActive = null)
    {
        BadgePath lPath = new BadgePath {BadgeType = pType};
        return lPath.AddPath(pScreenName, pButtonName, pIsActive);

    }

    public void RefreshBadgesForScreen(UIPanel obj)
    {
        for (int i = 0; i < _paths.Count; i++)
        {
            BadgePath lPath = _paths[i];
            lPath.PanelEnabled(obj);
        }
    }

    public void RefreshBadgeVisibility()
    {
        for (int i = 0; i < _paths.Count; i++)
        {
            BadgePath lPath = _paths[i];
            lPath.RefreshBadgeVisibility();
        }
    }

    private void PanelEnabledCallback(UIPanel obj)
    {
        RefreshBadgesForScreen(obj);
    }

    public void RemoveBadgePath(BadgePath path)
    {
        // The path leaves the list before its badges are removed, so later refreshes and panel
        // events no longer reach it.
        _paths.Remove(path);
        path.RemoveAllBadges();
    }

    internal void StorePath(BadgePath badgePath)
    {
        // Repeats the duplicate check FinalizePath already made, so direct callers cannot store an
        // equal path twice.
        if (!HasMatchingPath(badgePath))
        {
            _paths.Add(badgePath);
        }
    }

    public bool HasMatchingPath(BadgePath badgePath)
    {
        for (int i = 0; i < _paths.Count; i++)
        {
            if (_paths[i].Equals(badgePath))
                return true;
        }

        return false;
    }

}
