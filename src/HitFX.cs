/*
 * Destroys its own object after 90% of the animator's current state length, measured once at
 * Start.
 */
using System.Collections;
using UnityEngine;

public class HitFX : MonoBehaviour
{
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>(); 
        StartCoroutine(WaitAndDestroy());
    }

    private IEnumerator WaitAndDestroy()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Example: a 1 s clip at Start destroys the object after 0.9 s.
        float waitTime = stateInfo.length; // 获取动画剪辑的时长
            
        yield return new WaitForSeconds(waitTime * 0.9f);
            
        Destroy(gameObject); 
    }
}
