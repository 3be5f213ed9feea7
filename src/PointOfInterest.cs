/*
 * Declares an empty component with no fields, methods or behavior.
 */
using Cysharp.Threading.Tasks;

using UnityEngine;

public class PointOfInterest : MonoBehaviour
{
}
