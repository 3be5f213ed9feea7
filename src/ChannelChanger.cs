/*
 * Switches the television to a new random film on the TV model the player owns, and notifies the
 * watch-TV action that the channel changed.
 */
using UnityEngine;

public class ChannelChanger : MonoBehaviour
{
    public void ChangeChannel() 
    {
        // The owned TV level chooses which of TvController's screens plays the film.
        int currentTv = FurnitureManager.Instance.GetItemsLevel(EHomeItem.TV);

        TvController.Instance.ShowFilm(currentTv);
        ActionController.Instance.WatchTVActionSystem.ChangeChannel();
    }
}
