/*
 * Reports whether the current pointer or touch is over a UI element, so gameplay input can ignore
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelrolor
{
    public static class UiEventSystem
    {
       	public static bool TouchStartedOverUi()
		{			
			if(Application.isMobilePlatform)
			{
				// On mobile, only a touch that began this frame counts, and the first touch's
				// finger id picks the pointer.
				if(UnityEngine.Input.touchCount > 0)
				{
					if(UnityEngine.Input.GetTouch(0).phase == TouchPhase.Began)
					{
						return EventSystem.current.IsPointerOverGameObject(UnityEngine.Input.GetTouch(0).fingerId);
					}
				}

				return false;
			}
			else
			{
				return EventSystem.current.IsPointerOverGameObject();
			}
		}
    }
}
