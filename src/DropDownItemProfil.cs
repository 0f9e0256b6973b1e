/*
 * Shows one dropdown entry: SetData writes a category's title to the label, SetAction wires the
 * click callback, and the stored index lets callers tell entries apart.
 */
using UnityEngine;
using Prinovio;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;


public class DropDownItemProfil : MonoBehaviour , IDropdownItem
{
	
	public Text				Label;
	public Image			Seperator;
	public Button			SelectButton;

	public int				Index;

	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	public void SetData(object data)
	{
		ItemCategory category =(ItemCategory)data;
		Label.text=category.Title.ToUpperTR();
	}

	public void HideSeperator()
	{
		Seperator.gameObject.SetActive(false);
	}

	public void SetAction(UnityAction action)
	{
		// Listeners accumulate, so each call adds another callback rather than replacing the
		// previous one.
		SelectButton.onClick.AddListener( action );
	}

	public void SetIndex(int index)
	{
		Index=index;
	}

	public int GetIndex()
	{
		return Index;
	}


}
