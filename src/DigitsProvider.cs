/*
 * Holds inspector-assigned digit sprites and hands out the same array, not a copy.
 */
using UnityEngine;

public class DigitsProvider : MonoBehaviour
{
    [SerializeField] 
    private Sprite[] _digits;
    public Sprite[] Digits => _digits;
}
