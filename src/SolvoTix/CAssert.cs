using UnityEngine;

namespace SolvoTix
{
	public class CAssert
	{
		/// <summary>
		/// The function ensures, that the object is assigned.
		/// </summary>
		/// <param name="_obj">Object.</param>
		public static void IsAssigned(Object _obj)
		{

			IsAssigned(_obj, null);

		}

		/// <summary>
		/// The function ensures, that the object is assigned.
		/// </summary>
		/// <param name="_obj">Object.</param>
		/// <param name="_transform">Transform of the object - displays the object in the inspector.</param>
		public static void IsAssigned(Object _obj, Transform _transform)
		{

			//check
			if (_obj == null)
			{
				// Passing the transform lets a click on the log entry select that object in the
				// inspector; a null transform just logs without context.
				Debug.LogError (StackTrace(), _transform);
			}

		}

		/// <summary>
		/// The function ensures, that the object is assigned.
		/// </summary>
		/// <param name="_obj">Object - list.</param>
		public static void IsAssigned(Object[] _obj)
		{
			//check
			if (_obj == null)
			{
				Debug.LogError (StackTrace());
			}
		}


        /// <summary>
        /// The body is empty, so this call checks nothing whatever settings are given.
        /// </summary>
        public static void AutoCheck<T>(T pClass, EObjectsToCheck pControlSettings = EObjectsToCheck.All, EPublicFieldsSettings pPublicFieldsSettings = EPublicFieldsSettings.All) where T : Component
        {
        }

        public static bool IsNull(object pObject)
        {
            // Plain reference test; it does not catch destroyed engine objects, because
            // object-typed == skips Unity's overload.
            if (pObject == null)
            {
                return true;
            }

            // Casting to UnityEngine.Object makes == use the engine's overloaded equality, so a
            // destroyed object counts as null here even though the plain reference test above
            // returned false.
            if (pObject is Object && pObject as Object == null)
            {
                return true;
            }

            return false;
        }

        static string StackTrace()
        {

            return "Null reference in " + StackTraceUtility.ExtractStackTrace();
        }
    }

}
