// Stand-in for the maker's framework: FSG.Util.Helpers.MonobehaviourHelpers, inspector-reference and component checks.
using System.Runtime.CompilerServices;
using FSG.Log;
using UnityEngine;

namespace FSG.Util.Helpers
{
    /// <summary>
    /// Each check logs an error naming the script and what is missing, and carries on.
    /// </summary>
    public static class MonobehaviourHelpers
    {
        public static void CheckReferenceSet<T>(this MonoBehaviour owner, T reference, [CallerArgumentExpression("reference")] string what = null)
        {
            if (IsMissing(reference))
            {
                Missing(owner, "reference " + what + " is not set");
            }
        }

        public static void CheckArrayReferenceSet<T>(this MonoBehaviour owner, T[] array, [CallerArgumentExpression("array")] string what = null)
        {
            if (array == null)
            {
                Missing(owner, "array " + what + " is not set");
                return;
            }
            for (int i = 0; i < array.Length; i++)
            {
                if (IsMissing(array[i]))
                {
                    Missing(owner, string.Format("element {0} of {1} is not set", i, what));
                }
            }
        }

        public static T CheckComponentExists<T>(MonoBehaviour owner)
        {
            return Find<T>(owner);
        }

        private static T Find<T>(Component owner)
        {
            T found = owner.GetComponent<T>();
            if (IsMissing(found))
            {
                Missing(owner, "component " + typeof(T).Name + " is missing");
            }
            return found;
        }

        /// <summary>Looks the component up on the owner's object unless the field is already set.</summary>
        public static void CheckComponentExists<T>(this MonoBehaviour owner, ref T field)
        {
            if (IsMissing(field))
            {
                field = CheckComponentExists<T>(owner);
            }
        }

        public static void CheckComponentExists<T>(this Component owner, out T field)
        {
            field = Find<T>(owner);
        }

        /// <summary>Searches the owner's object and all its children, inactive ones included.</summary>
        public static T CheckChildComponentExists<T>(MonoBehaviour owner)
        {
            T found = owner.GetComponentInChildren<T>(true);
            if (IsMissing(found))
            {
                Missing(owner, "child component " + typeof(T).Name + " is missing");
            }
            return found;
        }

        public static void CheckChildComponentExists<T>(this MonoBehaviour owner, ref T field)
        {
            if (IsMissing(field))
            {
                field = CheckChildComponentExists<T>(owner);
            }
        }

        public static T[] CheckChildComponentsExist<T>(MonoBehaviour owner)
        {
            T[] found = owner.GetComponentsInChildren<T>(true);
            if (found.Length == 0)
            {
                Missing(owner, "no child component " + typeof(T).Name + " found");
            }
            return found;
        }

        private static bool IsMissing(object reference)
        {
            return reference == null || (reference is Object unityObject && unityObject == null);
        }

        private static void Missing(Component owner, string what)
        {
            FSGDebug.LogErrorFormat("{0} ({1}): {2}", owner.name, owner.GetType().Name, what);
        }
    }
}
