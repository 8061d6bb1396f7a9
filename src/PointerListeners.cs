/*
 * Forwards the four Unity EventSystem pointer callbacks on this object's UI element to optional
 * actions assigned in code, ignoring the event data. Each handler checks for null, so an
 * unassigned action is skipped. The object needs a raycast target and an EventSystem in the scene
 * to receive these calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
/// <summary>
/// This class listens for OnPointerDown and OnPointUp events on attached to a ui object's gameobject.
/// onDown and onUp public member variables are sent messages when the events fire.
/// </summary>
public class PointerListeners : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The message being dispatched for OnPointerDown
    /// </summary>
    public System.Action onDown;
	/// <summary>
	/// The message being dispatched for OnPointerUp
	/// </summary>
	public System.Action onUp;

    /// <summary>
    /// The message being dispatched for OnPointerEnter
    /// </summary>
    public System.Action onEnter;
    /// <summary>
    /// The message being dispatched for OnPointerExit
    /// </summary>
    public System.Action onExit;


    /// <summary>
    /// Invoke runs every delegate combined into the field, so add listeners with +=, because plain
    /// = replaces the ones already assigned.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
	{
        if(onDown != null)
        {
            onDown.Invoke();
        }
	}

	/// <summary>
	/// Unity sends pointer-up to the object that received the pointer-down, even when the pointer
	/// is released somewhere else.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
        if (onUp != null)
        {
            onUp.Invoke();
        }
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
        {
            onEnter.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            onExit.Invoke();
        }
    }
}
