using UnityEngine;

// 道具: a prop that takes a body blow in place of what stands behind it
public class Tools : MonoBehaviour
{
}
