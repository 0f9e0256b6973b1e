using UnityEngine.UI;

/// <summary>
/// The text field placed on the search, chat and nickname panels; it works as an InputField.
/// </summary>
public class InputFieldExtension : InputField
{
}
