/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyMenu : MonoBehaviour
{
}
