// Stand-in for the NGUI plug-in: a text input. What the player types (Type, the host's part) passes through
// onValidate a character at a time, as NGUI does; setting value directly does not.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public string value = string.Empty;
	public int cursorPosition;
	public OnValidate onValidate;
	// Shows what has been typed.
	public UILabel label;

	// The player types text at the end of the input.
	public void Type(string text)
	{
		foreach (char c in text)
		{
			char accepted = onValidate != null ? onValidate(value, value.Length, c) : c;
			if (accepted != '\0')
				value += accepted;
		}
		if (label != null)
			label.text = value;
	}
}
