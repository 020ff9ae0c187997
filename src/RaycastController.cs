using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class RaycastController : MonoBehaviour
{
    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    public LayerMask collisionMask;
    public LayerMask ladderMask;
    public LayerMask ladderLandingMask;

    protected const float kSkinWidth = .015f;
    // How many skin widths below the feet the ladder-landing ray reaches.
    public float ladderThresholdDistance = 10;

    public int horizontalRayCount = 4;
    public int verticalRayCount = 4;
    protected float horizontalRaySpacing;
    protected float verticalRaySpacing;

    protected BoxCollider2D myCollider;
    protected RaycastOrigins raycastOrigins;
    public BoxCollider2D myLadder;
    protected BoxCollider2D nextLadder;

    public virtual void Start()
    {
        myCollider = GetComponent<BoxCollider2D>();
        CalculateRaySpacing();
    }

    public void UpdateRaycastOrigins()
    {
        Bounds bounds = myCollider.bounds;
        bounds.Expand(kSkinWidth * -2);

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
    }

    public void CalculateRaySpacing()
    {
        Bounds bounds = myCollider.bounds;
        bounds.Expand(kSkinWidth * -2);

        horizontalRayCount = Mathf.Max(horizontalRayCount, 2);
        verticalRayCount = Mathf.Max(verticalRayCount, 2);

        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }
}
