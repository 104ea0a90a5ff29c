// Stands in for ControlFreak2's input front: with no touch rig it hands the keyboard reads on to UnityEngine.Input.
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        public static bool GetKeyDown(KeyCode key) { return Input.GetKeyDown(key); }
    }
}
