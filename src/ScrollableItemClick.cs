/*
 * On pointer release, toggles a list row's CheckmarkImage child and copies the new state into the
 * selected flag of the attached GameFriend or InvitableFriend.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollableItemClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public GameFriend gameFriend;
    public InvitableFriend invitableFriend;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A vertical delta of at most 2 counts as a tap. Larger movement is taken as a scroll and
        // ignored.
        if (Math.Abs(eventData.delta.y) <= 2.0f) {
            GameObject checkmarkImage = transform.Find ("CheckmarkImage").gameObject;
            // A game friend can only be toggled when online equals 2.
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
