// Stand-in for the game engine (no engine runs here): the audio mixer, a store of its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}
