/*
 * On pointer release, toggles a row's CheckmarkImage child and writes the result into the attached
 * GameFriend or SteamInvitableFriend's selected flag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SteamScrollableItemClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public GameFriend gameFriend;
    public SteamInvitableFriend invitableFriend;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A vertical delta of 2 or less counts as a tap. Anything larger is a scroll and is
        // ignored.
        if (Math.Abs(eventData.delta.y) <= 2.0f) {
            GameObject checkmarkImage = transform.Find ("CheckmarkImage").gameObject;
            // Game friends toggle only when online is 2.
            if (gameFriend != null && gameFriend.online != 2) {
                return;
            }
            if (checkmarkImage != null) {
                checkmarkImage.SetActive (!checkmarkImage.activeSelf);
            }
            if (gameFriend != null) {
                gameFriend.selected = checkmarkImage.activeSelf;
            }
            if (invitableFriend != null) {
                invitableFriend.selected = checkmarkImage.activeSelf;
            }
        }
    }
}
