using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To move all soldiers of a certaint squad
/// in a perfect way. BECAREFUL:
/// Those are not monobehaviour, dont try to do
/// AddComponent<soldierMovement...>. I dont need it
/// to be a monobehaviour, so lets make it lighter.
/// </summary>
public class SoldierMovement
{
    protected SoldierMovement(SoldiersManager manager)
    {
        m_unitManager = manager;
    }

    #region Properties

    public bool DebugShow { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Base version places nothing and returns false; subclasses put one unit back at its line
    /// slot.
    /// </summary>
    public virtual bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset)
    {
        return false;
    }

    /// <summary>
    /// Override to move units of the group at the next time step
    /// </summary>
    public virtual bool MoveGroup(Squad group, LineNormal line)
    {
        return false;
    }
    /// <summary>
    /// Override to check this class can be used to move a group
    /// with the given parameters.
    /// </summary>
    public virtual bool CouldUse(Squad group, LineNormal line)
    {
        return true;
    }

    #endregion

    ///<summary> Move group according to the formation a the current position</summary>
    ///<param name="unitRandomPositionRadius">If the parameter is set (not equal to -1 by default), it will randomize the position in the given radius. This can be useful to have a smooth and natural line</param>
    public void MoveGroupCurrentFormation(Squad squad, Vector3 destination, float unitRandomPositionRadius = -1f) {
        // Each unit keeps its offset from the squad's current center of mass, so the squad's shape
        // moves to the destination unchanged.
        Vector3 centerOfMass = squad.CenterOfMass;

        foreach (Unit unit in squad.Units) {

            // Dead units keep their destination but are not moved.
            if (unit.IsDead) {
                continue;
            }

            Vector3 randomPosition = Vector3.zero;
            // Any value of zero or below (the default is -1) turns off the random offset.
            if (unitRandomPositionRadius > 0) {
                Vector2 randomSquare = Random.insideUnitCircle;
                randomPosition = new Vector3(randomSquare.x, 0, randomSquare.y) * unitRandomPositionRadius;
            }

            Vector3 newUnitDestination = unit.Position - centerOfMass;
            Vector3 newPosition = destination + newUnitDestination + unit.OffsetFromWantedPosition + randomPosition;
            unit.SetDestination(ref newPosition);
        }
    }


    /// <summary>
    /// Unlike MoveGroupCurrentFormation, the shape is taken around the center of the current
    /// destinations and dead units are moved too.
    /// </summary>
    public void MoveGroupLastFormation(Squad squad, Vector3 destination) {

        Vector3 centerOfMass = squad.ComputeCenterOfDestination();

        foreach (Unit unit in squad.Units) {
            Vector3 newUnitDestination = unit.Destination - centerOfMass;
            Vector3 newPosition = destination + newUnitDestination + unit.OffsetFromWantedPosition;
            unit.SetDestination(ref newPosition);
        }

    }

    /// <summary>
    /// Returns false when a position is closer than 0.75 * radius to any used position, or when the
    /// manager reports it taken. A null list skips the first check.
    /// </summary>
    protected bool IsPositionAvailable(Vector3 position, List<Vector3> usedPositions, float radius)
    {
        if (usedPositions != null)
        {
            foreach (Vector3 usedPosition in usedPositions)
            {
                // Squared comparison; callers pass Spacing * 0.5, so with Spacing 2 the limit is
                // 0.75 (0.5625 squared).
                if (Vector3.SqrMagnitude(usedPosition - position) < radius * radius * 0.75f * 0.75f) {
                    return false;
                }
            }
        }

        bool isPositionFree = m_unitManager.IsPositionFree(position);

        // The manager check runs before the debug draw so the ray colour shows the result that is
        // returned.
        if (DebugShow)
        {
            ShowDebug(position, isPositionFree);
        }


        return isPositionFree;

    }

    /// <summary>
    /// Returns a sorted copy, leaving the squad's own unit list unchanged; the order comes from
    /// Unit's comparison.
    /// </summary>
    public static List<Unit> OrderByOrderId(Squad group)
    {
        List<Unit> units = new List<Unit>(group.Units);
        units.Sort();
        return units;
    }

    private static Vector3 ShowDebug(Vector3 position, bool isPositionFree)
    {
        Color rayColor = isPositionFree ? Color.green : Color.red;
        Debug.DrawRay(position - Vector3.up, 2 * Vector3.up, rayColor, 10);
        Debug.DrawRay(position - Vector3.left, 2 * Vector3.left, rayColor, 10);
        Debug.DrawRay(position - Vector3.forward, 2 * Vector3.forward, rayColor, 10);
        return position;
    }

    private readonly SoldiersManager m_unitManager;
}

/// <summary>
/// Spreads a squad along a drawn line, first evenly over its whole length, then packed at Spacing
/// steps if that fails.
/// </summary>
public class SoldierMovementEven : SoldierMovement
{
    private const float LineLengthFactor = 10;
    private const int LineCountMinimum = 2;

    public SoldierMovementEven(SoldiersManager manager)
        : base(manager) {
    }

