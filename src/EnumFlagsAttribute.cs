/*
 * Attribute that stores the enum type given to its constructor in a public field.
 */
using System;
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
    public Type propType;
    public EnumFlagsAttribute(Type aType)
    {
        propType = aType;
    }
}
