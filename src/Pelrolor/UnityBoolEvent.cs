/*
 * Serializable UnityEvent with a bool argument, so the inspector can wire bool listeners.
 */
using UnityEngine.Events;

namespace Pelrolor
{
	[System.Serializable]
	public class UnityBoolEvent : UnityEvent<bool>
	{

	}
}
