/*
 * Contract for content copied from an object on save and into one on load.
 */
using UnityEngine;

namespace Pelrolor
{
	public interface IDataFileContent
	{
		// Save
		void SetFrom(object source);

		// Load
		void FillTo(object target);
	}
}
