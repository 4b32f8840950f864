/*
 * An empty component that adds no behavior to its GameObject.
 */
using UnityEngine;

public class ProgressIcon : MonoBehaviour
{
}
