using System;
using System.Collections.Generic;
using UnityEngine;

namespace ResourceMan
{
    /// <summary>
    /// A theme's set of assets, such as the day or night look of the track, named after its folder in Resources.
    /// </summary>
    [Serializable]
    public class Context
    {
        public string name;

        public override bool Equals(object obj)
        {
            Context other = obj as Context;
            return other != null && other.name == name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }

    /// <summary>
    /// Loads the game's assets by theme.
    /// </summary>
    public class ResMan
    {
        public static ResMan Instance { get; set; }

        /// <summary>
        /// Assets load when asked for, from Resources, so a theme has no index to read ahead.
        /// </summary>
        public void LoadThemeIndex(string themeName)
        {
        }

        public T LoadObjectWithContext<T>(Context context, string objectName) where T : UnityEngine.Object
        {
            return Resources.Load(context.name + "/" + objectName) as T;
        }
    }
}
