using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Impulse
{
	// May be called from impulse events, don't forget to disable and enable the gameobject, or use executeinedit
	[ExecuteInEditMode]
	public class ImpulseMaterialHelper : MonoBehaviour
	{
		[Header(EditorAttentionHeaders.EditorFilledValues)]
		public Material Material;

		/// <summary>
		/// Read only in Awake. Later changes neither resize the arrays nor change the trim limit.
		/// </summary>
		public int PotentialImpulseCount = 50;

		[Header(EditorAttentionHeaders.ForWatchingPurposes)]
		public Vector4[] Points;
		public Vector4[] Sizes;
		private int PointCount = 0;

		private int PointCountId;
		private int PointsId;
		private int SizesId;

		void Awake()
		{
			// The arrays always keep this full length, and the shader reads only the first
			// _PointsCount entries. Slots past the count may keep old values.
			Points = new Vector4[PotentialImpulseCount];
			Sizes = new Vector4[PotentialImpulseCount];

			PointCountId = Shader.PropertyToID("_PointsCount");
			PointsId = Shader.PropertyToID("_Points");
			SizesId = Shader.PropertyToID("_Sizes");

			AssignToShader();
		}

		void Update()
		{
			AssignToShader();
		}

		private void AssignToShader()
		{
			if(Material != null)
			{
				Material.SetInt(PointCountId, this.PointCount);

				// With no points, only the count is sent and the arrays keep their last contents.
				if(PointCount > 0)
				{
					Material.SetVectorArray(PointsId, Points);
					Material.SetVectorArray(SizesId, Sizes);
				}
			}
		}

		public void SetImpulses(List<Impulse> impulses)
		{
			// Copied so that trimming never changes the caller's list.
			List<Impulse> list = new List<Impulse>(impulses);

			TrimList(list);

			SetPoints(list);
			SetSizes(list);

			// Set last, so the count matches the trimmed list even though SetPoints and SetSizes
			// also set it.
			PointCount = list.Count;
		}

		public void SetPoints(List<Impulse> impulses)
		{
			SetPoints(impulses.Select(x => x.MaterialPoint).ToList());
		}

		public void SetPoints(List<Vector4> positions)
		{
			List<Vector4> list = new List<Vector4>(positions);

			TrimList(list);

			if(list.Count > 0)
			{
				list.ToArray().CopyTo(Points, 0);
			}// else no need as there is no updates to points array because there is no things around, therefore doing nothing otherwise would be a waste of processing power

			PointCount = list.Count;
		}

		public void SetSizes(List<Impulse> impulses)
		{
			SetSizes(impulses.Select(x => x.MaterialSize).ToList());
		}

		public void SetSizes(List<Vector4> sizes)
		{
			List<Vector4> list = new List<Vector4>(sizes);

			TrimList(list);

			if(list.Count > 0)
			{
				list.ToArray().CopyTo(Sizes, 0);
			}// else no need as there is no updates to points array because there is no things around, therefore doing nothing otherwise would be a waste of processing power

			PointCount = list.Count;
		}

		/// <summary>
		/// Drops from the front, so the newest entries are kept. For example, 53 entries with a
		/// limit of 50 lose the first 3.
		/// </summary>
		private void TrimList<T>(List<T> list)
		{
			int count = list.Count;

			if(count > PotentialImpulseCount)
			{
				int amountToRemove = count - PotentialImpulseCount;

				list.RemoveRange(0, amountToRemove);
			}
		}

		// Used for debugging
		private void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;

			if(PointCount > 0)
			{
				for(int i = 0 ; i < PointCount ; i++)
				{
					// Points are in world space, as given by Impulse.MaterialPoint.
					Vector4 point = Points[i];

					Gizmos.DrawWireSphere(point, 0.1f);
					Gizmos.DrawLine(point, point);
				}
			}
		}
	}
}
