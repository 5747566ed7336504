using DG.Tweening;
using Handelabra.OneDeckDungeon.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays UI sounds for hover and click on this object.
/// </summary>
public class PointerSFX : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler {

    public enum PointerDownEffect
    {
        Click, //play an animation, depending on the UnityButton
        DoorOpen, //open door animation
        None, //no animation
        HideBlockingImage,
        ShowFullCard
    }

    public PointerDownEffect PlayPointerDownEffect;

	// Use this for initialization
	void Start () {
        //if this object has a Unity Button component
        Button unityButton = GetComponent<Button>();
        if(unityButton != null)
        {
            //play the pointer down effect onClick()
            bool addListener = true;

            // If the Button's inspector onClick already calls this component, adding a runtime
            // listener too would play the effect twice, so it is skipped.
            for(int i=0; i < unityButton.onClick.GetPersistentEventCount(); i++)
            {
                if(unityButton.onClick.GetPersistentTarget(i)==this)
                {
                    addListener = false;
                    break;
                }
            }

            if(addListener)
            {
                unityButton.onClick.AddListener(OnClick);
            }
        }
	}
	
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // The hover sound plays only when a Button is interactable; objects without a Button
        // always play it.
        if (PlayPointerEnterEffect)
        {
            //First, check if this is unity UI button
            Button unityButton = this.GetComponent<Button>();

            bool interactable = true;
            if (unityButton != null)
            {
                //use interactatle property
                interactable = unityButton.interactable;
            }


            //also make sure this button is interactable 
            if (interactable)
            {
                EffectsHelper.PlayEffect("PointerEnter");
            }
        }
    }

    public bool PlayPointerEnterEffect = true;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        //if this did not splice for a onClick handler, then we call OnClick
        Button unityButton = GetComponent<Button>();
        // Objects with a Button get OnClick through onClick, either from the inspector or from
        // Start. Calling it here as well would play the sound twice.
        if(unityButton == null)
        {
            OnClick();
        }
    }
	
	public void OnClick()
    {
        // DoorOpen and None play nothing here.
        switch(PlayPointerDownEffect)
        {
            case PointerDownEffect.Click:
                EffectsHelper.PlayEffect("PointerDown");
                break;
            case PointerDownEffect.ShowFullCard:
                EffectsHelper.PlayEffect("ShowFullCard");
                break;
            case PointerDownEffect.HideBlockingImage:
                EffectsHelper.PlayEffect("HideBlockingImage");
                break;
        }
    }
	
	public static void PlayPickupDieSound()
	{
		EffectsHelper.PlayEffect("PickupDie");
	}
}
