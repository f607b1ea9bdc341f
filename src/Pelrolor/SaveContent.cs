/*
 * Abstract base for serializable save data, with hooks that do nothing by default for copying
 * state from or into another object.
 */
using System;
using UnityEngine;

namespace Pelrolor
{
    [Serializable]
    public abstract class SaveContent : IDataFileContent
    {
        public SaveContent() { }
        public SaveContent(object data)
        {
            // Calls the virtual SetFrom, so an override runs before the derived constructor body.
            SetFrom(data);
        }

        public virtual void SetFrom() { }
        public virtual void FillTo() { }
        public virtual void SetFrom(object source) { }
        public virtual void FillTo(object target) { }
    }
}