    public override bool CouldUse(Squad group, LineNormal line)
    {
        // The line may be up to ten times shorter than the squad's total spacing. With 10 units at
        // Spacing 2 it must be longer than 2.
        return group != null && line.Length*LineLengthFactor > group.Count * group.Spacing;
    }

    public override bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset)
    {
        if (line.PointCount < 2) {
            return false;
        }

        if (!CouldUse(group, line))
        {
            return false;
        }

        DebugShow = true;
        int result = 0;

        // The line points that MoveGroup laid out last (even or packed) are the ones its OrderIds
        // index.
        LineNormal currentLine = group.CurrentLine;
        if (currentLine.PointCount < 2) {
            return false;
        }

        // The unit's OrderId picks its slot, so it needs to be a valid point index on that line.
        LineNormal.LinePointNormal linePoint = currentLine.GetPoint(unitToReset.OrderId);

        //Checking the soldier position
        Vector3 unitPosition = linePoint.Position;

        if (IsPositionWalkable(unitPosition) && unitToReset.SetDestination(ref unitPosition) && IsPositionAvailable(unitPosition, null, group.Spacing * 0.5f)) {
            ++result;
        }
        // Returns true once the slot is attempted, whether or not the position turned out free.
        return true;
    }

    ///<summary> Move group according to the given line</summary>
    public override bool MoveGroup(Squad group, LineNormal line)
    {
        if (line.PointCount < 2) {
            return false;
        }

        if (!CouldUse(group, line)) {
            return false;

        }
        DebugShow = true;
        int result = 0;

        float interUnitDistance = line.Length / Mathf.Max(1, group.Count - 1);

        group.CurrentLine.Initialize(line, interUnitDistance);

        LineNormal currentLine = group.CurrentLine;
        if (currentLine.PointCount < 2) {
            return false;
        }

        // Sort units by order id
        List<Unit> units = OrderByOrderId(group);
        {
            // Units order id are considered sorting from bottom to top
            // From left to right
            // We will determine if we should reverse the soldiers order list 
            // by using the result of the different openspots of the line on the x-axis.
            // This can help to avoid the squad to pass through itself.

            Unit firstUnit = units[0];
            Unit lastUnit = units[units.Count - 1];

            Vector3 firstLinePointPosition = currentLine.GetPosition(0);
            Vector3 LastLinePointPosition = currentLine.GetPosition(currentLine.PointCount - 1);
            
            float firstLinePointToFirstUnit = Vector3.Distance(firstUnit.Position, firstLinePointPosition);
            float LastLinePointToFirstUnit = Vector3.Distance(firstUnit.Position, LastLinePointPosition);
            
            float firstLinePointToLastUnit = Vector3.Distance(lastUnit.Position, firstLinePointPosition);
            float LastLinePointToLastUnit = Vector3.Distance(lastUnit.Position, LastLinePointPosition);

            // Reverse when the crossed pairing (first unit to last point and last unit to first
            // point) is shorter in total, so units don't have to cross each other.
            if (firstLinePointToFirstUnit+ LastLinePointToLastUnit > LastLinePointToFirstUnit+ firstLinePointToLastUnit ) {
                units.Reverse();
            }
        }

        // The even layout is tried only when the gaps come out wider than Spacing. Otherwise
        // result stays 0 and the packed fallback below runs.
        if (interUnitDistance > group.Spacing) {
            if (currentLine.PointCount < group.Count) {
                Debug.LogWarning(currentLine.PointCount + " points generated " + group.Count + " needed");
                return false;
            }

            int i = 0;

            foreach (Unit unit in units) {
                LineNormal.LinePointNormal linePoint = currentLine.GetPoint(i);
                // OrderId is rewritten to match the slot, so later resets find the same point.
                unit.OrderId = i++;
                
                //Checking the soldier position
                Vector3 unitPosition = linePoint.Position;
                if (IsPositionWalkable(unitPosition) && unit.SetDestination(ref unitPosition) && IsPositionAvailable(unitPosition, null, group.Spacing * 0.5f)) {
                     ++result;
                }
            }
        }

        if (result != units.Count) {
            List<Vector3> usedPositions = new List<Vector3>();
            result = 0;
            // Failed to distribute, use another pattern
            float distanceFromLineStart = 0;
            int scanTries = units.Count;
            // Runs units.Count + 1 times. Each pass moves the packed line's start back by one
            // Spacing to try a new set of slots.
            while (scanTries-- >= 0) {
                group.CurrentLine.Initialize(line, distanceFromLineStart, group.Spacing);

                LineNormal packedLine = group.CurrentLine;
                int packedLinePointCount = packedLine.PointCount;
                // Sort the cases within the line until we either use
                // all cases in the line, or all units are ordered.
                for (int i = 0, count = packedLinePointCount; i < count; i++) {
                    // result is the index of the next unplaced unit; a unit that fails a slot
                    // tries the next slot.
                    Unit unit = units[result];
                    unit.OrderId = i;

                    LineNormal.LinePointNormal linePoint = packedLine.GetPoint(i);

                    Vector3 unitPosition = linePoint.Position;
                    if (IsPositionWalkable(unitPosition) && unit.SetDestination(ref unitPosition) && IsPositionAvailable(unitPosition, usedPositions, group.Spacing * 0.5f)) {
                        ++result;
                        // Accepted spots are kept so later units in this call stay at least 0.75 *
                        // radius away from them.
                        usedPositions.Add(linePoint.Position);
                    }

                    if (result == units.Count) {
                        break;
                    }
                }
                
                if (result == units.Count) {
                    break;
                }

                distanceFromLineStart -= group.Spacing;
            }
        }
        
        if (result != group.Count) {
            Debug.LogWarning("Failed to distribute");
        }

        return result == group.Count;
    }

    /// <summary>
    /// A point counts as walkable unless a downward ray from 10 above it hits the "Not Walkable"
    /// layer within 15.
    /// </summary>
    private bool IsPositionWalkable(Vector3 position)
    {
        int currentLayerMask = 1 << LayerMask.NameToLayer("Not Walkable");

        RaycastHit hit;
        Ray ray = new Ray(position + new Vector3(0, LineLengthFactor, 0), -Vector3.up);
        if(Physics.Raycast(ray, out hit, 15, currentLayerMask))
        {
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * 15, Color.red,5);
        return false;
        }


        Debug.DrawLine(ray.origin, ray.origin + ray.direction * 15, Color.green,5);
        return true;


    }

}

