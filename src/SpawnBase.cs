using UnityEngine;
using UnityEngine.Events;

public class SpawnBase : MonoBehaviour
{
    public UnityEvent MyBaseUpdate = new UnityEvent();

    // 脚下地面的标签
    public string FootTag = "";

    private void Update()
    {
        // A short ray down from just above the feet, against the ground on layer 3.
        RaycastHit2D hit = Physics2D.Raycast((Vector2)transform.position + Vector2.up * 0.1f, Vector2.down, 0.5f, 1 << 3);
        FootTag = hit ? hit.collider.tag : "";
        MyBaseUpdate.Invoke();
    }
}
