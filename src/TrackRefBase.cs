/*
 * An edit-mode component for one track piece. It builds and caches its child group transforms on
 * demand: spline guides, splines, lanes and connection points. It keeps ordered input and output
 * connection points, and most spline queries start from their control points. Splines can be built
 * from tri-strip guide meshes, then validated, named and finalised as either a reference or an
 * instance. Setting `owner` through `FinaliseForInstance` is what turns a piece from a reference
 * into an instance, and that changes how far the spline searches reach.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public partial class TrackRefBase : MonoBehaviour
{
    public enum TrackRefType
    {
        Reference,
        Instance
    }

    public enum SplineType
    {
        Alignment, Lane
    }
	
    [HideInInspector]
	public TrackBase        owner;
    /// <summary>
    /// A piece counts as an instance as soon as it has an owning `TrackBase`, and as a reference
    /// while `owner` is null.
    /// </summary>
    public TrackRefType     trackRefType { get { return owner==null ? TrackRefType.Reference : TrackRefType.Instance; } }

    [SerializeField][HideInInspector]
    private Transform       _splineGuideGroup;
    /// <summary>
    /// The child is found or created only when the cached field is null, which includes after the
    /// child object has been destroyed. Unlike the getter, `hasSplineGuideGroup` only checks the
    /// field and never creates anything.
    /// </summary>
    public Transform        splineGuideGroup { get { if (_splineGuideGroup == null) _splineGuideGroup = transform.FindOrCreateChildTransform("SplineGuides"); return _splineGuideGroup; } }
    public bool             hasSplineGuideGroup { get { return _splineGuideGroup != null; } }
    
    [SerializeField][HideInInspector]
    private Transform       _alignmentSplineGuideGroup;
    /// <summary>
    /// Reading this getter also creates the parent "SplineGuides" group if it is missing, because
    /// it goes through `splineGuideGroup`.
    /// </summary>
    public Transform        alignmentSplineGuideGroup { get { if (_alignmentSplineGuideGroup == null) _alignmentSplineGuideGroup = splineGuideGroup.FindOrCreateChildTransform("Alignment"); return _alignmentSplineGuideGroup; } }

    [SerializeField][HideInInspector]
    private Transform       _laneSplineGuideGroup;
    public Transform        laneSplineGuideGroup { get { if (_laneSplineGuideGroup == null) _laneSplineGuideGroup = splineGuideGroup.FindOrCreateChildTransform("Lanes"); return _laneSplineGuideGroup; } }

    [SerializeField][HideInInspector]
    private Transform       _splineGroup;
    public Transform        splineGroup { get { if (_splineGroup == null) _splineGroup = transform.FindOrCreateChildTransform("Splines"); return _splineGroup; } }
    public bool             hasSplineGroup { get { return _splineGroup != null; } }
    
    [SerializeField][HideInInspector]
    private Transform       _alignmentSplineGroup;
    public Transform        alignmentSplineGroup { get { if (_alignmentSplineGroup == null) _alignmentSplineGroup = splineGroup.FindOrCreateChildTransform("Alignment"); return _alignmentSplineGroup; } }

    [SerializeField][HideInInspector]
    private Transform       _laneSplineGroup;
    /// <summary>
    /// This name is shared by two different children: `laneSplineGroup` under "Splines" and
    /// `lanesGroup` directly under the piece.
    /// </summary>
    const string            kGroupName_Lanes = "Lane Splines";
    public Transform        laneSplineGroup { get { if (_laneSplineGroup == null) _laneSplineGroup = splineGroup.FindOrCreateChildTransform(kGroupName_Lanes); return _laneSplineGroup; } }

    /// <summary>
    /// Any direction other than `Input` returns `outputs`. The live list is returned, so changes
    /// made through it change this piece.
    /// </summary>
    public List<TrackRefConnectionPoint>  GetConnections(TrackConnectionDirection dir) { return dir == TrackConnectionDirection.Input ? inputs : outputs; }

    
    [HideInInspector]
    public List<TrackRefConnectionPoint> inputs     = new List<TrackRefConnectionPoint>();
    [HideInInspector]
    public List<TrackRefConnectionPoint> outputs    = new List<TrackRefConnectionPoint>();

    [SerializeField][HideInInspector]
    private Transform   _refConnectionGroup;
    const string        kGroupName_ConnectionPoints = "Connection Points";
    public Transform    refConnectionGroup          { get { if (_refConnectionGroup == null) _refConnectionGroup = transform.FindOrCreateChildTransform(kGroupName_ConnectionPoints); return _refConnectionGroup; } }

    [SerializeField][HideInInspector]
    private Transform   _lanesGroup;
    public Transform    lanesGroup { get { if (_lanesGroup == null) _lanesGroup = transform.FindOrCreateChildTransform(kGroupName_Lanes); return _lanesGroup; } }

    public static T Create<T>(string name) where T : TrackRefBase
    {
        // The count is taken before the new object exists. With two pieces of type `T` already in
        // the scene, the new one is named "name 3".
        var trackRef = (new GameObject(name + " " + (GameObject.FindObjectsOfType<T>().Length+1))).AddComponent<T>();
        // These reads are for their side effect only: each getter creates its child group, so a
        // new piece starts with the full hierarchy.
        var dummy = trackRef.splineGuideGroup;
        dummy = trackRef.laneSplineGuideGroup;
        dummy = trackRef.alignmentSplineGuideGroup;

        // Each new piece gets one input and one output. `AddConnectionPoint` also creates the
        // "Connection Points" group.
        trackRef.AddConnectionPoint(TrackConnectionDirection.Input);
        trackRef.AddConnectionPoint(TrackConnectionDirection.Output);
        dummy = trackRef.splineGroup;
        return trackRef;
    }

    /// <summary>
    /// Returns the index of the connection whose alignment or lane control point is `cp`, or -1.
    /// Only a spline's first control point is searched among the inputs and only its last among the
    /// outputs. Any middle point returns -1 at once.
    /// </summary>
    public int FindConnectionId(CurvySplineSegment cp)
    {
        List<TrackRefConnectionPoint> curConPoints;

        // For a one-point spline the first and last points are the same point, and this branch
        // wins, so only inputs are searched.
        if (cp.ControlPointIndex == 0)
        {
            curConPoints = inputs;
        }
        else if (cp == cp.Spline.GetLastControlPoint())
        {
            curConPoints = outputs;
        } else
        {
            return -1;
        }

        for (int i = 0; i < curConPoints.Count; i++)
        {
            if (curConPoints[i].alignmentSplineCP == cp) return i;
            foreach (var curLaneSpline in curConPoints[i].laneCPs) if (curLaneSpline == cp) return i;
        } 

        return -1;
    }

    /// <summary>
    /// Builds splines from the guide meshes of the chosen kind and moves them under the matching
    /// spline group. The new splines are shown only when selected.
    /// </summary>
    public List<TrackRefSpline> CreateSplinesFromGuides(SplineType type, bool flippedDirection, bool destroyExisting)
    {
        Transform fromParent;
        Transform toParent;

        switch (type)
        {
            case SplineType.Alignment:
                fromParent = alignmentSplineGuideGroup;
                toParent = alignmentSplineGroup;
                break;
            case SplineType.Lane:
                fromParent = laneSplineGuideGroup;
                toParent = laneSplineGroup;
                break;
            default:
                // Unreachable for the two declared values; it yields an empty list without
                // touching any group.
                return new List<TrackRefSpline>();
        }

        // DestroyImmediate shrinks the child list at once, so the children are destroyed from the
        // last one back.
        if (destroyExisting)
        {
            for (int i = toParent.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(toParent.GetChild(i).gameObject);
            }
        }

        // `GetComponentsInChildren` also looks at the guide group itself and skips inactive
        // children.
        var result = CreateSplinesFromTriStrips(fromParent.GetComponentsInChildren<MeshFilter>(), flippedDirection);

        // This reparenting replaces the temporary parent set in `CreateSplinesFromTriStrips`,
        // which always uses `laneSplineGroup`.
        foreach (var spline in result) { spline.transform.parent = toParent; spline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected; }
        return result;
    }

    /// <summary>
    /// Makes one spline per guide mesh, then connects the control points of different splines that
    /// lie within 0.1 units of each other.
    /// </summary>
    public List<TrackRefSpline> CreateSplinesFromTriStrips(MeshFilter[] splineGuides, bool flippedDirection)
    {
        List<TrackRefSpline> result = new List<TrackRefSpline>();
        // create a ref spline for each tristrip/guide
        foreach (var splineGuide in splineGuides)
        {
            var spline = TrackRefSpline.CreateDefault();            
            CreateSplineFromTriStrip.Create(spline, splineGuide.sharedMesh, splineGuide.transform, 0, 0, true, flippedDirection);
            spline.name = splineGuide.name;
            // Reading `laneSplineGroup` here creates "Splines/Lane Splines" even when alignment
            // splines are being built.
            spline.transform.parent = laneSplineGroup;
            result.Add(spline);
        }

        // connected splines
        foreach (TrackRefSpline thisSpline in result)
        {
            foreach (TrackRefSpline otherSpline in result)
            {
                if (thisSpline == otherSpline) continue;

                foreach(var cp in thisSpline.ControlPoints)
                {
                    foreach(var otherSplineCP in otherSpline.ControlPoints)
                    {
                        var distance = Vector3.Distance(cp.Position, otherSplineCP.Position);
                        // Points 0.05 apart get connected; points exactly 0.1 apart do not.
                        if (distance < 0.1f)
						{
                            cp.ConnectTo(otherSplineCP, CurvyConnection.HeadingMode.Sharp, CurvyConnection.SyncMode.SyncPos);
						}
                    }
                }
            }
        }

        return result;
    }

    public void OrientSplineCPsToCurve()
    {
        // Inputs are oriented first, then outputs.
        foreach (var type in new[] { TrackConnectionDirection.Input, TrackConnectionDirection.Output })
        {
            foreach (var curConPoint in GetConnections(type))
            {
                curConPoint.OrientEndCPsToCurve();
            }
        }
    }    

    /// <summary>
    /// The same list is passed to every input and then every output connection point, so all
    /// results gather in the caller's list.
    /// </summary>
    public void FindConnectedLaneSplines(ref List<TrackRefSpline> foundSplines, bool restrictToThisTrack)
    {
        foreach(TrackRefConnectionPoint curInput in inputs)
        {
            curInput.FindConnectedLaneSplines(ref foundSplines, restrictToThisTrack);
        }

        foreach (TrackRefConnectionPoint curOutput in outputs)
        {
            curOutput.FindConnectedLaneSplines(ref foundSplines, restrictToThisTrack);
        }
    }

    /// <summary>
    /// Returns the list it was given, after every connection point has added to it.
    /// </summary>
    public List<TrackRefSpline> FindConnectedAlignmentSplines(ref List<TrackRefSpline> foundSplines, bool restrictToThisTrack)
    {
        var allConnectionRefs = new List<TrackRefConnectionPoint>[] { inputs, outputs };

        foreach (var curGroup in allConnectionRefs)
        {
            foreach (var curInput in curGroup)
            {
                curInput.FindConnectedAlignmentSplines(ref foundSplines, restrictToThisTrack);
            }
        }

        return foundSplines;
    }

    /// <summary>
    /// Alignment splines are gathered before lane splines, into one list.
    /// </summary>
    public void FindAllConnectedSplines(ref List<TrackRefSpline> splines, bool restrictToThisTrack)
    {
        FindConnectedAlignmentSplines(ref splines, restrictToThisTrack);
        FindConnectedLaneSplines(ref splines, restrictToThisTrack);
    }

    /// <summary>
    /// Searches only splines reachable from this piece's connection points, with the search
    /// restricted to this track. It returns the first spline with a matching name, or null.
    /// </summary>
    public TrackRefSpline FindSpline(string name)
    {
        var splines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref splines, true);

        for(int i = 0; i < splines.Count; i++)
        {
            if (splines[i].name == name) return splines[i];
        }

        return null;
    }

    public void RefreshAllMySplines()
    {        
        var splines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref splines, true);

        for (int i = 0; i < splines.Count; i++)
        {
            splines[i].RefreshImmediately();
        }        
    }

    /// <summary>
    /// Both pieces must accept each other's type before their lane spacing is compared.
    /// Out-of-range ids throw from the list indexers.
    /// </summary>
    public virtual bool CanConnectOutputTo(int outputId, TrackRefBase target, int targetInputId)
    {
        if (!CanConnectToType (target) || !target.CanConnectToType (this)) return false;

        var sourceConnection = outputs[outputId];
        var targetConnection = target.inputs[targetInputId];

        return TrackRefConnectionPoint.AreConnectionsSymetrical(sourceConnection, targetConnection);
    }

    public virtual bool CanConnectTo(TrackRefBase target)
    {
        return CanConnectToType(target);
    }

    public List<TrackRefConnectionPoint> GetAllConnectionPointRefs()
    {
        // The capacity is preset; inputs come before outputs.
        var allConnections = new List<TrackRefConnectionPoint>(inputs.Count + outputs.Count);
        allConnections.AddRange(inputs);
        allConnections.AddRange(outputs);
        return allConnections;
    }

    public void DisconnectAll()
    {
        foreach(TrackRefConnectionPoint curInput in inputs)
        {
            curInput.Disconnect();
        }

        foreach (TrackRefConnectionPoint curOutput in outputs)
        {
            curOutput.Disconnect();
        }
    }

	public void ConnectOutputTo(int outputId, TrackRefBase target, int targetInputId, CurvyConnection.SyncMode syncMode, CurvyConnection.HeadingMode headingMode)
    {
        // Both ends are linked through the connection point, which also joins their spline control
        // points. Any link either end had before is dropped first.
        outputs[outputId].ConnectTo(target.inputs[targetInputId], syncMode, headingMode);
    }

    public void DisconnectOutput(int outputId)
    {
        outputs[outputId].Disconnect();
    }

    /// <summary>
    /// An index of -1 appends the point; any other index inserts it, shifting later points up. For
    /// example, inserting into outputs [0, 1] at index 1 gives the new point id 1, and the old
    /// point 1 becomes "Output 2".
    /// </summary>
    public void AddConnectionPoint(TrackConnectionDirection dir, int index = -1)
    {
        // The object stays unnamed until `Setup` calls `UpdateName`.
        var newConnectionPoint = new GameObject().AddComponent<TrackRefConnectionPoint>();
        newConnectionPoint.transform.parent = refConnectionGroup.transform;

        var connectionPointGroup = GetConnections(dir);

        if (index == -1)
        {
            index = connectionPointGroup.Count;
        }

        newConnectionPoint.Setup(this, dir, index);
        connectionPointGroup.Insert(index, newConnectionPoint);

        // Renumbering starts at the insert position, because earlier points keep their ids.
        UpdateConnectionPointIndexes(dir, index);
    }

    public void RemoveConnectionPoint(TrackConnectionDirection dir, int index = -1)
    {
        List<TrackRefConnectionPoint> connectionPointGroup = GetConnections(dir);

        if (index == -1)
        {
            // With -1 the last point is removed. An empty list gives -1 here, and the next check
            // returns.
            index = connectionPointGroup.Count - 1;
        }

        if (index == -1) return; // none to remove

        // The object is destroyed before its list entry is removed. Then every point from the gap
        // onward is renumbered, so ids stay equal to list positions.
        DestroyImmediate(connectionPointGroup[index].gameObject);
        connectionPointGroup.RemoveAt(index);

        UpdateConnectionPointIndexes(dir, index);
    }


    /// <summary>
    /// Rewrites the id and object name of each point from `startingIndex` to the end of the list.
    /// </summary>
    private void UpdateConnectionPointIndexes(TrackConnectionDirection dir, int startingIndex = 0)
    {
        List<TrackRefConnectionPoint> pointGroup = GetConnections(dir);

        for (int i = startingIndex; i < pointGroup.Count; i++)
        {
            pointGroup[i].connectionId = i;
            pointGroup[i].UpdateName();
        }
    }

    public void FinaliseForReference()
    {
        var allSplines = new List<TrackRefSpline>();

        FindAllConnectedSplines(ref allSplines, true);

        foreach (TrackRefSpline refSpline in allSplines)
        {
            refSpline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected;
            refSpline.ShowControlPoints = false;
            refSpline.ShowOrientation = false;
        }
    }

    /// <summary>
    /// Hides the editing aids of every reachable spline and makes this piece their owner. It then
    /// shows alignment splines always, with connections, and strips editor-only children. Setting
    /// `owner` last makes `trackRefType` report `Instance`.
    /// </summary>
    public virtual void FinaliseForInstance(TrackBase newOwner)
    {
        var allSplines = new List<TrackRefSpline>();
        // The splines are gathered while `owner` still holds its old value. For a reference piece
        // the owner is null, so the search is not restricted to an owner.
        FindAllConnectedSplines(ref allSplines, true);

        foreach (TrackRefSpline refSpline in allSplines)
        {
            refSpline.owner = this;
            refSpline.ShowConnections = false;
            refSpline.ShowControlPoints = false;
            refSpline.ShowOrientation = false;
            refSpline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected;
        }

        var alignmentSplines = new List<TrackRefSpline>();
        FindConnectedAlignmentSplines(ref alignmentSplines, true);

        foreach (TrackRefSpline refSpline in alignmentSplines)
        {
            refSpline.ShowControlPoints = false;
            refSpline.ShowGizmos = CurvySpline.GizmoVisibility.Always;
            refSpline.ShowConnections = true;
        }

        var laneSplines = new List<TrackRefSpline>();
        FindConnectedLaneSplines(ref laneSplines, true);

        // If the guide group is already gone, the getter creates an empty one first, so this line
        // always destroys a group.
        DestroyImmediate(splineGuideGroup.gameObject);

        var allChildren = gameObject.GetComponentsInChildren<TrackChildInfo>();

        for (int i = 0; i < allChildren.Length; i++)
        {
            // The null test matters because destroying a parent also destroys its children. A
            // child found earlier in the array can already be gone and then compares equal to
            // null.
            if (allChildren[i] != null && allChildren[i].ignore)
            {
                DestroyImmediate(allChildren[i].gameObject);
            }
        }

        owner = newOwner;
    }

    public void UpdateConnectionPointPositions()
    {
        var allconnections = GetAllConnectionPointRefs();

        for (int i = 0; i < allconnections.Count; i++)
        {
            // Each connection point's transform is moved onto its alignment control point, so
            // `alignmentSplineCP` must be set on every point.
            allconnections[i].transform.position = allconnections[i].alignmentSplineCP.Position;
        }
    }

    /// <summary>
    /// Levels: 0 or below shows control points, connections and orientation, with gizmos always
    /// drawn. Level 1 hides those aids but keeps gizmos always drawn. Level 2 draws gizmos only
    /// when selected.
    /// </summary>
    public const int MaxSplineVisibility = 2;
    public void SetSplineVisibility(int level)
    {
        var splines = new List<TrackRefSpline>();

        FindAllConnectedSplines(ref splines, true);

        for (int i = 0; i < splines.Count; i++)
        {
            bool cpVisible = false;

            if (level < 1) cpVisible = true;

            splines[i].ShowConnections = splines[i].ShowControlPoints = splines[i].ShowOrientation = cpVisible;            
            // Any level other than 2, including values above `MaxSplineVisibility`, keeps gizmos
            // always drawn.
            splines[i].ShowGizmos = level == 2 ? CurvySpline.GizmoVisibility.OnlySelected : CurvySpline.GizmoVisibility.Always;
        }
    }


    public virtual bool ValidateSetupForReference(bool logErrors = true)
    {
        bool setup = true;

        setup &= AreAllConnectionsSetup(logErrors);
        // Names are checked only when the connections passed, so at most one of the two checks
        // logs an error.
        setup = setup && AreSplineNamesUnique(logErrors);

        return setup;
    }

    public bool AreSplineNamesUnique(bool logErrors = true)
    {
        var splines = new List<TrackRefSpline>();
        
        FindAllConnectedSplines(ref splines, true);

        for (int i = 0; i < splines.Count; i++)
        {
            // Every name must start with "Align" or "Lane", as `NameSplines` produces; any other
            // name fails before duplicates are checked.
            if (!(splines[i].name.StartsWith("Align") || splines[i].name.StartsWith("Lane")))
            {
                if (logErrors) Debug.LogError(name + " must have consistently named splines! Run the 'Name Splines' button", gameObject);
                return false;
            }

            // Names are compared pairwise over the whole list; the first duplicate found fails the
            // check.
            for (int j = 0; j < splines.Count; j++)
            {
                if (j != i && splines[j].name == splines[i].name)
                {
                    if (logErrors) Debug.LogError(name + " must have uniquely named splines! Run the 'Name Splines' button", gameObject);
                    return false;
                }
            }            
        }

        return true;
    }

    /// <summary>
    /// Checks the rules below in order and returns false at the first one broken, logging it when
    /// `logErrors` is set. Both lists must have at least one point, and every alignment control
    /// point must be set. Within each list the points must run left to right, and every lane must
    /// be present and use a spline of its own.
    /// </summary>
    public bool AreAllConnectionsSetup(bool logErrors = true)
    {
        if (inputs.Count == 0)
        {
            if (logErrors) Debug.LogError(name + " must have input connection points!", gameObject);
            return false;
        }

        if (outputs.Count == 0)
        {
            if (logErrors) Debug.LogError(name + " must have output connection points!", gameObject);
            return false;
        }

        var allConnections = new List<TrackRefConnectionPoint>[] { inputs, outputs };

        foreach(var conList in allConnections)
        {
            // The ordering check restarts for each list, so inputs and outputs are ordered on
            // their own.
            float lastX = float.NegativeInfinity;

            foreach(var curCon in conList)
            {
                if (curCon.alignmentSplineCP == null)
                {
                    if (logErrors) Debug.LogError(name + " alignment spline is not set.", curCon.gameObject);
                    return false;
                }

                // The x is measured in the piece's space; equal values pass, so two points at the
                // same x are allowed.
                var curX = transform.InverseTransformPoint(curCon.alignmentSplineCP.Position).x;
                // Local x values of -2, 0, 3 pass; 0 then -2 fails.
                if (curX < lastX)
                {
                    if (logErrors) Debug.LogError(name + " TrackGeneration expects connection order to be left to right, left most being positioned further down the x axis. ", curCon.gameObject);
                    return false;
                }
                lastX = curX;

                if (curCon.laneCount == 0)
                {
                    if (logErrors) Debug.LogError(name + " connection:" + curCon.name + "  must have some lane splines described!", curCon.gameObject);
                    return false;
                }

                for (int i = 0; i < curCon.laneCPs.Count; i++)
                {
                    var curLaneCp = curCon.laneCPs[i];

                    if (curLaneCp == null)
                    {
                        if (logErrors) Debug.LogError(name + "'s lanes are not all setup.", curCon.gameObject);
                        return false;
                    }

                    if (curLaneCp.Spline == curCon.alignmentSplineCP.Spline)
                    {
                        if (logErrors) Debug.LogError(name + " cannot re-use alignment spline as lane spline", curCon.gameObject);
                        return false;
                    }

                    for (int j = 0; j < curCon.laneCPs.Count; j++)
                    {
                        // Null lanes are skipped here because the outer loop reports them when it
                        // reaches them.
                        if (j == i || curCon.laneCPs[j] == null) continue;

                        if (curLaneCp.Spline == curCon.laneCPs[j].Spline)
                        {
                            if (logErrors) Debug.LogError(name + " cannot re-use lane splines.", curCon.gameObject);
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Gives every reachable spline a base name, then adds a suffix for each connection it serves.
    /// The direction is "I:" or "O:" and the connection is a letter counted from A; lanes also add
    /// their lane index. For example, input 0's alignment becomes "Align I:A", and lane 2 of output
    /// 1 becomes "Lane O:B2".
    /// </summary>
    public void NameSplines()
    {
        var splines = new List<TrackRefSpline>();

        FindConnectedLaneSplines(ref splines, true);

        // set all lanes RefSpline names generically so we can individually 
        // name the ones we want
        for (int i = 0; i < splines.Count; i++)
        {
            splines[i].name = "Lane";
        }

        splines.Clear();
        // Alignment names are set after lane names, so a spline found both ways ends up called
        // "Align".
        FindConnectedAlignmentSplines(ref splines, true);

        // set all alignments
        for (int i = 0; i < splines.Count; i++)
        {
            splines[i].name = "Align";
        }

        splines.Clear();
        FindAllConnectedSplines(ref splines, true);

        bool[] assigned = new bool[splines.Count];

        var allConTypes = new TrackConnectionDirection[] { TrackConnectionDirection.Input, TrackConnectionDirection.Output };
        for (int iDir = 0; iDir < allConTypes.Length; iDir++)
        {
            var curDir = allConTypes[iDir];
            string dirStr = curDir == TrackConnectionDirection.Input ? "I:" : "O:";
            var curConPoints = GetConnections(curDir);

            for (int iConPoint = 0; iConPoint < curConPoints.Count; iConPoint++)
            {
                var curConPoint = curConPoints[iConPoint];
                var curConLetter = "" + (char)('A' + iConPoint);

                for (int i = 0; i < splines.Count; i++)
                {
                    var curSpline = splines[i];

                    if (curConPoint.GetAlignment() == curSpline)
                    {
                        // A spline used by several connections gathers every matching suffix, for
                        // example "Align I:A O:A".
                        curSpline.name = curSpline.name + " " + dirStr + curConLetter;
                        assigned[i] = true;
                    }

                    for (int j = 0; j < curConPoint.laneCount; j++)
                    {
                        if (curConPoint.GetLane(j) == curSpline)
                        {
                            curSpline.name = curSpline.name + " " + dirStr + curConLetter + j;
                            assigned[i] = true;
                        }
                    }
                }
            }
        }

        // Splines that no connection uses get a running number in list order, for example "Lane
        // 0", "Lane 1".
        int unassignedCount = 0;

        for (int i = 0; i < splines.Count; i++)
        {
            if (assigned[i] == false)
            {
                splines[i].name = splines[i].name + " " + unassignedCount;
                unassignedCount++;
            }
        }
    }    
}
