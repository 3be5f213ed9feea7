/*
 * Activates the cat and its dust object together once _delay seconds, 0.5 by default, have passed
 * after Start.
 */
using UnityEngine;

public class CatSummoner : MonoBehaviour
{
    [SerializeField] private GameObject _cat;
    [SerializeField] private GameObject _dust;
    [SerializeField] private float _delay = 0.5f;

    private void Start()
    {
        Invoke(nameof(ShowCat), _delay);
    }

    void ShowCat()
    {
        _cat.SetActive(true);
        _dust.SetActive(true);
    }
}
