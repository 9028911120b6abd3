using UnityEngine;

/// <summary>
/// 道具: a prop that takes a body blow in place of what stands behind it
/// </summary>
public class Tools : MonoBehaviour
{
}
