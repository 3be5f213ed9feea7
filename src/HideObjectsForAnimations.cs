/*
 * Holds scene sprites that animations need to hide or reveal. Most are toggled through
 * SpriteRenderer.enabled, so the objects stay in the scene, while the primers switch their whole
 * GameObject. The photo camera sprite is chosen by the Photo upgrade level from FurnitureManager.
 * The TV chairs are never disabled and instead move between two sorting orders.
 */
using UnityEngine;

public class HideObjectsForAnimations : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one the proxy and FurnitureManager reach.
    /// </summary>
    public static HideObjectsForAnimations Instance;

    [SerializeField] private GameObject _primers;

    [Header("Bed")]
    [SerializeField] private SpriteRenderer _plaidSofa;
    [SerializeField] private SpriteRenderer _plaidBed;

    [Header("Work box")]
    [SerializeField] private SpriteRenderer _box;

    [Header("Work table")]
    [SerializeField] private SpriteRenderer _table;
    [SerializeField] private SpriteRenderer _chair;

    [Header("Miniatures on table")]
    [SerializeField] private SpriteRenderer _unfinishedMini;
    [SerializeField] private SpriteRenderer _finishedMini;

    [Header("Miniatures on table")]
    [SerializeField] private SpriteRenderer _miniOnPhoto;

    [Header("Photo")]
    [SerializeField] private SpriteRenderer[] _photos;

    [Header("TV chairs")]
    [SerializeField] private SpriteRenderer[] _tvChairs;
    [SerializeField] private int _layerShow;
    [SerializeField] private int _layerHide;

    [Header("Suitcase")]
    [SerializeField] private SpriteRenderer _suitcase;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowPrimers(bool value)
    {
        _primers.SetActive(value);
    }

    /// <summary>
    /// The table and the chair always switch together.
    /// </summary>
    public void ShowTable(bool value)
    {
        _table.enabled = value;
        _chair.enabled = value;
    }

    public void ShowUnfinishedMini(bool value)
    {
        _unfinishedMini.enabled = value;
    }

    public void ShowFinishedMini(bool value)
    {
        _finishedMini.enabled = value;
    }

    public void ShowMiniOnPhoto(bool value)
    {
        _miniOnPhoto.enabled = value;
    }

    /// <summary>
    /// On true, every photo sprite is cleared and then the one at the Photo level is enabled, so
    /// level 1 shows _photos[1]. The array must be ordered by level, and Photo must be owned,
    /// because an unowned item gives index -1.
    /// </summary>
    public void ShowPhotoCamera(bool value)
    {
        if (value)
        {
            foreach (var photo in _photos)
            {
                photo.enabled = false;
            }

            var upgradeLevel = FurnitureManager.Instance.GetItemsLevel(EHomeItem.Photo);
            _photos[upgradeLevel].enabled = value;
        }
        else
        {
            foreach (var photo in _photos)
            {
                photo.enabled = false;
            }
        }
    }

    public void ShowPlaidSofa(bool value)
    {
        _plaidSofa.enabled = value;
    }

    public void ShowPlaidBed(bool value)
    {
        _plaidBed.enabled = value;
    }

    public void ShowBox(bool value)
    {
        _box.enabled = value;
    }

    /// <summary>
    /// true puts every chair on _layerShow and false puts them on _layerHide.
    /// </summary>
    public void ShowChairs(bool value)
    {
        foreach (var chair in _tvChairs)
        {
            chair.sortingOrder = value ? _layerShow : _layerHide;
        }
    }

    /// <summary>
    /// Nothing in this class re-enables the suitcase sprite.
    /// </summary>
    public void HideSuitcase()
    {
        _suitcase.enabled = false;
    }
}
