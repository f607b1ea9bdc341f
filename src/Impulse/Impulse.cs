/*
 * Data for one expanding ring at a point held relative to a transform; Update advances its timer
 * and the material properties pack it for a shader.
 */
using UnityEngine;
using System.Linq;

namespace Impulse
{
	[System.Serializable]
	public class Impulse
	{
		public bool Expanded { get => CurrentTime >= ExpandTime; }

		/// <summary>
		/// Stays within 0 to 1 because Update clamps CurrentTime to ExpandTime; e.g. 0.25 of 1.0
		/// gives 0.25.
		/// </summary>
		public float ExpandPercent { get => CurrentTime / ExpandTime; }

		public Transform Transform;
		public Vector3 Position = Vector3.zero;

		public float CurrentTime;
		public float ExpandTime = 1.0f;

		public float Size = 1.0f;

		public Vector4 MaterialPoint
		{
			get
			{
				Vector4 position = Vector4.zero;

				if(Transform != null)
				{
					// Position is local to Transform, so the point follows a moving object;
					// without a transform the point is the origin.
					position = Transform.TransformPoint(Position);
				}

				return position;
			}
		}

		public Vector4 MaterialSize
		{
			get
			{
				Vector4 size = Vector4.zero;

				size.x = Size;
				size.y = ExpandPercent;

				return size;
			}
		}

		public void Update()
		{
			CurrentTime += Time.deltaTime;

			CurrentTime = Mathf.Min(CurrentTime, ExpandTime);
		}
	}
}
