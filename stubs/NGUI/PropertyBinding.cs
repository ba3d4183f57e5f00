// Stand-in for the NGUI plug-in: a property binding copies a property or field of one component to another
// each frame, converting to text where the target is a string.
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class PropertyReference
{
	public Component target;
	public string name;

	public PropertyReference() { }

	public PropertyReference(Component target, string fieldOrPropertyName)
	{
		this.target = target;
		name = fieldOrPropertyName;
	}

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public object Get()
	{
		PropertyInfo property = target.GetType().GetProperty(name, Flags);
		return property != null ? property.GetValue(target) : target.GetType().GetField(name, Flags).GetValue(target);
	}

	public void Set(object value)
	{
		PropertyInfo property = target.GetType().GetProperty(name, Flags);
		System.Type type = property != null ? property.PropertyType : target.GetType().GetField(name, Flags).FieldType;
		if (type == typeof(string) && value != null)
			value = value.ToString();
		if (property != null)
			property.SetValue(target, value);
		else
			target.GetType().GetField(name, Flags).SetValue(target, value);
	}
}

public class PropertyBinding : MonoBehaviour
{
	public PropertyReference source;
	public PropertyReference target;

	void LateUpdate()
	{
		if (source != null && source.target != null && target != null && target.target != null)
			target.Set(source.Get());
	}
}
