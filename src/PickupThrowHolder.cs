/*
 * Carries a Pickup child across the room after a throw. Throw aims a direction and starts a
 * two-part DOTween hop on the child, FixedUpdate slides this holder along that direction clamped
 * to the current room, and layer-17 contacts bounce the direction. When the second tween finishes,
 * EndBounce hands the pickup back to the holder's parent and destroys the holder, so each holder
 * serves one throw.
 */
using UnityEngine;
using DG.Tweening;

public class PickupThrowHolder : MonoBehaviour
{
    private bool m_travelling = false;
    private Vector2 m_direction;
    [Space(5)]
    [Header("Movement")]
    public float m_speed = 200;
    public float m_bounceHeight = 80;
    public float m_bounceTime = 1;

    private Pickup m_pickup;
    private Transform m_pickupTransform;
    private float m_bounceSettleY;

    private void FixedUpdate()
    {
        if (m_travelling)
        {
            if (!GameGlobals.Instance.IsPlaying())
                return;

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so m_speed is in units
            // per second.
            transform.Translate(m_direction * m_speed * Time.deltaTime);
            transform.position = GameGlobals.Instance.CurrentRoom.ClampToRoom(transform.position);
        }
    }

    private void OnCollisionEnter2D(Collision2D Coll)
    {
        if (Coll.gameObject.layer == 17)
            Collided(Coll.gameObject, Coll);
    }
    private void OnCollisionStay2D(Collision2D Coll)
    {
        if (Coll.gameObject.layer == 17)
            Collided(Coll.gameObject, Coll);
    }

    public void Throw(float shootAngle)
    {
        // The angle is in degrees, measured from +X: 0 gives (1,0) and 90 gives (0,1).
        m_direction = new Vector2(Mathf.Cos(shootAngle * Mathf.PI / 180), Mathf.Sin(shootAngle * Mathf.PI / 180)).normalized;

        m_pickup = GetComponentInChildren<Pickup>();
        m_pickupTransform = m_pickup.transform;
        // The pickup's current local Y is where the hop lands again in MidBounce.
        m_bounceSettleY = m_pickupTransform.localPosition.y;
        m_pickup.GetComponent<SortByY>().enabled = false;
        m_pickupTransform.localPosition = new Vector3(m_pickupTransform.localPosition.x, m_pickupTransform.localPosition.y, 0);
        m_travelling = true;
        m_pickupTransform.DOLocalMoveY(m_bounceHeight, m_bounceTime / 2).SetEase(Ease.OutQuint).OnComplete(MidBounce);
    }

    public void Collided(GameObject Collider, Collision2D Coll)
    {
        if (!m_travelling)
            return;

        if (Collider && Coll != null && Coll.contacts.Length > 0)
        {
            // Each axis whose normal component exceeds 0.1 is flipped and scaled by that
            // component, then the result is renormalised. For example, direction (-1,0) against
            // normal (1,0) becomes (1,0).
            if (Mathf.Abs(Coll.contacts[0].normal.x) > 0.1f)
                m_direction.x *= -Mathf.Abs(Coll.contacts[0].normal.x);
            if (Mathf.Abs(Coll.contacts[0].normal.y) > 0.1f)
                m_direction.y *= -Mathf.Abs(Coll.contacts[0].normal.y);

            m_direction = m_direction.normalized;
        }
    }

    private void MidBounce()
    {
        m_pickupTransform.DOLocalMoveY(m_bounceSettleY, m_bounceTime / 2).SetEase(Ease.OutBounce).OnComplete(EndBounce);
    }

    private void EndBounce()
    {
        m_travelling = false;

        if (!m_pickup.IsInInventory)
        {
            if (m_pickupTransform.parent != PickupManager.Instance.transform)
                m_pickupTransform.SetParent(transform.parent, true);
        }
        m_pickup.GetComponent<SortByY>().enabled = true;

        Destroy(gameObject);
    }
}
