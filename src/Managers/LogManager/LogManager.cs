using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Managers.LogManager
{
    /// <summary>
    /// Writes game events to the Unity log, each line followed by the parameters set so far
    /// (for example the user id).
    /// </summary>
    public class LogManager
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public void SetParameter(string key, string value)
        {
            _parameters[key] = value;
        }

        public void Log(LogType logType, string message)
        {
            if (_parameters.Count > 0)
                message += " [" + string.Join(", ", _parameters.Select(x => x.Key + "=" + x.Value)) + "]";

            switch (logType)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    Debug.LogError(message);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}
