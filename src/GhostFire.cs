/*
 * A hazard that hurts the player on contact once. Its collider is switched on only while the
 * player is within 1 unit and it has not yet fired. Contact counts only when the player's body
 * shares this sprite's sorting layer, which is how lanes are told apart.
 */
using UnityEngine;

public class GhostFire : MonoBehaviour
{
    public Vector3 orginalPosition;
    
    public bool isTrigger;
    
    private CapsuleCollider2D _collider;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        _collider = GetComponent<CapsuleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        isTrigger = false;
        orginalPosition = transform.localPosition;
    }

    private void Update()
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        
        // The Vector2 conversion drops z, so only distance in the xy plane counts.
        bool isPosClose = Vector2.Distance(PlayerControl.Instance.transform.position, transform.position) < 1f;
        
        // Once isTrigger is set, this branch never re-enables the collider.
        if (isPosClose && !_collider.enabled && !isTrigger)
        {
            _collider.enabled = true;
        }
        else if (!isPosClose && _collider.enabled)
        {
            _collider.enabled = false;
        }
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //确保玩家和物体在同一层级
        if (PlayerControl.Instance.mainBodyRenderer.sortingLayerName != spriteRenderer.sortingLayerName)
        {
            // Contact from a different sorting layer, meaning another lane, is ignored.
            return;
        }
        
        if (collision.CompareTag("Player"))
        {
            PlayerControl.Instance.Hurt();
            
            _collider.enabled = false;
            isTrigger = true;
        }
    }
}
