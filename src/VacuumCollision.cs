/*
 * Builds the vacuum's trigger as a five-point polygon in local space pointing along local up. Two
 * mouth corners sit beside the origin, two far corners lie at plus and minus width degrees from
 * up, and the tip sits straight up at length. SetUp must run first, since it fetches the parent
 * PlayerVacuum and the PolygonCollider2D.
 */
using System.Collections.Generic;
using UnityEngine;

public class VacuumCollision : MonoBehaviour
{
    private PlayerVacuum vacuum;
    private PolygonCollider2D myCollider;
    private float chosenAngle;

    private List<Vector2> points = new List<Vector2>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetUp()
    {
        vacuum = transform.parent.GetComponent<PlayerVacuum>();
        myCollider = GetComponent<PolygonCollider2D>();

        TurnOff();
    }

    public void GenerateCollisionPoly(float width, float length)
    {
        float tempAngle = 90.0f;
        // Width is a half-angle in degrees. Example: width 30 and length 10 put B at (5, 8.66), C
        // at (0, 10) and D at (-5, 8.66).
        float tempMinAngle = (tempAngle - width);
        float tempMaxAngle = (tempAngle + width);

        Vector2 tempPointA = Vector2.zero;
        float tempLength = length;

        Vector2 tempPointB = (tempPointA + new Vector2((tempLength * Mathf.Cos(tempMinAngle * Mathf.Deg2Rad)), (tempLength * Mathf.Sin(tempMinAngle * Mathf.Deg2Rad))));
        Vector2 tempPointC = (tempPointA + new Vector2((tempLength * Mathf.Cos(tempAngle * Mathf.Deg2Rad)), (tempLength * Mathf.Sin(tempAngle * Mathf.Deg2Rad))));
        Vector2 tempPointD = (tempPointA + new Vector2((tempLength * Mathf.Cos(tempMaxAngle * Mathf.Deg2Rad)), (tempLength * Mathf.Sin(tempMaxAngle * Mathf.Deg2Rad))));

        Vector2 dir = (tempPointC - tempPointA).normalized;
        // Perpendiculars to the up direction: E lies funnelAngleStartWidth to the right of the
        // origin and F the same distance to the left.
        Vector2 tempPointE = tempPointA + (vacuum.funnelAngleStartWidth * new Vector2(dir.y, -dir.x));
        Vector2 tempPointF = tempPointA + (vacuum.funnelAngleStartWidth * new Vector2(-dir.y, dir.x));

        Debug.DrawLine(tempPointE, tempPointB, Color.green);
        Debug.DrawLine(tempPointA, tempPointC, Color.white);
        Debug.DrawLine(tempPointF, tempPointD, Color.red);

        points.Clear();

        // The order E, B, C, D, F traces the outline once, and the collider closes the path from F
        // back to E.
        points.Add(tempPointE);
        points.Add(tempPointB);
        points.Add(tempPointC);
        points.Add(tempPointD);
        points.Add(tempPointF);

        myCollider.pathCount = 1;
        myCollider.SetPath(0, points.ToArray());
    }

    public void TurnOn(float Width, float Length)
    {
        GenerateCollisionPoly(Width, Length);

        myCollider.enabled = true;
    }

    public void TurnOff()
    {
        myCollider.enabled = false;
    }
}
