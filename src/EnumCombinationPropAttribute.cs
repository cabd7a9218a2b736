/*
 * Two PropertyAttribute subclasses with the same shape: each constructor stores the Type it is
 * given in the public propType field.
 */
using UnityEngine;
using System;

namespace TELRELOR
{
    public class EnumCombinationStringAttribute : PropertyAttribute
    {
        public Type propType;
        public EnumCombinationStringAttribute(Type aType)
        {
            propType = aType;
        }
    }

    public class EnumCombinationAttribute : PropertyAttribute
    {
        public Type propType;
        public EnumCombinationAttribute(Type aType)
        {
            propType = aType;
        }
    }

}