/// <summary>
/// Lays a squad out in a block behind the first line point, facing along that point's normal.
/// </summary>
public class SoldierMovementSquare : SoldierMovement {
    private const float MinimumLength = 0.001f;
    private const int maxTries = 20;

    public SoldierMovementSquare(SoldiersManager manager) :base(manager) {
    }

    public override bool ResetUnitPosition(Squad group, LineNormal line, Unit unitToReset) {
        if (!CouldUse(group, line)) {
            return false;
        }

        DebugShow = true;
        int result = 0;

        // Reset line points
        float interUnitDistance = line.Length / Mathf.Max(1, group.Count - 1);

        group.CurrentLine.Initialize(line, interUnitDistance);

        LineNormal currentLine = group.CurrentLine;
        LineNormal.LinePointNormal linePoint = currentLine.GetPoint(unitToReset.OrderId);
        Vector3 unitPosition = linePoint.Position;

        if (unitToReset.SetDestination(ref unitPosition) && IsPositionAvailable(unitPosition, null, group.Spacing * 0.5f)) {
            ++result;
        }
        return true;
    }


    public override bool MoveGroup(Squad group, LineNormal line) {
        List<Unit> units = OrderByOrderId(group);

        LineNormal.LinePointNormal linePoint = line.GetPoint(0);

        Vector3 centerDestination = linePoint.Position;
        Vector3 prevDirection = linePoint.Normal;

        prevDirection.y = 0;
        float prevDirectionMagnitude = prevDirection.magnitude;

        // A normal that is flat or nearly vertical gives no usable horizontal direction, so
        // forward is used instead.
        if (prevDirectionMagnitude <= MinimumLength) {
            prevDirection = Vector3.forward;
        } else {
            prevDirection /= prevDirectionMagnitude;
        }

        // Compute the normal (perpendicular) of the previous direction
        Vector3 prevDirectionNormal = new Vector3(prevDirection.z, 0, -prevDirection.x);

        // Rows are floor(sqrt(count)) wide, so 10 units give rows of 3 and the extra units go into
        // further rows.
        int squareSide = (int)Mathf.Sqrt(units.Count);
        int currentXSideIndex = 0;
        int currentZSideIndex = squareSide / 2;
        int currentZIndex = 0;

        Vector3 referenceDestination = centerDestination;
        int i = 0;

        int currentMaxTries = maxTries;
        while (i < units.Count) {
            Unit unit = units[i];
            unit.OrderId = i;
            // currentZSideIndex moves the slot sideways from the center and currentZIndex moves it
            // back by whole rows, both in Spacing steps.
            centerDestination = referenceDestination - (group.Spacing * (currentZSideIndex * prevDirectionNormal + currentZIndex * prevDirection));

            if (unit.SetDestination(ref centerDestination) && IsPositionAvailable(centerDestination, null, group.Spacing * 0.5f)) {
                ++i;
                currentMaxTries = maxTries;
            } else{
            // A blocked slot is skipped and the same unit tries the next one; 20 misses in a row
            // end the layout with false.
            if ((currentMaxTries -= 1) <= 0) {
                return false;
                }
            }


            if (currentXSideIndex + 1 >= squareSide) {
                int left = units.Count - i;

                currentXSideIndex = 0;
                if (left > squareSide) {
                    currentZSideIndex= squareSide / 2;
                }
                else {

                    // A short last row starts at half of what is left, so it stays centered.
                    currentZSideIndex = left / 2;
                }
                ++currentZIndex;

                continue;
            }

            --currentZSideIndex;
            ++currentXSideIndex;


        }
        return true;
    }
}//class
