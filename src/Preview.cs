/*
 * Holds the sprite and identifying data for one previewed home item; Init sets the image and
 * stores the item type, tier and title for later reads.
 */
using UnityEngine;

public class Preview : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Image _image;

    public EHomeItem HomeItemType { get; private set; }
    public int Tier { get; private set; }
    public string Title { get; private set; }

    public void Init(Sprite sprite, EHomeItem homeItem, int tier, string title)
    {
        _image.sprite = sprite;

        HomeItemType = homeItem;
        Tier = tier;
        Title = title;
    }
}
